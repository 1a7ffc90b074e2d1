/*
 * Declares the delegate types for controller clients connecting, disconnecting, delivering
 * messages and reporting status bytes.
 */
using System.Net.Sockets;
using Mirorel.Net.Session;

namespace Mirorel.Net
{
    public delegate void ControllerConnectedEventHandler(SocketControllerClient sender);

    public delegate void ControllerDisconnectedEventHandler(SocketControllerClient sender);

    public delegate void ControllerMessageArrivedEventHandler(IController sender, ControllerMessageArrivedEventArgs args);

    public delegate void ControllerReportStatusEventHandler(SocketControllerClient sender, byte[] data);
}
