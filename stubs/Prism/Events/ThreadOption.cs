// Stand-in for Prism 8's Prism.Events (package not served here): only the members the WPF program calls.
namespace Prism.Events
{
    /// <summary>Where a subscriber is called.</summary>
    public enum ThreadOption
    {
        /// <summary>On the publisher's thread, before Publish returns.</summary>
        PublisherThread,

        /// <summary>Posted to the UI thread's dispatcher.</summary>
        UIThread
    }
}
