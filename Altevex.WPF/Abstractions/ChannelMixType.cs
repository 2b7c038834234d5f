namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// Where the game/chat mix sits: towards the game, in the middle, or towards the chat.
    /// </summary>
    public enum ChannelMixType
    {
        Game,
        Balanced,
        Chat
    }
}
