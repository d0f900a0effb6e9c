namespace Peltafen.Compliance.Chat
{
    /// <summary>
    /// Names the chat's online clients (IOnlineClientManager&lt;ChatChannel&gt;).
    /// </summary>
    public class ChatChannel
    {
    }
}
