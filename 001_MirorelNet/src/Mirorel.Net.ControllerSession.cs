/*
 * Session type the controller server stores in a registered socket's UserState.
 */
using Mirorel.Net.Session;
using System.Net.Sockets;
using Mirorel.Net;
using Mirorel.Enterprise;

namespace Mirorel.Net
{
    public class ControllerSession : MonitorSession {

        public ControllerSession(string id, SocketClient client, object userState)
            : base(id, client, userState)
        {
        }
    }
}
