/*
 * Reads and changes button assignments per device Guid, addressing each button by its key number
 * and its ButtonLayers layer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IKeyAssignmentConfigurator
	{
		/// <summary>
		/// The only synchronous member; it lists the assignments a device may be given rather than
		/// the ones it has stored.
		/// </summary>
		IEnumerable<IKeyAssignment> GetAvailableKeyAssignmentsForDevice(Guid deviceId);
		Task<bool> ChangeKeyAssignmentConfiguration(Guid deviceId, int keyNo, ButtonLayers layer, IKeyAssignment keyAssignment);
		Task<IKeyAssignment> GetKeyAssignmentConfiguration(Guid deviceId, int keyNo, ButtonLayers layer);
		/// <summary>
		/// Every stored assignment of the device, one per button and layer.
		/// </summary>
		Task<IEnumerable<DeviceButtonAssignment>> GetDeviceAssignments(Guid deviceId);
	}
}
