/*
 * Session record tying an id and an optional user state to a connected socket client.
 */
using System.Net.Sockets;
using Mirorel.Net.Session;

namespace Mirorel.Net
{
    public class MonitorSession : ISession
    {
        public MonitorSession(string id, SocketClient client, object userState)
        {
            this.ID = id;
            this.Client = client;
            this.UserState = userState;
        }

        #region ISession Members

        public string ID { get; private set; }

        public object UserState { get; private set; }

        public SocketClient Client { get; private set; }

        /// <summary>
        /// Two sessions count as the same when their sockets' remote endpoints, host and port as
        /// text, are equal.
        /// </summary>
        public bool EqualsWhenDuplicateID(ISession session)
        {
            return (session as MonitorSession).Client.WorkSocket.RemoteEndPoint.ToString() == this.Client.WorkSocket.RemoteEndPoint.ToString();
        }

        #endregion
    }
}
