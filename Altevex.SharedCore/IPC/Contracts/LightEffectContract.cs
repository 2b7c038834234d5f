using System.Collections.Generic;

namespace Altevex.SharedCore.IPC.Contracts;

/// <summary>
/// Starts or stops a software light effect on the listed devices (their PIDs).
/// </summary>
public class LightEffectContract : Contract
{
    public EffectAction Action { get; set; }

    public List<string> Devices { get; set; }
}
