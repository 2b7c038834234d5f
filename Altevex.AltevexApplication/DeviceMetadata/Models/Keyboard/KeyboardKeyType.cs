namespace Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard
{
	/// <summary>
	/// ISO Enter needs its own key shape when drawn.
	/// </summary>
	public enum KeyboardKeyType
	{
		Normal,
		IsoEnter,
		// Names the WPF key views use for the same shapes.
		Key = Normal,
		Enter = IsoEnter
	}
}
