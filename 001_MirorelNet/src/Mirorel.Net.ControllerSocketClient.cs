/*
 * Connects to a controller server, registers under an id and then makes synchronous controller
 * calls. Open connects, sends the id and blocks up to 10 seconds on a reset event until the
 * register reply arrives; only after that do Control and SendRequest work. Control sends each call
 * through ControlRequestHandler back into SendRequest. The server's CONTROLLER_REPLY, stripped of
 * its 4-byte prefix, completes the pending request, and status pushes raise
 * OnControllerReportStatus. A closed connection clears registration and raises the disconnect
 * event.
 */
using System;
using System.Linq;
using System.Text;
using Mirorel.Net.Session;
using System.Net.Sockets;
using System.Threading;
using Mirorel.Enterprise;
using Mirorel.RPC;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Mirorel.Net
{
    public class SocketControllerClient : StateObject, IServer
    {
        private Connector connecter;

        private uint uint32No;
        private object uint32NoSyncroot;
        /// <summary>
        /// Created for each register round trip and disposed after the wait; SetSignal, called from
        /// the receive path, releases it.
        /// </summary>
        private ManualResetEvent mre;
        /// <summary>
        /// Written on the receive path and read by callers, hence volatile; it gates Control and
        /// SendRequest.
        /// </summary>
        private volatile bool registerOk; //是否注册服务端成功
        private ControlRequestHandler requestHandler;

        public event ControllerConnectedEventHandler OnControllerConnected;

        public event ControllerDisconnectedEventHandler OnControllerDisconnected;

        public event ControllerReportStatusEventHandler OnControllerReportStatus;

        public string ID { get; private set; }

        public string Host { get; private set; }

        public int Port { get; private set; }

        #region event func
        private void PostControllerConnectEvent()
        {
            if (this.OnControllerConnected != null)
            {
                this.OnControllerConnected(this);
            }
        }

        private void PostControllerDisconnectEvent()
        {
            if (this.OnControllerDisconnected != null)
            {
                this.OnControllerDisconnected(this);
            }
        }

        /// <summary>
        /// Handler exceptions are swallowed so a subscriber's exception does not escape into
        /// message processing on the receive path.
        /// </summary>
        private void PostControllerReportStatusEvent(byte[] data)
        {
            if (this.OnControllerReportStatus != null)
            {
                try
                {
                    this.OnControllerReportStatus(this, data);
                }
                catch { }
            }
        }
        #endregion

        public SocketControllerClient(string id, string host, int port)
        {
            this.Host = host;
            this.Port = port;

            this.uint32No = 0;
            this.uint32NoSyncroot = new object();
            this.mre = null;
            this.ID = id;
            this.registerOk = false;
            // The Connector passes its connected client on to this object, so connection and
            // message events arrive in the IServer methods below.
            this.connecter = new Connector(host, port);
            this.connecter.Server = this;
            this.Formatter = new MonitorTransportProtocolFormater();
            this.requestHandler = new ControlRequestHandler(this);
        }

        #region IServer Members

        public IMessageFormatter Formatter { get; set; }

        public void OnConnectionOpened(SocketClient client)
        {
        }

        /// <summary>
        /// Clearing registration makes later calls fail with "connection lost". The disconnect
        /// event is raised before base.Close(), which the client pool depends on when it checks
        /// IsOpened.
        /// </summary>
        public void OnConnectionClosed(SocketClient client)
        {
            this.registerOk = false;
            this.PostControllerDisconnectEvent();
            base.Close();
        }

        public void OnMessageArrived(SocketClient client)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A register reply sets registerOk from its first byte and wakes Register. A controller
        /// reply drops the server's 4-byte prefix and hands MsgNo and the body to the request
        /// handler. Status reports go to subscribers, and other ids are ignored.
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
                case MonitorTransportProtocol.CONTROLLER_REPLY:
                    // E.g. a 10-byte payload gives a 6-byte body copied from offset 4.
                    byte[] body = new byte[data.Data.Length - 4];
                    Array.Copy(data.Data, 4, body, 0, body.Length);
                    this.requestHandler.SetResult(new RequestResult(data.MsgNo, false, null, body));
                    break;
                case MonitorTransportProtocol.CONTROLLER_REPORT_STATUS:
                    PostControllerReportStatusEvent(data.Data);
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
        /// Opening succeeds only when both the TCP connect and the registration succeed; a failed
        /// registration disconnects before returning false.
        /// </summary>
        protected override bool OnOpen()
        {
            if (connecter.Connect())
            {
                //注册，并等待服务端回应
                if (Register())
                {
                    //确认操作成功
                    PostControllerConnectEvent();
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
        /// The flag is cleared and a new unsignalled event created before the send, so a reply that
        /// comes in before WaitOne starts still leaves the event set. A 10-second timeout forces
        /// failure even if a late reply sets the flag.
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
        /// Returns true on timeout. The event is then disposed and cleared, so a late reply finds
        /// mre null and SetSignal does nothing.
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
        /// Wraps from uint.MaxValue back to 1, so 0 is never produced.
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
        /// Blocks up to timeout milliseconds (default 10000). name travels as RemoteMethod text and
        /// is parsed back by SendRequest(Request), and parameters go under the single key "param".
        /// Throws "connection lost" when not registered and "timeout" when no reply arrives. It
        /// rethrows any error from the result and otherwise returns the reply body.
        /// </summary>
        public byte[] Control(uint name, byte[] parameters, int timeout = 10000)
        {
            if (!registerOk)
            {
                //如果是重新登录中？或者已经失效
                throw new Exception("connection lost");
            }

            var request = new Request(this.requestHandler) { RemoteMethod = name.ToString() };
            // Clearing first leaves "param" as the only value, which SendRequest(Request) picks
            // with FirstOrDefault.
            request.Parameters.Clear();
            request.Parameters.Add("param", parameters);

            var result = request.GetResponse().WaitForResult(timeout);

            if (result.IsTimeout)
            {
                throw new Exception("timeout");
            }

            if (result.Error != null)
            {
                throw result.Error;
            }

            return result.Data as byte[];
        }

        internal bool SendRequest(uint msgno, uint name, byte[] parameters)
        {
            if (!registerOk)
            {
                //如果是重新登陆中？或已经失效
                throw new Exception("connection lost");
            }

            byte[] bData = null;

            // The payload is the 4 bytes HelperRoutines.UInt2ByteArray makes from name, followed
            // by parameters; e.g. 5 parameter bytes give 9 bytes, and null parameters give 4.
            int dataLen = (parameters == null ? 0 : parameters.Length) + 4;
            bData = new byte[dataLen];
            Array.Copy(HelperRoutines.UInt2ByteArray(name, true), 0, bData, 0, 4);
            if (dataLen > 4)
            {
                Array.Copy(parameters, 0, bData, 4, parameters.Length);
            }

            MonitorTransportProtocol pack = new MonitorTransportProtocol();
            pack.Data = bData;
            pack.MsgId = MonitorTransportProtocol.CONTROLLER_REQ;
            pack.MsgNo = msgno;
            return SendPackage(connecter.Session, pack);
        }

        internal bool SendRequest(Request request)
        {
            // request.ID is sent as MsgNo, the number that comes back with the reply body in
            // OnMessageArrived.
            return SendRequest(request.ID, uint.Parse(request.RemoteMethod), request.Parameters.Values.FirstOrDefault() as byte[]);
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
