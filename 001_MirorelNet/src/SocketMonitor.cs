/*
 * Serves monitor clients over a Listener using the monitor frame format. A client registers by
 * sending its session ID, and the session lives in a private SessionManager with a five-minute
 * timeout and is refreshed on each sent or received package. Every message raised through
 * OnMonitorMessageArrived is encoded by the subclass's BuildMonitorMessage and pushed as a report
 * frame to all registered sessions. Control frames go to the subclass's ProcessControlMessage, and
 * Open and Close start and stop the listener.
 */
using System;
using System.Text;
using Mirorel.Enterprise;
using Mirorel.Net.Session;

namespace Mirorel.Net
{
    public abstract class SocketMonitor : Monitor, IServer
    {
        private Listener listener;
        private Mirorel.Net.Session.SessionManager sessionManager;
        /// <summary>
        /// Frame numbers are drawn from this counter under uint32NoSyncroot by NextUint32SerialNo.
        /// </summary>
        private uint uint32No;
        private object uint32NoSyncroot;

        public string Host
        {
            get;
            private set;
        }

        public int Port
        {
            get;
            private set;
        }

        public SocketMonitor(string host,int port)
            :base()
        {
            // Set before any connection can arrive, since SocketClient reads Server.Formatter on
            // every receive to cut frames.
            this.Formatter = new MonitorTransportProtocolFormater();

            this.listener = new Listener(host, port);
            this.listener.Server = this;

            this.sessionManager = new Mirorel.Net.Session.SessionManager();
            this.sessionManager.OnSessionBegin += new SessionBeginEventHandler(sessionManager_OnSessionBegin);
            this.sessionManager.OnSessionRefreshed += new SessionRefreshedEventHandler(sessionManager_OnSessionRefreshed);
            this.sessionManager.OnSessionEnd += new SessionEndEventHandler(sessionManager_OnSessionEnd);

            uint32No = 0;
            uint32NoSyncroot = new object();

            // The monitor subscribes to its own message event, and that handler is what broadcasts
            // reports.
            this.OnMonitorMessageArrived += new MonitorMessageArrivedEventHandler(SocketMonitor_OnMonitorMessageArrived);

            this.Host = host;
            this.Port = port;
        }

        void SocketMonitor_OnMonitorMessageArrived(IMonitor sender, MonitorMessageArrivedEventArgs args)
        {
            // The filter accepts every entry, so each registered session gets the report.
            MonitorSession[] sessions = this.sessionManager.Filte<MonitorSession>(
                item =>
                {
                    return true;
                },
                item =>
                {
                    return item.Value as MonitorSession;
                }
                );

            if (sessions != null && sessions.Length > 0)
            {
                // One package and one frame number are shared by all recipients, and each send
                // serializes it again.
                var package = new MonitorTransportProtocol
                {
                    MsgId = MonitorTransportProtocol.MSG_REPORT,
                    MsgNo = NextUint32SerialNo(),
                    Data = this.BuildMonitorMessage(args)
                };

                foreach (var session in sessions)
                {
                    HelperRoutines.DoActionSecurity(new Action(() =>
                        {

                            SendPackage(session.Client, package);
                        }
                        ), null);
                }
            }
        }

        void sessionManager_OnSessionEnd(SessionManager sender, SessionEndEventArgs args)
        {
            var session = args.Session as MonitorSession;
            // Timeout and DuplicatedID ends close the client's connection. Manual ends come from
            // SessionEnd, which OnConnectionClosed calls while the client is already closing.
            if (session != null && args.Reason != SessionEndReason.Manual)
            {
                session.Client.Close();
            }
        }

        void sessionManager_OnSessionRefreshed(SessionManager sender, ISession session)
        { }

        void sessionManager_OnSessionBegin(SessionManager sender, ISession session)
        { }

        protected override bool OnOpen()
        {
            this.listener.Start();
            return true;
        }

        protected override void OnClose()
        {
            this.listener.Stop();
        }

        public IMessageFormatter Formatter
        {
            get;
            set;
        }

        public void OnConnectionOpened(SocketClient client)
        { }

        /// <summary>
        /// Ending the session here keeps the manager from holding a session whose connection is
        /// gone.
        /// </summary>
        public void OnConnectionClosed(SocketClient client)
        {
            var session = client.UserState as MonitorSession;

            if (session != null)
            {
                this.sessionManager.SessionEnd(session.ID);
            }
        }

        public void OnMessageArrived(SocketClient client)
        { }

        public void OnMessageArrived(SocketClient client, object message)
        {
            MonitorTransportProtocol package = message as MonitorTransportProtocol;

            var session = client.UserState as MonitorSession;

            // Any arriving frame refreshes the sender's session before the frame is dispatched.
            if (session != null)
            {
                this.sessionManager.Refresh(session.ID);
            }

            //处理数据包
            switch (package.MsgId)
            {
                // Only register and control frames are handled; report and reply IDs arriving from
                // a client are ignored.
                case MonitorTransportProtocol.MSG_REGISTER:
                    {
                        ProcessRegisterMessage(client, package);
                    }
                    break;
                case MonitorTransportProtocol.MSG_CTRL:
                    {
                        ProcessControlMessage(client, package);
                    }
                    break;
                default:
                    { }
                    break;
            }
        }

        public void OnMessageSend(SocketClient client, byte[] data, int offset, int length)
        {
            var session = client.UserState as MonitorSession;
            if (session != null)
            {
                this.sessionManager.Refresh(session.ID);
            }
        }

        public Mirorel.Net.IMonitor Monitor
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

        private void ProcessRegisterMessage(SocketClient client, MonitorTransportProtocol package)
        {
            // The whole payload is read as an ASCII session ID, and an empty or missing payload
            // fails registration.
            string sessionID = package.Data == null ? string.Empty : Encoding.ASCII.GetString(package.Data);
            bool result = !string.IsNullOrEmpty(sessionID);

            if (result)
            {
                var session = new MonitorSession(sessionID, client, null);
                // Sessions expire after five minutes. The OnGet refresh policy pairs with
                // SessionManager.Refresh, which reads the session through Get on every package
                // sent or received.
                if (this.sessionManager.SessionBegin(session, new Mirorel.Enterprise.Caching.TimeoutCacheItemPolicy
                {
                    Interval = new TimeSpan(0, 5, 0),
                    Refresh = Mirorel.Enterprise.Caching.TimeoutCacheItemRefreshPolicy.OnGet
                }))
                {
                    // UserState links the connection back to its session, which
                    // OnConnectionClosed, OnMessageArrived and OnMessageSend rely on.
                    client.UserState = session;
                }
                else
                {
                    // SessionBegin returns false when the session was not added, for example when
                    // an existing same-ID session is kept.
                    result = false;
                }
            }

            // The reply carries one byte: 1 when the session was registered, 0 otherwise.
            var registerReply = new MonitorTransportProtocol
            {
                Data = new byte[] { (byte)(result ? 1 : 0) },
                MsgId = MonitorTransportProtocol.MSG_REGISTER_REPLY,
                MsgNo = NextUint32SerialNo()
            };

            SendPackage(client, registerReply);
        }

        protected abstract void ProcessControlMessage(SocketClient client, MonitorTransportProtocol package);

        /// <summary>
        /// Returns SocketClient.Send's result: false when the client is closed, not connected, or
        /// the socket sent fewer bytes.
        /// </summary>
        protected bool SendPackage(SocketClient client, MonitorTransportProtocol package)
        {
            byte[] content = package.Serialize();
            return client.Send(content, 0, content.Length);
        }

        protected uint NextUint32SerialNo()
        {
            lock (uint32NoSyncroot)
            {
                // Numbers run from 1 to uint.MaxValue and then wrap: at 4294967295 the counter
                // resets to 0 and the increment yields 1, so 0 is never issued.
                if (uint32No == uint.MaxValue) { uint32No = 0; }
                uint32No++;
            }

            return uint32No;
        }

        public Mirorel.Net.IController Controller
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

        /// <summary>
        /// Supplies the payload of each report frame; its bytes go unchanged into the frame after
        /// the seven-byte header.
        /// </summary>
        protected abstract byte[] BuildMonitorMessage(MonitorMessageArrivedEventArgs args);
    }
}
