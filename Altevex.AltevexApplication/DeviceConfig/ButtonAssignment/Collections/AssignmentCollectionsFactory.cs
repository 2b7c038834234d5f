/*
 * Builds a fixed catalog of eight SoftwareFunction entries and hands them out as IKeyAssignment
 * values. All eight are in the "Headset Functions" group and limited to DeviceFamily.Headset. The
 * class holds no state between calls.
 */
using System.Collections.Generic;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Collections
{
    public static class AssignmentCollectionsFactory
    {
        /// <summary>
        /// The expression body runs on every call, so each caller gets a new list with new entries.
        /// The first five entries share icon value 0xE94C, and the last three share 0xE94D.
        /// </summary>
        public static IEnumerable<IKeyAssignment> CreateSoftwareFunctionsList() => new List<IKeyAssignment>
        {
            new SoftwareFunction(SoftwareFunctionType.HEADSET_BASS_BOOST, "Bass Boost Level", "Headset Functions", 0xE94C, DeviceFamily.Headset),
            new SoftwareFunction(SoftwareFunctionType.HEADSET_TREBLE_BOOST, "Treble Boost Level", "Headset Functions", 0xE94C, DeviceFamily.Headset),
            new SoftwareFunction(SoftwareFunctionType.HEADSET_FOCUS_ASSIST_LEVEL, "Dialog Level", "Headset Functions", 0xE94C, DeviceFamily.Headset),
            new SoftwareFunction(SoftwareFunctionType.HEADSET_GAME_CHAT_MIX, "Game & Chat Mix", "Headset Functions", 0xE94C, DeviceFamily.Headset),
            new SoftwareFunction(SoftwareFunctionType.HEADSET_SUPERHUMAN_HEARING_VOLUME, "Superhuman Hearing™ Volume", "Headset Functions", 0xE94C, DeviceFamily.Headset),
            new SoftwareFunction(SoftwareFunctionType.HEADSET_MICROPHONE_VOLUME, "Microphone Volume", "Headset Functions", 0xE94D, DeviceFamily.Headset),
            new SoftwareFunction(SoftwareFunctionType.HEADSET_MIC_SIDETONE_LEVEL, "Mic Monitoring Level", "Headset Functions", 0xE94D, DeviceFamily.Headset),
            new SoftwareFunction(SoftwareFunctionType.HEADSET_NOISE_GATE_LEVEL, "Noise Gate Level", "Headset Functions", 0xE94D, DeviceFamily.Headset)
        };
    }
}
