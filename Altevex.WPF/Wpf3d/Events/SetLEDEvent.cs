/*
 * Prism event payload that addresses one LED by device Guid and integer ID and gives it a color, a
 * double brightness and a smooth-transition flag; it overrides value equality.
 */
using System;
using System.Windows.Media;

namespace Altevex.WPF.Wpf3d.Events
{
    public class SetLEDColorEventArgs
    {
        public Guid DeviceId { get; set; }

        public int LedID { get; set; }

        public Color LEDColor { get; set; }

        public double Brightness { get; set; }

        public bool SmoothTransition { get; set; }

        /// <summary>
        /// Equality compares device, LED ID, color and brightness but ignores SmoothTransition, so
        /// two payloads that differ only in that flag count as equal; GetHashCode combines the same
        /// four members so equal payloads hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var eventArgs = obj as SetLEDColorEventArgs;
            return eventArgs != null &&
                   DeviceId.Equals(eventArgs.DeviceId) &&
                   LedID == eventArgs.LedID &&
                   LEDColor.Equals(eventArgs.LEDColor) &&
                   Brightness == eventArgs.Brightness;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(DeviceId, LedID, LEDColor, Brightness);
        }
    }

    public class SetLEDColorEvent : Prism.Events.PubSubEvent<SetLEDColorEventArgs>
    {
    }
}
