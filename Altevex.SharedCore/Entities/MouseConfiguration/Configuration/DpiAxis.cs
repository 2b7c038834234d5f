/*
 * Flags choosing DPI axes; Both is X | Y, equal to 3.
 */
using System;

namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    [Flags]
    public enum DpiAxis
    {
        None = 0,
        X = 1,
        Y = 2,
        Both = X | Y
    }
}
