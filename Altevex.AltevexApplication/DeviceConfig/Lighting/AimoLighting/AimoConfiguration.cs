/*
 * Wraps a single effect action in a public, writable field.
 */
using Altevex.SharedCore.IPC.Contracts;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting
{
    public class AimoConfiguration
    {
        public EffectAction Action;
    }
}
