using System.Collections.Generic;

namespace Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay
{
	/// <summary>
	/// One layer of a device display image, placed at an X/Y position.
	/// </summary>
	public interface IDeviceDisplayLayer
	{
		int Id { get; }
		string Name { get; }
		int PosX { get; }
		int PosY { get; }
		/// <summary>
		/// A flat list of numbers for the connector line; the order in which they pair into points
		/// is set by the renderer.
		/// </summary>
		List<int> ConnectorLinePoints { get; }
		/// <summary>
		/// The layer's LED pipe; StaticLedPipeInformation.Invalid when it has none.
		/// </summary>
		StaticLedPipeInformation Pipe { get; }
	}
}
