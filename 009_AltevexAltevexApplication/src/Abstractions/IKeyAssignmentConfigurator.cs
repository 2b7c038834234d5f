using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Models.KeyAssignmentModels;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

namespace Altevex.AltevexApplication.Abstractions
{
	/// <summary>
	/// Reads and changes the action bound to a key on a device.
	/// </summary>
	public interface IKeyAssignmentConfigurator
	{
		/// <summary>
		/// Lists the assignments this device can accept.
		/// </summary>
		IEnumerable<IKeyAssignment> GetAvailableKeyAssignmentsForDevice(Guid deviceId);
		/// <summary>
		/// A key is identified by its number together with a layer, so the same key can hold a
		/// different action on each layer.
		/// </summary>
		Task<bool> ChangeKeyAssignmentConfiguration(Guid deviceId, int keyNo, KeyAssignmentLayer layer, IKeyAssignment keyAssignment);
		Task<IKeyAssignment> GetKeyAssignmentConfiguration(Guid deviceId, int keyNo, KeyAssignmentLayer layer);
	}
}
