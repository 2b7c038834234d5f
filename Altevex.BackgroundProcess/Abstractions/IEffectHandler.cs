/*
 * Declares the service that runs an effect on one or more lighting devices, stops it, and reads
 * back device colors; the PID is an int in GetColorsForDevice but a string in Stop.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Altevex.BackgroundProcess.IlluminationEffects;

namespace Altevex.BackgroundProcess.Abstractions
{
    public interface IEffectHandler
    {
        Color[] GetColorsForDevice(int pid);
        Task Resume();
        Task Start(EffectBase effect, List<LightingDevice> devices);
        Task Start(EffectBase effect, LightingDevice device);
        Task Stop(List<LightingDevice> devices);
        Task Stop();
        Task Stop(string devicePid);
    }
}
