using Altevex.SharedCore.Abstractions;

namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// The software function stored for a key in the legacy key assignment configuration.
    /// </summary>
    public class SoftwareFunctionConfiguration
    {
        public SoftwareFunctionType Type { get; set; }
    }
}
