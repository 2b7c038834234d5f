/*
 * Mouse setting identifiers; the last three members are aliases of earlier members and share their
 * values.
 */
using System;

namespace Altevex.AltevexApplication.Models
{
	public enum SettingType
	{
		AngleSnapping,
		PollingRate,
		Dpi,
		DpiX,
		DpiY,
		DpiLevel,
		ZeroDebounce,
		LiftOffDistance,
		[Obsolete("Check if this is actually needed or if it was created on auto-pilot :)")] WindowsSettings,
		Reset,
		Undefined,
		/// <summary>
		/// Other names for the settings above.
		/// </summary>
		BasePollingRate = PollingRate,
		SensorDpi = Dpi,
		SensorDpiLevel = DpiLevel
	}
}
