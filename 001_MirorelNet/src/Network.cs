/*
 * Declares the contracts between the socket layer and the services above it. IServer is the
 * callback set that SocketClient and Listener invoke for opened and closed connections, arriving
 * data, decoded messages and completed sends. IMonitor and IController expose message-arrived
 * events, and the delegates give those events and the client events their signatures.
 */
using System;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace Mirorel.Net
{
    public interface IMonitor : Mirorel.Enterprise.IStateObject, System.IDisposable
    {
        event MonitorMessageArrivedEventHandler OnMonitorMessageArrived;

        void OutputError(Exception error);
        void OutputData(MonitorContent data);

    }

    public delegate void MonitorConnectedEventHandler(MonitorClient sender);

    public delegate void MonitorDisconnectedEventHandler(MonitorClient sender);

    public delegate void MonitorMessageReportedEventHandler(MonitorClient sender, MonitorTransportProtocol package);

    public delegate void MonitorMessageArrivedEventHandler(IMonitor sender, MonitorMessageArrivedEventArgs args);

    public interface IController : Mirorel.Enterprise.IStateObject, IDisposable
    {
        event ControllerMessageArrivedEventHandler OnControllerMessageArrived;
    }

    public interface IHeartbeatAction
    {
        void DoHeartbeat();
    }

    public interface IServer
    {
        IMessageFormatter Formatter
        {
            get;
            set;
        }

        void OnConnectionOpened(SocketClient client);

        void OnConnectionClosed(SocketClient client);

        /// <summary>
        /// SocketClient calls this overload with the raw buffer when Formatter is null, and calls
        /// the two-argument overload once per decoded message otherwise.
        /// </summary>
        void OnMessageArrived(SocketClient client);

        void OnMessageArrived(SocketClient client, object message);

        void OnMessageSend(SocketClient client, byte[] data, int offset, int length);
        


        IMonitor Monitor
        {
            get;
            set;
        }

        IController Controller
        {
            get;
            set;
        }

    }

}
