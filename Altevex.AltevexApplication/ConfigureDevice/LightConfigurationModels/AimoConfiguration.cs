/*
 * Wraps a single public EffectAction field for an Aimo lighting configuration.
 */
using System;
using Altevex.SharedCore.IPC.Contracts;

namespace Altevex.AltevexApplication.ConfigureDevice.LightConfigurationModels
{
    public class AimoConfiguration
    {
        public EffectAction Action;
    }
}
