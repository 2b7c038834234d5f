/*
 * Holds one equalizer band: its position index and its gain, both fixed at construction.
 */
namespace Altevex.SharedCore.Entities.DeviceProfiles.Audio
{
    public class EqualizerBand
    {
        public EqualizerBand(int bandIndex, double gainValue)
        {
            BandIndex = bandIndex;
            GainValue = gainValue;
        }

        public int BandIndex { get; }
        public double GainValue { get; }
    }
}
