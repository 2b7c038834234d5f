/*
 * Wraps the WavesAPI singleton in async methods, each of which runs one or more blocking WavesAPI
 * calls on the thread pool via Task.Run. Initialize must come first: it writes a registry
 * preference and then starts the API for the given render and capture endpoints. Most level
 * setters take a normalised value, map it linearly onto a parameter range with Lerp, and the
 * matching getters map it back with Unlerp. Sub-preset groups (3D modes, hearing presets, output
 * and mic presets) are read by querying each member in turn and taking the first active one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MaxxAudioTB_API;
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;

namespace Altevex.Infrastructure.Audio.Win64
{
    public class WavesCommunication
    {
        /// <summary>
        /// Range that GetGameDialogueBoostLevel and SetGameDialogieBoostLevel map 0..1 onto.
        /// GameDialogMin (10) is also used as the EQ band count and as the step between band
        /// parameter ids.
        /// </summary>
        public const int GameDialogMax = 90;
        public const int GameDialogMin = 10;

        /// <summary>
        /// Obtained once from WavesAPI.GetInstance and shared by every method, including the calls
        /// run concurrently by GetMicEq and SetMicEq.
        /// </summary>
        private readonly WavesAPI WavesApiInstance;
        private readonly ILogger<WavesCommunication> _wavesLogger;

        /// <summary>
        /// Written to UserDuckingPreference under HKCU audio settings before the API is started.
        /// </summary>
        private const int UserDuckingDisabledRegValue = 3;

        /// <summary>
        /// Sub-preset groups behind the preset ids: the output presets are the Nx modes (Game,
        /// Movie, Music, in Waves3DAudioPreset order), the mic presets the sound bases of the chat
        /// stream, which this class addresses as the mic endpoint. A preset id is the position in
        /// its group, e.g. output preset 1 is sub-preset 2 (Movie).
        /// </summary>
        private static readonly uint[] OutputPresetSubPresets = { SubPresets.SUBTYPE_NX_GAME, SubPresets.SUBTYPE_NX_MOVIE, SubPresets.SUBTYPE_NX_MUSIC };
        private static readonly uint[] MicPresetSubPresets = { SubPresets.SUBTYPE_CHAT_SIGNATURE_SOUND, SubPresets.SUBTYPE_CHAT_CLARITY, SubPresets.SUBTYPE_CHAT_LOUD, SubPresets.SUBTYPE_CHAT_QUIET };

        public WavesCommunication(ILogger<WavesCommunication> wavesLogger)
        {
            WavesApiInstance = WavesAPI.GetInstance();

            _wavesLogger = wavesLogger;
        }

        /// <summary>
        /// Returns what WavesAPI.Initialize reports. The registry write runs synchronously on the
        /// caller's thread, and only the API start is moved to the thread pool.
        /// </summary>
        public async Task<bool> Initialize(string renderId, string captureId)
        {
            // Must be called in order to start the API
            var audioRegKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Multimedia\Audio", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);

            // Set User Ducking preference
            // This needs to be done via the registry for Waves to initialize properly
            audioRegKey.SetValue("UserDuckingPreference", UserDuckingDisabledRegValue);

            audioRegKey.Close();

            return await Task.Run(() =>
            {
                return WavesApiInstance.Initialize(renderId, captureId, true);
            });
        }

        public async Task<bool> SetNoiseGateOnOff(bool on)
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetParameter(Parameters.NoiseGateOnOff, Convert.ToDouble(on), WavesAPI.EndPoint.global);
            });
        }

        public async Task<bool> SetNoiseGateLevel(double value)
        {
            // The try also covers exceptions thrown inside the Task.Run body, because they are
            // rethrown at the await. In that case the failure is logged and false is returned.
            try
            {
                // Maps 0..1 onto -140..-30, e.g. 0.5 becomes -140 + 110 * 0.5 = -85.
                return await Task.Run(() =>
                {
                    // Noise Gate is obscenely sensitive
                    return WavesApiInstance.SetParameter(Parameters.NoiseGateThreshold, Lerp(-140, -30, value), WavesAPI.EndPoint.global);
                });
            }
            catch (Exception e)
            {
                _wavesLogger.LogError(e, $"Setting NoiseGate failed. Was called with value {value} which Converts to {Lerp(-140, -30, value)}");
                return false;
            }
        }

        public async Task<bool> GetNoiseGateOnOff()
        {
            return await Task.Run(() =>
            {
                // On only when the stored value is exactly 1, whereas the bass and treble getters
                // accept any value above 0.
                return WavesApiInstance.GetParameter(Parameters.NoiseGateOnOff, WavesAPI.EndPoint.active) == 1;
            });
        }
        public async Task<double> GetNoiseGateLevel()
        {
            var retFloat = await Task.Run(() =>
            {
                // Noise Gate is obscenely sensitive
                return WavesApiInstance.GetParameter(Parameters.NoiseGateThreshold, WavesAPI.EndPoint.active);
            });
            // Inverse of the setter mapping, e.g. -85 becomes (-85 + 140) / 110 = 0.5.
            return Unlerp(-140, -30, retFloat);
        }

        public async Task<bool> SetGameDialogueBoost(double on)
        {
            return await Task.Run(() =>
            {
                // The double is passed unchanged, so the caller supplies the on/off value
                // directly.
                return WavesApiInstance.SetParameter(Parameters.GameDialogBoostOnOff, on, WavesAPI.EndPoint.global);
            });
        }
        public async Task<bool> SetGameDialogieBoostLevel(double level)
        {
            return await Task.Run(() =>
            {
                // 0..1 maps onto 10..90, e.g. 0.5 becomes 10 + 80 * 0.5 = 50.
                return WavesApiInstance.SetParameter(Parameters.GameDialogBoostIntensity, Lerp(GameDialogMin, GameDialogMax, level), WavesAPI.EndPoint.global);
            });
        }
        public async Task<bool> GetGameDialogueBoost()
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.GetParameter(Parameters.GameDialogBoostOnOff, WavesAPI.EndPoint.active) == 1;
            });
        }

        public async Task<double> GetGameDialogueBoostLevel()
        {
            var retFloat = await Task.Run(() =>
            {
                return WavesApiInstance.GetParameter(Parameters.GameDialogBoostIntensity, WavesAPI.EndPoint.active);
            });
            // E.g. a stored 50 becomes (50 - 10) / 80 = 0.5.
            return Unlerp(GameDialogMin, GameDialogMax, retFloat);
        }

        public async Task<bool> SetChannelMix(double value)
        {
            // Maps 0..1 onto -1..1, e.g. 0.25 becomes -0.5 and 0.5 becomes 0. Both directions use
            // the mic endpoint.
            double lerpedVal = Lerp(-1, 1, value);

            return await Task.Run(() =>
            {
                return WavesApiInstance.SetParameter(Parameters.GameChatMix, lerpedVal, WavesAPI.EndPoint.mic);
            });
        }

        public async Task<double> GetChannelMix()
        {
            var retFloat = await Task.Run(() =>
            {
                return WavesApiInstance.GetParameter(Parameters.GameChatMix, WavesAPI.EndPoint.mic);
            });
            return Unlerp(-1, 1, retFloat);
        }

        public async Task<Waves3DAudioPreset> Get3DAudioPreset()
        {
            // The three queries run one after another, not in parallel.
            bool w3dGame = (await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_NX_GAME);
            }));
            bool w3dMusic = (await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_NX_MUSIC);
            }));
            bool w3dMovie = (await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_NX_MOVIE);
            }));
            // If more than one mode reports active, Game wins over Music, and Music over Movie.
            if (w3dGame) return Waves3DAudioPreset.Game;
            if (w3dMusic) return Waves3DAudioPreset.Music;
            if (w3dMovie) return Waves3DAudioPreset.Movie;
            // No active mode is reported as Game, the same as when Game itself is active.
            return Waves3DAudioPreset.Game;
        }

        public async Task<bool> Get3DAudioActiveState()
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_NX_ON_OFF);
            });
        }

        public async Task<double[]> GetMicEq()
        {
            List<Task<double>> t = new List<Task<double>>();
            // Reads ten bands at once. Parameter ids start at MicrophoneEQBand1Gain and go up by
            // 10 per band, so band 2 is MicrophoneEQBand1Gain + 20.
            for (int i = 0; i < WavesCommunication.GameDialogMin; i++)
            {
                // Copied into a local declared inside the loop so each lambda keeps its own id.
                // Capturing the loop variable i instead would let the tasks see later values of
                // it.
                uint parameter = Convert.ToUInt32(Parameters.MicrophoneEQBand1Gain + i * WavesCommunication.GameDialogMin);
                t.Add(Task.Run(() =>
                {
                    return WavesApiInstance.GetParameter(parameter, WavesAPI.EndPoint.global);
                }));
            }
            // WhenAll returns the results in the order the tasks were added, so index n holds band
            // n.
            return await Task.WhenAll(t);
        }

        public async Task<double[]> GetOutputEQ()
        {
            List<double> bandValues = new List<double>();
            for (int band = 0; band < WavesCommunication.GameDialogMin; band++)
            {
                uint parameter = Convert.ToUInt32(Parameters.GameEQBand1Gain + band * WavesCommunication.GameDialogMin);
                // Unlike GetMicEq, each band is awaited before the next one is requested, and
                // values are read from the active endpoint.
                double value = await Task.Run(() =>
                {
                    return WavesApiInstance.GetParameter(parameter, WavesAPI.EndPoint.active);
                });
                bandValues.Add(value);
            }
            return bandValues.ToArray();
        }

        public async Task<SuperHumanHearingPreset> GetSuperHumanHearing()
        {
            // Queried in sequence. If several are active, the checks below prefer Legacy, then
            // FootSteps, then Stealth.
            bool shhLegacy = (await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_SHH_LEGACY);
            }));
            bool shhFootSteps = (await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_SHH_1);
            }));
            bool shhStealth = (await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_SHH_2);
            }));
            if (shhLegacy) return SuperHumanHearingPreset.Legacy;
            if (shhFootSteps) return SuperHumanHearingPreset.FootSteps;
            if (shhStealth) return SuperHumanHearingPreset.Stealth;
            // No active hearing preset is reported as Legacy.
            return SuperHumanHearingPreset.Legacy;
        }

        public async Task<bool> GetSuperHumanHearingActive()
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.GetSubPreset(SubPresets.SUBTYPE_SHH_ON_OFF);
            });
        }

        public async Task<double> GetSuperHumanHearingLevel()
        {
            return await Task.Run(() =>
            {
                // Returned raw, with no Unlerp, so it is on the same scale that
                // SetSuperHumanHearingLevel writes.
                return WavesApiInstance.GetParameter(Parameters.SHHVolume, WavesAPI.EndPoint.global);
            });
        }

        public async Task<bool> Set3DAudioPreset(Waves3DAudioPreset setting)
        {
            uint subtype = 0;
            switch (setting)
            {
                case Waves3DAudioPreset.Game:
                    subtype = SubPresets.SUBTYPE_NX_GAME;
                    break;
                case Waves3DAudioPreset.Movie:
                    subtype = SubPresets.SUBTYPE_NX_MOVIE;
                    break;
                case Waves3DAudioPreset.Music:
                    subtype = SubPresets.SUBTYPE_NX_MUSIC;
                    break;
                default:
                    // An unknown enum value sends sub-preset id 0 to SetSubPreset.
                    subtype = 0;
                    break;
            }
            return await Task.Run(() =>
            {
                // Writing 1 selects this mode. Switching the others in the group off is left to
                // the API.
                return WavesApiInstance.SetSubPreset(subtype, 1L);
            });
        }

        public async Task<bool> Set3DAudioActiveState(double active)
        {
            return await Task.Run(() =>
            {
                // The double goes straight to SetSubPreset, so callers pass 1 to turn 3D audio on
                // and 0 to turn it off.
                return WavesApiInstance.SetSubPreset(SubPresets.SUBTYPE_NX_ON_OFF, active);
            });
        }

        public async Task<bool> SetMicEq(double[] eqBands)
        {
            // Exactly ten bands are required, one per parameter id written below.
            if (eqBands.Length != WavesCommunication.GameDialogMin) throw new ArgumentException("eqBands has incorrect length");
            var t = new List<Task>();
            for (int band = 0; band < eqBands.Length; band++)
            {
                uint parameter = Convert.ToUInt32(Parameters.MicrophoneEQBand1Gain + band * WavesCommunication.GameDialogMin);
                double bandValue = eqBands[band];
                t.Add(Task.Run(() =>
                {
                    // The per-band result of SetParameter is discarded.
                    WavesApiInstance.SetParameter(parameter, bandValue, WavesAPI.EndPoint.global);
                }));
            }
            await Task.WhenAll(t);
            // Reached once all ten writes have finished. An exception from any write surfaces at
            // the WhenAll await instead.
            return true;
        }

        public async Task<bool> SetOutputEQ(int eqBand, double value)
        {
            // Only the upper bound is checked here, so bands 0..9 are accepted.
            if (eqBand >= WavesCommunication.GameDialogMin) throw new ArgumentException("eqBands has incorrect length");
            uint parameter = Convert.ToUInt32(Parameters.GameEQBand1Gain + eqBand * WavesCommunication.GameDialogMin);
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetParameter(
                    parameter,
                    value,
                    WavesAPI.EndPoint.active
                );
            });
        }

        public async Task<bool> SetOutputEQ(double[] values)
        {
            if (values.Length != WavesCommunication.GameDialogMin) throw new ArgumentException("eqBands has incorrect length");
            var results = new List<bool>();
            for (int band = 0; band < WavesCommunication.GameDialogMin; band++)
            {
                // Bands are written one at a time, and a false result does not stop the remaining
                // bands from being written.
                var b = await SetOutputEQ(band, values[band]).ConfigureAwait(false);
                results.Add(b);
            }
            // True only if every one of the ten writes reported success.
            return results.All((x => x));
        }

        public async Task<bool> SetSuperHumanHearingLevel(double level)
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetParameter(Parameters.SHHVolume, level, WavesAPI.EndPoint.global);
            });
        }

        public async Task<bool> SetSuperHumanHearungActive(double on)
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetSubPreset(SubPresets.SUBTYPE_SHH_ON_OFF, on);
            });
        }


        public async Task<bool> SetSuperHumanHearingPreset(SuperHumanHearingPreset preset)
        {
            uint subtype = 0;
            switch (preset)
            {
                case SuperHumanHearingPreset.Legacy:
                    subtype = SubPresets.SUBTYPE_SHH_LEGACY;
                    break;
                case SuperHumanHearingPreset.FootSteps:
                    subtype = SubPresets.SUBTYPE_SHH_1;
                    break;
                case SuperHumanHearingPreset.Stealth:
                    subtype = SubPresets.SUBTYPE_SHH_2;
                    break;
                default:
                    subtype = 0;
                    break;
            }
            // Hearing is switched on first and awaited, so the chosen preset is always applied
            // with the feature active.
            await SetSuperHumanHearungActive(1);
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetSubPreset(subtype, 1L);
            });
        }
        /// <summary>
        /// Selecting a sub-preset switches the others of its group off; an id outside the group
        /// throws IndexOutOfRangeException.
        /// </summary>
        public async Task<bool> SetOutputPresetAsync(int presetId)
        {
            // Index 0..2 selects Game, Movie or Music, following the order of
            // OutputPresetSubPresets.
            uint subtype = OutputPresetSubPresets[presetId];
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetSubPreset(subtype, 1L);
            });
        }

        public async Task<double> GetOutputPresetAsync()
        {
            return await GetActivePreset(OutputPresetSubPresets);
        }

        public async Task<bool> SetMicPresetAsync(int presetId)
        {
            // Index 0..3 selects from MicPresetSubPresets in array order.
            uint subtype = MicPresetSubPresets[presetId];
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetSubPreset(subtype, 1L);
            });
        }

        public async Task<double> GetMicPresetAsync()
        {
            return await GetActivePreset(MicPresetSubPresets);
        }

        /// <summary>
        /// Position of the first active sub-preset of the group; as in Get3DAudioPreset, none
        /// active also yields the first.
        /// </summary>
        private async Task<double> GetActivePreset(uint[] subPresets)
        {
            // Sub-presets are checked one at a time in array order, and checking stops at the
            // first active one.
            for (int presetId = 0; presetId < subPresets.Length; presetId++)
            {
                uint subtype = subPresets[presetId];
                bool active = await Task.Run(() =>
                {
                    return WavesApiInstance.GetSubPreset(subtype);
                });
                // The int index is returned widened to double, e.g. an active Movie sub-preset
                // gives 1.0.
                if (active) return presetId;
            }
            return 0;
        }

        public async Task<bool> SetGameSpatializerActiveState(bool active)
        {
            return await Task.Run(() =>
            {
                // Raw parameter id 13 on the global endpoint. GetGameSpatializerActiveState reads
                // the same id back.
                return WavesApiInstance.SetParameter(13, Convert.ToDouble(active), WavesAPI.EndPoint.global);
            });
        }

        public async Task<bool> SetBassBoostOnOff(double on)
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetParameter(Parameters.GameBassBoostOnOff, on, WavesAPI.EndPoint.global);
            });
        }
        public async Task<bool> SetBassBoostLevel(double level)
        {
            return await Task.Run(() =>
            {
                // 0..1 maps onto 0..100, e.g. 0.3 becomes 30. The treble setter uses the same
                // scale.
                return WavesApiInstance.SetParameter(Parameters.GameBassBoostIntensity, Lerp(0.0, 100.0, level), WavesAPI.EndPoint.global);
            });
        }
        public async Task<bool> SetTrebleBoostOnOff(double on)
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetParameter(Parameters.GameTrebleBoostOnOff, on, WavesAPI.EndPoint.global);
            });
        }
        public async Task<bool> SetTrebleBoostLevel(double level)
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.SetParameter(Parameters.GameTrebleBoostIntensity, Lerp(0.0, 100.0, level), WavesAPI.EndPoint.global);
            });
        }
        public async Task<bool> GetBassBoostOnOff()
        {
            return await Task.Run(() =>
            {
                // Any positive stored value counts as on.
                return WavesApiInstance.GetParameter(Parameters.GameBassBoostOnOff, WavesAPI.EndPoint.global) > 0;
            });
        }
        public async Task<double> GetBassBoostLevel()
        {
            var retFloat = await Task.Run(() =>
            {
                return WavesApiInstance.GetParameter(Parameters.GameBassBoostIntensity, WavesAPI.EndPoint.global);
            });
            // E.g. a stored 30 becomes 0.3.
            return Unlerp(0.0, 100.0, retFloat);
        }
        public async Task<bool> GetTrebleBoostOnOff()
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.GetParameter(Parameters.GameTrebleBoostOnOff, WavesAPI.EndPoint.global) > 0;
            });
        }
        public async Task<double> GetTrebleBoostLevel()
        {
            var retFloat = await Task.Run(() =>
            {
                return WavesApiInstance.GetParameter(Parameters.GameTrebleBoostIntensity, WavesAPI.EndPoint.global);
            });
            return Unlerp(0.0, 100.0, retFloat);
        }

        public async Task<bool> GetGameSpatializerActiveState()
        {
            return await Task.Run(() =>
            {
                return WavesApiInstance.GetParameter(13, WavesAPI.EndPoint.global) > 0;
            });
        }

        private double Lerp(double min, double max, double value) 
        {
            // Not clamped, so inputs outside 0..1 give values outside min..max, e.g. Lerp(10, 90,
            // 1.5) = 130.
            return min + (max - min) * value;
        }

        private double Unlerp(double min, double max, double value)
        {
            // Inverse of Lerp for the same bounds. Every caller passes distinct min and max, so
            // the divisor is never zero.
            return (value - min) / (max - min);
        }
    }
}
