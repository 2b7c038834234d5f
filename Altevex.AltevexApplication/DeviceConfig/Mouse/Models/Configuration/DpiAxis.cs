/*
 * Flag set of DPI axes; Both is X and Y combined, which gives the value 3.
 */
using System;

namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration
{
	[Flags]
	public enum DpiAxis
	{
		None = 0x0,
		X = 0x1,
		Y = 0x2,
		Both = X | Y,
	}
}
