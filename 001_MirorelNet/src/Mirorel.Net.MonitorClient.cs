/*
 * Connects to a monitor server, registers under an id and then sends monitor commands, waiting
 * synchronously for each answer. Register and Control follow one pattern: clear the result flag,
 * create an unsignalled event, send, then wait up to 10 seconds. Meanwhile the receive path sets
 * the flag from the reply's first byte and signals. Report messages arrive separately and are
 * raised through OnMonitorMessageReported. A closed connection clears registration and raises the
 * disconnect event.
 */
using System;
using System.Text;
using Mirorel.Net;
using Mirorel.Enterprise;
using System.Threading;


namespace Mirorel.Net {
    public class MonitorClient : StateObject, IServer
    {
        private Connector connecter;

        private uint uint32No;
        private object uint32NoSyncroot;
        /// <summary>
        /// One event field serves both Register and Control, so the two calls must not wait at the
        /// same time. It is recreated before each send and disposed after each wait.
        /// </summary>
        private ManualResetEvent mre;
        private volatile bool registerOk; //是否注册服务端成功
        /// <summary>
        /// Result of the last Control call, set from the first byte of MONITOR_REPLY.
        /// </summary>
        private volatile bool optok; //操作成功失败

        public event MonitorMessageReportedEventHandler OnMonitorMessageReported;

        public event MonitorConnectedEventHandler OnMonitorConnected;

        public event MonitorDisconnectedEventHandler OnMonitorDisconnected;

        #region event funcs
        /// <summary>
        /// Raised on the receive path; handler exceptions are not caught here.
        /// </summary>
        private void PostMonitorMessageReportedEvent(MonitorTransportProtocol package)
        {
            if (this.OnMonitorMessageReported != null)
            {
                this.OnMonitorMessageReported(this, package);
            }
        }

        private void PostMonitorConnectEvent()
        {
            if (this.OnMonitorConnected != null)
            {
                this.OnMonitorConnected(this);
            }
        }

        private void PostMonitorDisconnectEvent()
        {
            if (this.OnMonitorDisconnected != null)
            {
                this.OnMonitorDisconnected(this);
            }
        }
        #endregion

        public string ID { get; private set; }

        public MonitorClient(string id,string host, int port)
        {
            this.uint32No = 0;
            this.uint32NoSyncroot = new object();
            this.mre = null;
            this.ID = id;
            this.registerOk = false;
            this.connecter = new Connector(host, port);
            this.connecter.Server = this;
            
            this.Formatter = new MonitorTransportProtocolFormater();

        }

        #region IServer Members

        public IMessageFormatter Formatter { get; set; }

        public void OnConnectionOpened(SocketClient client)
        {
        }

        /// <summary>
        /// Clearing registration makes later Control calls return false at once.
        /// </summary>
        public void OnConnectionClosed(SocketClient client)
        {
            this.registerOk = false;
            this.PostMonitorDisconnectEvent();
            base.Close();
        }

        public void OnMessageArrived(SocketClient client)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Register and monitor replies carry a one-byte status, 1 meaning success, and wake the
        /// waiting call through SetSignal. Reports pass the whole package to subscribers, and other
        /// ids are ignored.
        /// </summary>
        public void OnMessageArrived(SocketClient client, object message)
        {
            MonitorTransportProtocol data = message as MonitorTransportProtocol;

            switch (data.MsgId)
            {
                case MonitorTransportProtocol.REGISTER_RESP:
                    this.registerOk = data.Data[0] == 1;
                    SetSignal();
                    break;
                case MonitorTransportProtocol.MONITOR_REPLY:
                    this.optok = data.Data[0] == 1;
                    SetSignal();
                    break;
                case MonitorTransportProtocol.MONITOR_REPORT:
                    this.PostMonitorMessageReportedEvent(data);
                    break;
            }
        }

        public void OnMessageSend(SocketClient client, byte[] data, int offset, int length)
        {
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

        #region Notify Members

        /// <summary>
        /// Succeeds only when both the connect and the registration succeed; a failed registration
        /// disconnects before returning false.
        /// </summary>
        protected override bool OnOpen()
        {
            if (connecter.Connect())
            {
                if (Register())
                {
                    this.PostMonitorConnectEvent();
                    return true;  
                }
                else
                {
                    connecter.Disconnect();
                    return false;
                } 
            }
            return false;
        }

        protected override void OnClose()
        {
            connecter.Disconnect();
        }


        #endregion

        #region monitor

        /// <summary>
        /// ID is sent as ASCII bytes. The flag and event are prepared before the send so an early
        /// reply still sets them, and a 10-second timeout forces failure.
        /// </summary>
        private bool Register()
        {
            MonitorTransportProtocol pack = new MonitorTransportProtocol();
            pack.Data = Encoding.ASCII.GetBytes(ID);
            pack.MsgId = MonitorTransportProtocol.REGISTER_REQ;
            pack.MsgNo = this.NextUint32SerialNo();

            this.registerOk = false;
            this.mre = new System.Threading.ManualResetEvent(false);
            this.mre.Reset();

            //register
            if (!SendPackage(connecter.Session, pack))
            {
                return false;
            }

            if (this.WaitSignalTimedOut(10000))
            {
                //超时
                this.registerOk = false;
            }
            return this.registerOk;
        }

        private bool SendPackage(SocketClient client, MonitorTransportProtocol package)
        {
            byte[] data = package.Serialize();
            return client.Send(data, 0, data.Length);
        }

        private void SetSignal()
        {
            if (mre != null)
            {
                try
                {
                    mre.Set();
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true when the wait timed out. The event is then disposed and set to null, so a
        /// reply arriving later finds no event and SetSignal does nothing.
        /// </summary>
        private bool WaitSignalTimedOut(int timeout)
        {
            bool ret = !this.mre.WaitOne(timeout);

            if (mre != null)
            {
                try
                {
                    mre.Dispose();
                    mre = null;
                }
                catch { }
            }
            return ret;
        }
        #endregion

        #region controller
        /// <summary>
        /// Increments under a lock and wraps from uint.MaxValue to 1, so 0 is never issued.
        /// </summary>
        private uint NextUint32SerialNo()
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
        /// Sends MONITOR_REQ with name as the first payload byte, followed by parameters; e.g. name
        /// 3 with parameters {9, 8} gives {3, 9, 8}. It then waits up to 10 seconds for
        /// MONITOR_REPLY. Returns false when not registered, when the send fails, on timeout, or
        /// when the reply byte is not 1.
        /// </summary>
        public bool Control(byte name, byte[] parameters)
        {
            if(!registerOk){
                return false;
            }            

            MonitorTransportProtocol pack = new MonitorTransportProtocol();
            pack.Data = new byte[parameters.Length + 1];
            pack.Data[0] = name;
            Array.Copy(parameters, 0, pack.Data, 1, parameters.Length);
            pack.MsgId = MonitorTransportProtocol.MONITOR_REQ;
            pack.MsgNo = this.NextUint32SerialNo();

            this.optok = false;
            this.mre = new System.Threading.ManualResetEvent(false);
            this.mre.Reset();

            if (!SendPackage(connecter.Session, pack))
            {
                return false;
            }

            // Forcing false here discards a reply that lands after the wait has returned.
            if (this.WaitSignalTimedOut(10000))
            {
                //超时
                this.optok = false;
            }
            return this.optok;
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
