/*
 * Supplies the current UTC time through ITimeProvider, so callers can substitute a fixed clock.
 */
using Altevex.SharedCore.Abstractions;
using System;

namespace Altevex.SharedCore.CommonServices
{
    public class TimeProvider : ITimeProvider
    {
        public DateTimeOffset UtcNowDateTimeOffset => DateTimeOffset.UtcNow;
    }
}
