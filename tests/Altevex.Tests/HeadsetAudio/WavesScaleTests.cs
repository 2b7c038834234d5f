using System;
using System.Linq;
using System.Threading.Tasks;
using Altevex.Infrastructure.Audio.Win64;
using Altevex.Tests.BackgroundProcess;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Altevex.Tests.HeadsetAudio
{
    /// <summary>
    /// The headset's levels on their way to the MaxxAudio engine (007 WavesCommunication, then 002
    /// WavesAPI): a level on the callers' 0..1 scale (an equalizer band in dB) becomes the value of
    /// the engine parameter it sets. WavesAPI checks each value against that parameter's range
    /// before it passes it on: a value in range is passed on (to the engine's library, which is not
    /// here, or for the microphone's parameters to a capture connection that is not open here), a
    /// value out of range is refused. So the ends of each caller scale must land on the ends of the
    /// parameter's range.
    /// </summary>
    public class WavesScaleTests
    {
        private static readonly (ILogger<WavesCommunication> Object, CallRecorder<ILogger<WavesCommunication>> Recorder) Log =
            CallRecorder<ILogger<WavesCommunication>>.Create((method, args) => method.ReturnType == typeof(bool) ? true : null);

        private static readonly WavesCommunication Waves = new WavesCommunication(Log.Object);

        [Fact]
        public void The_ends_of_each_level_scale_are_the_ends_of_its_engine_parameter_range()
        {
            var settings = new (string Name, Func<double, Task> Set, double Low, double High, double Step)[]
            {
                ("bass boost level, 0..1 to 0..100", level => Waves.SetBassBoostLevel(level), 0, 1, 0.01),
                ("treble boost level, 0..1 to 0..100", level => Waves.SetTrebleBoostLevel(level), 0, 1, 0.01),
                ("chat mix, 0..1 to -1..1", level => Waves.SetChannelMix(level), 0, 1, 0.01),
                ("super human hearing level, 0..1 as is", level => Waves.SetSuperHumanHearingLevel(level), 0, 1, 0.01),
                ("noise gate level, 0..1 to -140..-30", level => NoiseGate(level), 0, 1, 0.01),
                // 0..1 is 10..90 of the parameter's 0..100, so the range ends at -0.125 and 1.125.
                ("dialog level, 0..1 to 10..90", level => Waves.SetGameDialogieBoostLevel(level), -0.125, 1.125, 0.01),
                ("output equalizer band, dB as is", gain => Waves.SetOutputEQ(9, gain), -18, 18, 0.1),
                ("microphone equalizer bands, dB as is", gain => Waves.SetMicEq(Enumerable.Repeat(gain, 10).ToArray()), -18, 18, 0.1),
            };

            var seen = settings.Select(s => $"{s.Name}: {Outcome(s.Set, s.Low - s.Step)} {Outcome(s.Set, s.Low)} {Outcome(s.Set, s.High)} {Outcome(s.Set, s.High + s.Step)}");

            Assert.All(seen, line => Assert.EndsWith(": refused passed passed refused", line));
        }

        /// <summary>"passed" when the value was passed on, "refused" when the parameter's range refused it.</summary>
        private static string Outcome(Func<double, Task> set, double value)
        {
            try
            {
                set(value).GetAwaiter().GetResult();
                return "passed";
            }
            catch (DllNotFoundException)
            {
                return "passed";
            }
            catch (Exception e) when (e.Message.Contains("out of range"))
            {
                return "refused";
            }
        }

        /// <summary>The noise gate level setter logs a failure rather than throwing it; a logged failure is thrown here.</summary>
        private static async Task NoiseGate(double level)
        {
            Log.Recorder.Calls.Clear();
            await Waves.SetNoiseGateLevel(level);
            var failure = Log.Recorder.Calls.SelectMany(c => c.Args.OfType<Exception>()).FirstOrDefault();
            if (failure != null)
            {
                throw failure;
            }
        }
    }
}
