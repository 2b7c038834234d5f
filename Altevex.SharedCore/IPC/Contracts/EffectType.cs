namespace Altevex.SharedCore.IPC.Contracts;

public enum EffectType
{
    /// <summary>
    /// Effects created by AIMO.
    /// </summary>
    Aimo = 0,

    /// <summary>
    /// Undefined is 1, not 0, so a default EffectType value is Aimo.
    /// </summary>
    Undefined = 1
}
