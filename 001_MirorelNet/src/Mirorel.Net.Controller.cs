/*
 * Defines the server-side controller base, which raises a message-arrived event to its
 * subscribers, and the request handler that a controller client uses to put RPC requests onto its
 * socket connection. The handler checks the client's open state first. It turns that failure, and
 * any send exception, into a failed SendRequestStatus instead of throwing.
 */
using System;
using Mirorel.Net.Session;
using System.Net.Sockets;
using Mirorel.Net;
using Mirorel.Enterprise;
using Mirorel.RPC;

namespace Mirorel.Net
{
    public  abstract class Controller : StateObject, IController
    {
        public event ControllerMessageArrivedEventHandler OnControllerMessageArrived;

        protected void PostControllerMessageArrived(ControllerMessageArrivedEventArgs args)
        {
            if (this.OnControllerMessageArrived != null)
            {
                this.OnControllerMessageArrived(this, args);
            }
        }

        void IStateObject.Open()
        {
            this.Open();
        }

        void IStateObject.Close()
        {
            this.Close();
        }
    }

    public class ControlRequestHandler : AsyncRequestHandler
    {
        public SocketControllerClient Client { get; private set; }
        public ControlRequestHandler(SocketControllerClient client)
        {
            this.Client = client;
        }

        /// <summary>
        /// Never throws. A closed client yields a failed status carrying a "connection lost"
        /// exception. Exceptions from SendRequest, including its own "connection lost" when
        /// registration has lapsed, are wrapped the same way.
        /// </summary>
        protected override SendRequestStatus DoSendRequest(Request request)
        {
            if (!this.Client.IsOpened)
            {
                return new SendRequestStatus(false, false, null, new Exception("connection lost"));
            }

            try
            {
                return new SendRequestStatus(this.Client.SendRequest(request), false, null, null);
            }
            catch (Exception ex)
            {
                return new SendRequestStatus(false, false, null, ex);
            }   
        }
    }
}
