namespace Peltafen.Compliance.Chat
{
    /// <summary>
    /// Whether the user owning a chat message copy sent it or received it.
    /// </summary>
    public enum ChatSide
    {
        Sender = 1,
        Receiver = 2
    }
}
