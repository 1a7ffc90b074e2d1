/*
 * Makes an outgoing TCP connection and hands it to the same client manager used for accepted
 * sockets, then stands aside. Once the connected client reports opened, it is stored as Session
 * and rebound to the owning Server, which takes the later connection and message callbacks. The
 * innerStarted flag makes a repeated Connect or Disconnect return early. The statistics client
 * counter is added on connect and removed on disconnect.
 */
using System;
using System.Collections.Generic;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Caching;
using Mirorel.RPC;
using System.Net.Sockets;
using Mirorel.Net.Session;
using System.Threading;
using Mirorel.Enterprise;
using Mirorel.Net;
using System.Security.Cryptography.X509Certificates;

namespace Mirorel.Net
{
    /// <summary>
    /// connect to another socket server
    /// </summary>
    public class Connector :  IServer
    {
        #region Fields
        /// <summary>
        /// The owner that callbacks are forwarded to, such as SocketControllerClient or
        /// MonitorClient.
        /// </summary>
        private IServer innerServer;
        /// <summary>
        /// True between a successful Connect and the next Disconnect; a second Connect while it is
        /// true returns true without reconnecting.
        /// </summary>
        private bool innerStarted = false;
        private Socket innerSocket;

        #endregion

        #region Properties

        /// <summary>
        /// set this property true then set ServerCertificate
        /// when this socket server is ssl server
        /// </summary>
        public bool EnableTls { get; set; }
        public X509Certificate ServerCertificate { get; set; }

        private SocketClientManager innerClientManager;

        /// <summary>
        /// statistics context
        /// </summary>
        public Statistics StatisticsContext { get; set; }

        public string IP { get; set; }

        public int Port { get; set; }

        public int ReceiveBufferSize { get; set; }
        #endregion

        #region Constructors
        public Connector()
        {
            this.innerStarted = false;
        }

        public Connector(string ip, int port)
            : this(ip, port, 4096)
        {
        }

        public Connector(string ip, int port,int receiveBufferSize)
            : this()
        {
            this.IP = ip;
            this.Port = port;
            this.ReceiveBufferSize = receiveBufferSize;
        }
        #endregion

        #region IServer Members

        public IServer Server
        {
            get
            {
                return innerServer;
            }

            // Rebinding a connected Session to a different server replays OnConnectionOpened on
            // the new server so it sees the connection. Setting the same server again does nothing
            // extra.
            set
            {
                innerServer = value;
                if (this.Session != null && this.Session.Server != value)
                {
                    this.Session.Server = value;
                    value.OnConnectionOpened(this.Session);
                }
            }
        }

        #endregion

        #region Notify Members


        public bool Connect()
        {
            if (innerStarted)
            {
                return true;
            }

            try
            {
                // Always IPv4 TCP. Connect(IP, Port) blocks until connected or throws, and IP may
                // be any host string Socket.Connect accepts.
                innerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                innerSocket.Connect(IP,Port);

                this.innerStarted = true;

                if (this.StatisticsContext != null)
                    this.StatisticsContext.Add(SocketClient.STATISTICS_CLIENTS_NAME, 0);

                // The manager receives this Connector as its server. Session is assigned only in
                // OnConnectionOpened, so sends through Session depend on that notification.
                this.innerClientManager = new SocketClientManager(this.ReceiveBufferSize);
                this.innerClientManager.Accept(innerSocket,this,this.StatisticsContext,this.EnableTls,this.ServerCertificate);

                return true;

            }
            catch
            {
                // Any failure while connecting or handing the socket over resets the state, so a
                // later Connect tries again.
                innerSocket.Dispose();
                innerSocket = null;
                this.innerStarted = false;
                return false;
            }
            
        }

        /// <summary>
        /// The finally block resets all connection state and removes the statistics entry even if
        /// closing the session throws, so Connect can start over.
        /// </summary>
        public void Disconnect()
        {
            if (!this.innerStarted)
                return;
            if (innerSocket == null)
                return;

            try
            {
                this.Session.Close();

            }
            catch
            {
            }
            finally
            {
                this.innerSocket = null;
                this.innerStarted = false;
                this.innerClientManager = null;
                this.Session = null;

                if (this.StatisticsContext != null)
                    this.StatisticsContext.Remove(SocketClient.STATISTICS_CLIENTS_NAME);
            }
        }


        #endregion

        /// <summary>
        /// The connected client for the current connection; null before the open notification and
        /// after Disconnect.
        /// </summary>
        public SocketClient Session { get; private set; }

        #region IServer Members


        public IMessageFormatter Formatter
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
        /// Takes the freshly opened client as Session and points it at the owning server, so the
        /// client's later callbacks reach the owner rather than this Connector.
        /// </summary>
        public void OnConnectionOpened(SocketClient client)
        {
            this.Session = client;
            this.Session.Server = this.Server;
            this.Server.OnConnectionOpened(client);
        }

        public void OnConnectionClosed(SocketClient client)
        {
            throw new NotImplementedException();
        }

        public void OnMessageArrived(SocketClient client)
        {
            throw new NotImplementedException();
        }

        public void OnMessageArrived(SocketClient client, object message)
        {
            throw new NotImplementedException();
        }

        public void OnMessageSend(SocketClient client, byte[] data, int offset, int length)
        {
            throw new NotImplementedException();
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
