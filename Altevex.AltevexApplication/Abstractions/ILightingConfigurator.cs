/*
 * Lighting settings API keyed by device Guid: reads the light information, then changes effect
 * speed, color, effect and intensity, each reporting its result as a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.ConfigureDevice.LightConfigurationModels;
using Altevex.AltevexApplication.ConfigureDevice.LightSettings;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface ILightingConfigurator
	{
		Task<DeviceLightInformation> GetConfiguration(Guid deviceId);
		Task<bool> ChangeEffectSpeedConfiguration(Guid deviceId, LightEffectSpeedConfigurationChange change);
		Task<bool> ChangeLightColorConfiguration(Guid deviceId, LightColorConfigurationChange change);
		Task<bool> ChangeLightEffectConfiguration(Guid deviceId, LightEffectConfigurationChange change);
		Task<bool> ChangeLightIntensityConfiguration(Guid deviceId, IlluminationIntensity intensity);
		/// <summary>
		/// The only member that takes a list of devices and returns no bool, so it reports no
		/// result for each device.
		/// </summary>
		Task ChangeAimoConfiguration(List<Guid> deviceIds, AimoConfiguration change);
		/// <summary>
		/// Current LED colors come back keyed by int, with one LedColor per key.
		/// </summary>
		Task<Dictionary<int, LedColor>> GetCurrentLedColors(Guid deviceId);
	}
}
