/*
 * Runs a listening TCP controller server. A client first sends a register request carrying an
 * ASCII id, which opens a session with a 15-minute sliding timeout. Later controller requests from
 * registered clients are raised through OnControllerMessageArrived. Handlers answer through
 * ReplyRequest or push status through ReportStatus; both frame MonitorTransportProtocol packets
 * numbered from one shared counter. Traffic in either direction refreshes the session, ending a
 * session closes its socket, and a closed socket ends its session.
 */
using System;
using System.Text;
using Mirorel.Net.Session;
using System.Net.Sockets;
using System.Threading;
using Mirorel.Net;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Caching;
using System.Security.Cryptography.X509Certificates;
using Mirorel.RPC;

namespace Mirorel.Net
{
    public class ControllerMessageArrivedEventArgs : EventArgs
    {
        public MonitorTransportProtocol Package { get; private set; }

        public ControllerSession Session { get; private set; }

        public ControllerMessageArrivedEventArgs(MonitorTransportProtocol pack, ControllerSession sess)
        {
            this.Package = pack;
            this.Session = sess;
        }
    }

    public class SocketController : Controller, IServer
    {
        private Listener listener;
        private SessionManager sessionManager;
        /// <summary>
        /// Last serial number handed out by NextUint32SerialNo; guarded by uint32NoSyncroot.
        /// </summary>
        private uint uint32No;
        private object uint32NoSyncroot;


        public string Host { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// construct a socket server controller with host and port
        /// </summary>
        public SocketController(string host, int port)
        {
            this.Formatter = new MonitorTransportProtocolFormater();
            this.listener = new Listener(host, port);
            // The listener reports connections and decoded messages back through this object's
            // IServer methods.
            this.listener.Server = this;

            this.sessionManager = new SessionManager();
            this.sessionManager.OnSessionBegin += new SessionBeginEventHandler(sessionManager_OnSessionBegin);
            this.sessionManager.OnSessionRefreshed += new SessionRefreshedEventHandler(sessionManager_OnSessionRefreshed);
            this.sessionManager.OnSessionEnd += new SessionEndEventHandler(sessionManager_OnSessionEnd);

            this.uint32No = 0;
            this.uint32NoSyncroot = new object();

            this.Host = host;
            this.Port = port;
        }

        /// <summary>
        /// When the end reason is a duplicated id, the client's connection is left open; any other
        /// end closes the socket.
        /// </summary>
        void sessionManager_OnSessionEnd(SessionManager sender, SessionEndEventArgs args)
        {
            ControllerSession sess = args.Session as ControllerSession;
            if (sess != null && args.Reason != SessionEndReason.DuplicatedID)
            {
                //shutdown client session
                sess.Client.Close();
            }
        }

        void sessionManager_OnSessionRefreshed(SessionManager sender, ISession session)
        {
        }

        void sessionManager_OnSessionBegin(SessionManager sender, ISession session)
        {
        }

        #region Notify Members


        /// <summary>
        /// start to listen
        /// </summary>
        protected override bool OnOpen()
        {
            listener.Start();
            return true;
        }


        protected override void OnClose()
        {
            listener.Stop();
        }
        #endregion

        #region IServer Members

        public IMessageFormatter Formatter { get; set; }

        public void OnConnectionOpened(SocketClient client)
        {
        }

        /// <summary>
        /// Only registered sockets carry a ControllerSession in UserState, and for those the
        /// session is ended in the session manager; unregistered sockets are ignored.
        /// </summary>
        public void OnConnectionClosed(SocketClient client)
        {
            ControllerSession sess = client.UserState as ControllerSession;
            if (sess != null)
            { 
                //remove from sessionManager
                this.sessionManager.SessionEnd(sess.ID);
            }
        }

        public void OnMessageArrived(SocketClient client)
        {
        }

        /// <summary>
        /// Any message from a registered client first refreshes its sliding timeout. Register
        /// requests are handled even for sockets without a session. Controller requests are raised
        /// only once the socket has registered, and other message ids are dropped.
        /// </summary>
        public void OnMessageArrived(SocketClient client, object message)
        {
            MonitorTransportProtocol pack = message as MonitorTransportProtocol;

            ControllerSession sess = client.UserState as ControllerSession;
            if (sess != null)
            {
                this.sessionManager.Refresh(sess.ID);
            }

            switch (pack.MsgId)
            {
                case MonitorTransportProtocol.REGISTER_REQ:
                    ProcessRegisterMessage(client, pack);
                    break;
                case MonitorTransportProtocol.CONTROLLER_REQ:
                    if (sess != null)
                    {
                        this.PostControllerMessageArrived(new ControllerMessageArrivedEventArgs(pack, sess));
                    }
                    break;
            }
        }

        /// <summary>
        /// Outgoing data also counts as activity, so replies and status reports keep the session
        /// from timing out.
        /// </summary>
        public void OnMessageSend(SocketClient client, byte[] data, int offset, int length)
        {
            MonitorSession sess = client.UserState as MonitorSession;
            if (sess != null)
            {
                this.sessionManager.Refresh(sess.ID);
            }
        }


        #endregion

        #region IServer Members



        public IMonitor Monitor
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        #region monitor

        private void ProcessRegisterMessage(SocketClient client, MonitorTransportProtocol package)
        {
            // The payload is the client's id as ASCII text; a null or empty payload fails the
            // registration.
            string id = package.Data == null ? string.Empty : Encoding.ASCII.GetString(package.Data);
            bool ok = !string.IsNullOrEmpty(id);

            if (ok)
            {
                ControllerSession sess = new ControllerSession(id, client, null);
                // The 15-minute expiry slides, so each Refresh pushes it back. If SessionBegin
                // returns false, the socket keeps no session and the reply reports failure.
                if (this.sessionManager.SessionBegin(sess,new TimeoutCacheItemPolicy{ Interval = new TimeSpan(0,15,0), Refresh= TimeoutCacheItemRefreshPolicy.Sliding}))
                {
                    client.UserState = sess;
                }
                else
                {
                    ok = false;
                }

            }

            // The reply is a single byte, 1 for success and 0 for failure, which clients read as
            // Data[0] == 1.
            MonitorTransportProtocol pack = new MonitorTransportProtocol()
            {
                Data = new byte[] { ok?(byte)1:(byte)0 },
                MsgId = MonitorTransportProtocol.REGISTER_RESP,
                MsgNo = this.NextUint32SerialNo()
            };

            this.SendPackage(client, pack);
        }

        protected bool SendPackage(SocketClient client, MonitorTransportProtocol package)
        {
            byte[] data = package.Serialize();
            return client.Send(data, 0, data.Length);
        }
        #endregion

        #region controller
        /// <summary>
        /// The counter runs from 1 to uint.MaxValue and then wraps to 1, so 0 is never issued; e.g.
        /// at uint.MaxValue it resets to 0 and increments to 1. ReplyRequest treats 0 as "no number
        /// given".
        /// </summary>
        protected uint NextUint32SerialNo()
        {
            lock (uint32NoSyncroot)
            {
                if (uint32No == uint.MaxValue)
                {
                    uint32No = 0;
                }
                uint32No++;
            }
            return uint32No;
        }

        /// <summary>
        /// Sends a CONTROLLER_REPLY whose payload is the 4 bytes HelperRoutines.UInt2ByteArray
        /// makes from reqid, followed by data; e.g. 6 data bytes give a 10-byte payload, and null
        /// data gives a 4-byte one. The client strips those 4 bytes and passes MsgNo with the body
        /// to its request handler, having sent its request with the request ID as MsgNo. A msgno of
        /// 0 draws a fresh serial number. Returns false without sending if the session's socket is
        /// missing or disconnected.
        /// </summary>
        public bool ReplyRequest(uint msgno, uint reqid, ControllerSession session, byte[] data)
        {
            if (session == null || session.Client == null || session.Client.WorkSocket == null || !session.Client.WorkSocket.Connected)
            {
                return false;
            }

            byte[] bData = null;

            int dataLen = (data == null ? 0 : data.Length) + 4;
            bData = new byte[dataLen];
            Array.Copy(HelperRoutines.UInt2ByteArray(reqid, true), 0, bData, 0, 4);
            if (dataLen > 4)
            {
                Array.Copy(data, 0, bData, 4, data.Length);
            }

            MonitorTransportProtocol pack = new MonitorTransportProtocol()
            {
                Data = bData,
                MsgId = MonitorTransportProtocol.CONTROLLER_REPLY,
                MsgNo = msgno <= 0 ? this.NextUint32SerialNo() : msgno,
            };
            return this.SendPackage(session.Client,pack);
        }

        /// <summary>
        /// Pushes status bytes to one registered client as CONTROLLER_REPORT_STATUS with a fresh
        /// serial number; the client raises them through OnControllerReportStatus. Returns false if
        /// the socket is missing or disconnected.
        /// </summary>
        public bool ReportStatus(byte[] data, ControllerSession session)
        {
            if (session == null || session.Client == null || session.Client.WorkSocket == null || !session.Client.WorkSocket.Connected)
            {
                return false;
            }

            MonitorTransportProtocol pack = new MonitorTransportProtocol()
            {
                Data = data,
                MsgId = MonitorTransportProtocol.CONTROLLER_REPORT_STATUS,
                MsgNo = this.NextUint32SerialNo()
            };
            return this.SendPackage(session.Client, pack);
        }
        #endregion

        #region IServer Members


        public IController Controller
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
