/*
 * Runs accepted TCP connections, optionally wrapped in TLS, and the listener that produces them.
 * Listener binds and accepts, and SocketClientManager wraps each accepted socket in a
 * SocketClient. The manager performs the TLS handshake when configured, notifies the IServer and
 * posts the first read. Each SocketClient then loops through Receive: it appends arrived bytes to
 * ReceiveBuffer, lets the server's formatter cut out whole messages, moves any partial message to
 * the front and posts the next read after it. Close tears down socket, stream and buffer, notifies
 * the server once and lowers the shared client count.
 */
using System;
using System.Net.Sockets;
using System.Net.Security;
using Mirorel.Enterprise;

namespace Mirorel.Net
{
	public class SocketClient
	{
        /// <summary>
        /// Counter name shared by three places: Listener creates it at zero, SocketClientManager
        /// raises it per accepted client, and Close lowers it.
        /// </summary>
        public const string STATISTICS_CLIENTS_NAME = @"Clients";

        private const string TAG = @"SocketClient";
        private const string TAG_FILE = @"SocketClient.ilg";

        private object innerSyncroot;
        /// <summary>
        /// One FormatArgs is reused across every Receive callback of this client; its Data,
        /// Available and Offset are reset at the start of each parse.
        /// </summary>
        private FormatArgs formatArgs;

        public Socket WorkSocket { get; set; }

        public byte[] ReceiveBuffer { get; set; }

        public IServer Server { get; set; }

        public object UserState { get; set; }

        public bool LogEnable { get; set; }

        public SslStream CertStream { get; set; }

        public Statistics StatisticsContext { get; set; }

        public DateTime? LastReceivedTime { get; private set; }

        public DateTime? LastSendTime { get; private set; }

        /// <summary>
        /// Unparsed bytes always sit from index 0 of ReceiveBuffer. Available counts them and
        /// Offset is where the next read writes, so a kept 10-byte partial frame gives Available 10
        /// and Offset 10.
        /// </summary>
        public int Offset { get; private set; }
        public int Available { get; private set; }

        public SocketClient()
        {
            this.innerSyncroot = new object();

            this.Available = 0;
            this.Offset = 0;
            this.formatArgs = new FormatArgs();

            LogEnable = false;
        }

        /// <summary>
        /// Acts only while WorkSocket is set. A completed Close leaves WorkSocket and ReceiveBuffer
        /// null, which is what Closed tests, so a later call does nothing.
        /// </summary>
        public void Close()
		{
            lock (innerSyncroot)
            {
                if (this.WorkSocket != null)
                {
                    try
                    {
                        if (this.WorkSocket.Connected) { this.WorkSocket.Disconnect(false); }
                        // Close(3) gives queued data up to three seconds to be sent before the
                        // socket is closed.
                        this.WorkSocket.Close(3);
                        // Taken off first, so a Close that the handler makes again does not notify twice.
                        var server = this.Server;
                        this.Server = null;
                        if (server != null) { server.OnConnectionClosed(this); }
                    }
                    catch { }
                    finally
                    {
                        try
                        {
                            // Disposal runs whether or not the disconnect succeeded. Nulling
                            // WorkSocket and ReceiveBuffer makes Closed report true and stops
                            // Receive from posting another read.
                            if (this.WorkSocket != null) { this.WorkSocket.Dispose(); this.WorkSocket = null; }
                            if (this.CertStream != null) { this.CertStream.Close(); this.CertStream.Dispose(); this.CertStream = null; }
                            this.ReceiveBuffer = null;
                            this.LastReceivedTime = null;
                            this.LastSendTime = null;
                            this.Available = 0;
                            this.Offset = 0;
                            if (this.StatisticsContext != null) { this.StatisticsContext.Decrease(STATISTICS_CLIENTS_NAME, 1); }
                        }
                        catch
                        {
                            // If cleanup throws partway, the client count is still lowered.
                            if (this.StatisticsContext != null) { this.StatisticsContext.Decrease(STATISTICS_CLIENTS_NAME, 1); }
                        }
                    }
                }
            }
		}

		public bool Closed
		{
			get
			{
                lock (innerSyncroot)
                {
                    // Either null field counts as closed.
                    return (this.WorkSocket == null || this.ReceiveBuffer == null);
                }
			}
		}

		public bool Send(byte[] data, int offset, int length)
		{
            // Returns false without touching the socket once closed. It also returns false when
            // the socket reports it is not connected or when sending throws.
            if (Closed) { return false; }
			
			try
			{
                if (this.WorkSocket.Connected)
				{
                    this.LastSendTime = DateTime.Now;
                    int sendCount = 0;
                    if (this.CertStream == null)
                    {
                        sendCount = this.WorkSocket.Send(
                            data,
                            offset,
                            length,
                            SocketFlags.None
                            );
                    }
                    else
                    {
                        // SslStream.Write either writes all bytes or throws, so the full length is
                        // counted as sent; the plain path compares the count Socket.Send returns.
                        CertStream.Write(data, offset, length);
                        sendCount = length;
                    }

                    // The server hears of every send that did not throw, before the byte count is
                    // checked; SocketMonitor uses this to refresh the session.
                    if (this.Server != null) { this.Server.OnMessageSend(this, data, offset, length); }

					return (sendCount == length);
				}
			}
            catch (Exception ex)
			{
                if (this.LogEnable)
                {
                    TextLogWriter.WriteLineInDailyFold(TAG_FILE, @"send data to remote client failed,the remote connection may has been lost");
                    TextLogWriter.WriteInDailyFold(TAG_FILE, ex);
                    TextLogWriter.WriteLineInDailyFold(TAG_FILE, ex.StackTrace);
                }
			}

            return false;
		}

        /// <summary>
        /// Registered as sc.Receive with sc as the state object, so client and this are the same
        /// SocketClient in every callback posted here.
        /// </summary>
        internal void Receive(IAsyncResult ar)
        {
            var client = ar.AsyncState as SocketClient;
            if (client == null || client.Closed) { return; }

            int receiveCount = 0;
            // Ending the read under the client lock keeps it from overlapping Close disposing the
            // socket or stream. A failure leaves receiveCount at 0, which is then handled as a
            // lost connection.
            lock (innerSyncroot)
            {
                try
                {
                    if (client.CertStream == null)
                    {
                        receiveCount = client.WorkSocket.EndReceive(ar);
                    }
                    else
                    {
                        receiveCount = client.CertStream.EndRead(ar);
                    }

                    this.LastReceivedTime = DateTime.Now;
                }
                catch { }
            }

            if (receiveCount > 0)
            {
                //process arrived message package
                try
                {
                    // New bytes were written at Offset, right after any kept partial frame, so
                    // adding them gives the total unparsed bytes from index 0.
                    client.Available += receiveCount;

                    if (this.Server != null)
                    {
                        if (this.Server.Formatter == null)
                        {
                            // Without a formatter the server reads the raw buffer itself, and the
                            // buffer is then treated as fully consumed.
                            this.Server.OnMessageArrived(client);
                            client.Available = 0;
                            client.Offset = 0;
                        }
                        else
                        {
                            formatArgs.Data = client.ReceiveBuffer;
                            formatArgs.Available = client.Available;
                            formatArgs.Offset = 0;

                            object message = null;
                            // Each successful Deserialize hands over one message and sets
                            // NextPackageOffset to its end. The loop stops on the first null,
                            // which means an incomplete frame or no bytes left.
                            while ((message = this.Server.Formatter.Deserialize(formatArgs)) != null)
                            {
                                // A handler exception is logged and the loop goes on, so one
                                // failing message does not drop the rest of the buffer.
                                try { this.Server.OnMessageArrived(client, message); }
                                catch (Exception ex)
                                {
                                    if (this.LogEnable)
                                    {
                                        TextLogWriter.WriteLineInDailyFold(TAG_FILE, @"process arrived package faild in client context:");
                                        TextLogWriter.WriteInDailyFold(TAG_FILE, ex);
                                        TextLogWriter.WriteLineInDailyFold(TAG_FILE, ex.StackTrace);
                                    }
                                }

                                // Advances past the consumed frame: with Available 20, Offset 0
                                // and a 12-byte frame, Available becomes 8 and Offset 12.
                                formatArgs.Available -= (formatArgs.NextPackageOffset - formatArgs.Offset);
                                formatArgs.Offset = formatArgs.NextPackageOffset;
                            }

                            // Continue true means a partial frame is left. Continue false with
                            // Available 0 means the buffer ended exactly on a frame boundary, as
                            // with a single 12-byte frame where 12 > 12 is false.
                            if (formatArgs.Continue)
                            {
                                client.Available = formatArgs.Available;
                                client.Offset = 0;

                                // Leftover bytes move to index 0 so every parse starts at the
                                // buffer front: 8 bytes kept from offset 12 are copied to
                                // positions 0 to 7, and the next read starts at 8.
                                if (formatArgs.NextPackageOffset > 0)
                                {
                                    byte[] temp = new byte[client.Available];
                                    Array.Copy(client.ReceiveBuffer, formatArgs.NextPackageOffset, temp, 0, client.Available);
                                    Array.Copy(temp, 0, client.ReceiveBuffer, client.Offset, client.Available);
                                }

                                client.Offset += client.Available;
                            }
                            else
                            {
                                client.Available = 0;
                                client.Offset = 0;
                            }
                        }
                    }
                    else
                    {
                        client.Available = 0;
                        client.Offset = 0;
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure is taken as a broken protocol and closes the client; the
                    // re-arm step below then sees Closed and stops.
                    if (this.LogEnable)
                    {
                        TextLogWriter.WriteLineInDailyFold(TAG_FILE, @"parse arrived message faild in server context,the protocol may be incorrect:");
                        TextLogWriter.WriteInDailyFold(TAG_FILE, ex);
                        TextLogWriter.WriteLineInDailyFold(TAG_FILE, ex.StackTrace);
                    }

                    this.Close();
                }
            }
            else
            {
                // Zero bytes means the peer shut the connection or ending the read failed above;
                // either way the client is closed.
                if (this.LogEnable) { TextLogWriter.WriteLineInDailyFold(TAG_FILE, @"will call Close,receive 0 bytes from client that means remote endpoint connection has lost"); }
                this.Close();
            }

            // The next read is posted only after the current bytes are processed, so one read at a
            // time is outstanding per client. It writes after Offset, past any kept partial frame.
            if (!client.Closed)
            {
                try
                {
                    if (client.WorkSocket.Connected)
                    {
                        if (client.CertStream == null)
                        {
                            client.WorkSocket.BeginReceive(
                                            client.ReceiveBuffer,
                                            client.Offset,
                                            client.ReceiveBuffer.Length - client.Offset,
                                            SocketFlags.None,
                                            new AsyncCallback(client.Receive), client
                                        );
                        }
                        else
                        {
                            client.CertStream.BeginRead(
                                                        client.ReceiveBuffer,
                                                        client.Offset,
                                                        client.ReceiveBuffer.Length - client.Offset,
                                                        new AsyncCallback(client.Receive), client
                                                        );
                        }
                    }
                    else
                    {
                        if (this.LogEnable) { TextLogWriter.WriteLineInDailyFold(TAG_FILE, @"will call Close,the remote connection has been lost"); }
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    if (this.LogEnable)
                    {
                        TextLogWriter.WriteLineInDailyFold(TAG_FILE, @"will call Close,keeping receive failed,maybe remote connection has been lost");
                        TextLogWriter.WriteInDailyFold(TAG_FILE, ex);
                        TextLogWriter.WriteLineInDailyFold(TAG_FILE, ex.StackTrace);
                    }

                    this.Close();
                }
            }
        }
	}

    /// <summary>
    /// Turns each accepted socket into a SocketClient with a fresh receive buffer of
    /// ReceiveBufferSize bytes, which is 4096 unless the constructor is given a size.
    /// </summary>
    internal class SocketClientManager
    {
        private int ReceiveBufferSize = 4096;

        public SocketClientManager() { }

        public SocketClientManager(int receiveBufferSize) { ReceiveBufferSize = receiveBufferSize; }

        public bool Accept(
            Socket client,
            IServer receiver,
            Statistics statisticsContext,
            bool enableTls = false,
            System.Security.Cryptography.X509Certificates.X509Certificate cert = null
            )
        {
            SocketClient sc = new SocketClient { WorkSocket = client, ReceiveBuffer = new byte[ReceiveBufferSize], Server = receiver, StatisticsContext = statisticsContext };

            // The plain path is also taken when TLS is requested but no certificate is set.
            if (!enableTls || cert == null)
            {
                try
                {
                    // The server is notified before the first read is posted, so its setup runs
                    // before any Receive callback for this client.
                    if (receiver != null) { receiver.OnConnectionOpened(sc); }

                    client.BeginReceive(sc.ReceiveBuffer, 0, sc.ReceiveBuffer.Length,
                                        SocketFlags.None,
                                        new AsyncCallback(sc.Receive), sc
                                       );

                    // The count is raised only after the read was posted. If setup throws, the
                    // socket is disposed without Close, so the count stays untouched.
                    if (statisticsContext != null) { statisticsContext.Increase(SocketClient.STATISTICS_CLIENTS_NAME); }
                }
                catch (Exception)
                {
                    try
                    {
                        try
                        {
                            sc.WorkSocket.Disconnect(false);
                            sc.WorkSocket.Close(3);
                        }
                        catch
                        { }
                    }
                    finally
                    {
                        sc.WorkSocket.Dispose();
                    }
                }
            }
            else
            {
                try
                {
                    // The NetworkStream owns the socket, so closing the SslStream over it also
                    // closes the socket.
                    NetworkStream ns = new NetworkStream(sc.WorkSocket, true);
                    sc.CertStream = new SslStream(ns);
                    // The handshake runs synchronously inside OnAccept, before the listener posts
                    // its next BeginAccept. It offers TLS 1.0, 1.1 and 1.2, asks for no client
                    // certificate and does not check revocation.
                    sc.CertStream.AuthenticateAsServer(cert, false, System.Security.Authentication.SslProtocols.Tls | System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12, false);

                    if (receiver != null) { receiver.OnConnectionOpened(sc); }

                    sc.CertStream.BeginRead(sc.ReceiveBuffer, 0, sc.ReceiveBuffer.Length, new AsyncCallback(sc.Receive), sc);

                    if (statisticsContext != null) { statisticsContext.Increase(SocketClient.STATISTICS_CLIENTS_NAME); }
                }
                catch (Exception)
                {
                    // This cleanup runs only when the SslStream was created, that is when creating
                    // the NetworkStream did not throw.
                    if (sc.CertStream != null)
                    {
                        sc.CertStream.Close();
                        sc.CertStream.Dispose();

                        try
                        {
                            try
                            {
                                sc.WorkSocket.Disconnect(false);
                                sc.WorkSocket.Close(3);
                            }
                            catch
                            { }
                        }
                        finally
                        {
                            sc.WorkSocket.Dispose();
                        }
                    }
                }
            }
            
            // Setup failures are caught above, so the caller gets true either way.
            return true;
        }
    }

    /// <summary>
    /// Owns the listening socket: Start binds and posts the first accept, each OnAccept hands the
    /// connection on and posts the next, and Stop closes the socket and removes the client counter.
    /// </summary>
    public class Listener
	{
        private bool innerStarted;
        private Socket innerSocket;
        private SocketClientManager innerClientManager;

        public bool EnableTls { get; set; }
        public System.Security.Cryptography.X509Certificates.X509Certificate ServerCertificate { get; set; }

        public Statistics StatisticsContext { get; set; }

        //--------------------------------
        public string IP { get; private set; }

		public int Port { get; private set; }
        public int ReceiveBufferSize { get; set; }

        public Listener(string ip, int port)
		{
            this.IP = ip;
            this.Port = port;

            ReceiveBufferSize = 4096;

            this.innerStarted = false;
        }

        public Listener(string ip, int port, int receiveBufferSize)
        {
            this.IP = ip;
            this.Port = port;
            this.ReceiveBufferSize = receiveBufferSize;

            this.innerStarted = false;
        }

        //-------------------------------

        public IServer Server
        {
            get;
            set;
        }

        //-------------------------------

        public void Start()
        {
            // A second Start while running does nothing. A failed Start resets the fields and
            // rethrows, so it can be called again.
            if (innerStarted) { return; }

            try
            {
                // IPv4 only: an IP that does not parse, or is not IPv4, makes Parse or Bind throw,
                // and Start cleans up.
                innerSocket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                innerSocket.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(IP), Port));
                innerSocket.Listen(100);

                if (StatisticsContext != null) { StatisticsContext.Add(SocketClient.STATISTICS_CLIENTS_NAME, 0); }

                innerStarted = true;

                // The manager takes the current ReceiveBufferSize, so changing that property after
                // Start affects only the next Start.
                innerClientManager = new SocketClientManager(this.ReceiveBufferSize);

                innerSocket.BeginAccept(new AsyncCallback(OnAccept), innerSocket);
            }
            catch
            {
                innerStarted = false;
                innerClientManager = null;
                if (innerSocket != null) { innerSocket.Dispose(); }
                innerSocket = null;
                throw;
            }
        }

        /// <summary>
        /// Only the listening socket is closed; clients already accepted keep their own sockets.
        /// </summary>
        public void Stop()
        {
            if (!innerStarted) { return; }

            try
            {
                innerSocket.Close(3);
                innerSocket.Dispose();
            }
            catch
            { }
            finally
            {
                innerClientManager = null;

                innerSocket = null;
                innerStarted = false;

                if (StatisticsContext != null) { StatisticsContext.Remove(SocketClient.STATISTICS_CLIENTS_NAME); }
            }
        }

        private void OnAccept(IAsyncResult ar)
        {
            // After Stop, closing the socket completes the pending accept; innerStarted is then
            // false, so the callback returns without calling EndAccept.
            if (!innerStarted || innerSocket == null) { return; }

            try
            {
                Socket client = innerSocket.EndAccept(ar);

                innerClientManager.Accept(client, this.Server, StatisticsContext, EnableTls, ServerCertificate);
            }
            catch { }

            // The next accept is posted even when handling this connection failed, so one bad
            // client does not stop the listener.
            try
            {
                if (innerStarted && innerSocket != null) { innerSocket.BeginAccept(new AsyncCallback(OnAccept), innerSocket); }
            }
            catch { }
        }
	}
}
