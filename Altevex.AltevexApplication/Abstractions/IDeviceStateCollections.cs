/*
 * Central lookup over catalogue devices and connected devices, translating between device Guids,
 * PIDs and the per-device communication objects. The communication getters return nullable
 * results, so a caller must handle a device that has no such channel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IDeviceStateCollections
	{
		Task<IEnumerable<StaticDeviceInformation>> GetCatalogueDevices();

		Task<IEnumerable<DeviceOverview>> GetConnectedDevices();
		Task<IFirmwareCommunication?> GetFwCommForDeviceId(Guid deviceId);
		/// <summary>
		/// PIDs appear both as int and as string, so overloads accept either form.
		/// </summary>
		Task<IFirmwareCommunication?> GetFirmwareCommunicationForPid(int pid);
		Task<IFirmwareCommunication?> GetFirmwareCommunicationForPid(string pid);
		Task<IAudioCommunication?> GetAudioCommForPid(int pid);
		Task<int> GetPidFromDeviceId(Guid deviceId);
		StaticDeviceInformation GetDeviceMetadataByGuid(Guid deviceId);
		Guid GetGuidFromDevicePid(string devicePid);
		Task ReinitializeDevice(string pid);
		/// <summary>
		/// Paired with ReenableUsbEventHandling for the same PID; USB event handling for that
		/// device stays off until the matching re-enable call.
		/// </summary>
		void DisableUsbEventHandling(string pid);
		void ReenableUsbEventHandling(string pid);
		Task<IFirmwareCommunication?> GetFirmwareCommunicationForFirmwareVersionOnly(string pid);
		StaticDeviceInformation GetMetadataByDevicePid(string devicePid);
	}
}
