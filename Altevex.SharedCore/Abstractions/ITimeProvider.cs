using System;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Abstraction for <see cref="DateTime"/> providing mechanism mostly for unit testing purpose
    /// </summary>
    public interface ITimeProvider
    {
        /// <summary>
        /// Always UTC, so no conversion between time zones is needed.
        /// </summary>
        DateTimeOffset UtcNowDateTimeOffset { get; }
    }
}
