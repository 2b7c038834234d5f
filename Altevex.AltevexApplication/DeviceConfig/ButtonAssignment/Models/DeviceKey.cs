/*
 * Describes one device key: its id and name, a display layer identifier, its current assignment
 * and a sequence of int connector line points.
 */
using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models
{
    public class DeviceKey
    {
        public int Id { get; set; }

        public string Name { get; set; }
        

        public string DisplayLayerIdentifier { get; set; }

        public IKeyAssignment KeyAssignment { get; set; }

        public IEnumerable<int> ConnectorLinePoints { get; set; }
    }
}
