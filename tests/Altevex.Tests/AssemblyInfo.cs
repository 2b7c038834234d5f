using Xunit;

// The device library, the database and the port file under /usr/share/Altevex are one per machine,
// so the test collections run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
