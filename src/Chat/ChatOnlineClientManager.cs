using Abp.RealTime;

namespace Peltafen.Compliance.Chat
{
    /// <summary>
    /// The chat's online clients, read from the same store as every other online client.
    /// </summary>
    public class ChatOnlineClientManager : OnlineClientManager, IOnlineClientManager<ChatChannel>
    {
        public ChatOnlineClientManager(IOnlineClientStore store)
            : base(store)
        {
        }
    }
}
