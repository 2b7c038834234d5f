/*
 * Pairs a button id and layer with the assignment on that button; the configurator's
 * GetDeviceAssignments builds one per stored function assignment, and all three properties stay
 * settable.
 */
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models
{
    public class DeviceButtonAssignment
    {
        public DeviceButtonAssignment(int buttonId, ButtonLayers layer, IKeyAssignment assignment)
        {
            ButtonId = buttonId;
            Layer = layer;
            Assignment = assignment;
        }
        public int ButtonId { get; set; }
        public ButtonLayers Layer { get; set; }
        
        public IKeyAssignment Assignment { get; set; }
    }
}
