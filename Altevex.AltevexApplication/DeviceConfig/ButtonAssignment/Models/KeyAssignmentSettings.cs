/*
 * Bundles a device's key list with its per-layer assignment layers, both kept by reference as
 * passed in.
 */
using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models
{
    public class KeyAssignmentSettings
    {
        public KeyAssignmentSettings(List<DeviceKey> deviceKeys, Dictionary<ButtonLayers, AssignmentLayer> assignmentLayers)
        {
            DeviceKeys = deviceKeys;
            LayerAssignments = assignmentLayers;
        }
        
        /// <summary>
        /// A single instance with empty collections, shared by every caller, so anything added to
        /// its list or dictionary is seen by each of them.
        /// </summary>
        public static KeyAssignmentSettings UnknownKeyAssignmentSettings = new KeyAssignmentSettings(new List<DeviceKey>(), new Dictionary<ButtonLayers, AssignmentLayer>());
        
        public List<DeviceKey> DeviceKeys { get; set; }
        
        public Dictionary<ButtonLayers, AssignmentLayer> LayerAssignments { get;  }
    }
}
