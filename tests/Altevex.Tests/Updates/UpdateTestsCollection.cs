using Xunit;

namespace Altevex.Tests.Updates
{
    /// <summary>
    /// The update tests share the stand-in USB list (a process-wide setting) and the stand-in
    /// devices, so they run one after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public class UpdateTestsCollection
    {
        public const string Name = "Updates";
    }
}
