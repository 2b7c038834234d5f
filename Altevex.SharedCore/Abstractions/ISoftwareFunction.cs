using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// A key assignment that runs a software action instead of a firmware function.
    /// </summary>
    public interface ISoftwareFunction : IKeyAssignment
    {
        /// <summary>
        /// Describes if the function type needs an additional argument
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        bool IsAdditionalArgumentNeeded(SoftwareFunctionType type);

        SoftwareFunctionType SoftwareFunctionType { get; }

        /// <summary>
        /// Holds the extra argument, such as a path or address, when IsAdditionalArgumentNeeded is
        /// true for the type.
        /// </summary>
        string AdditionalInfo { get; set; }
    }
}
