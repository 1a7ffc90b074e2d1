/*
 * Keeps one connected, registered controller client per server host and port, shared under a
 * single lock. Get creates and opens a client on first use and caches it only if opening
 * succeeded. The disconnect handler drops the entry so the next Get reconnects, and Dispose closes
 * and disposes every cached client.
 */
using System;
using System.Collections.Generic;
using Mirorel.Net;
using Mirorel.Net.Session;
using Mirorel.Enterprise;
using Mirorel.RPC;

namespace Mirorel.Net
{
    public class SocketControllerClientPool : IDisposable
    {
        private Dictionary<string, SocketControllerClient> container;
        private object syncroot;

        public string Id { get; set; }

        public SocketControllerClientPool(string id)
        {
            this.container = new Dictionary<string, SocketControllerClient>();
            this.syncroot = new object();
            this.Id = id;
        }

        public SocketControllerClient Get(string svrHost, int svrPort)
        {
            // The key must match the one built in client_OnControllerDisconnected; e.g. host
            // "host" and port 9000 give "host:9000".
            string key = svrHost + ":" + svrPort;
            lock (syncroot)
            {
                if (!container.ContainsKey(key))
                {
                    SocketControllerClient client = new SocketControllerClient(Id,svrHost, svrPort);
                    
                    client.OnControllerConnected -= new ControllerConnectedEventHandler(client_OnControllerConnected);
                    client.OnControllerDisconnected -= new ControllerDisconnectedEventHandler(client_OnControllerDisconnected);
                    
                    client.OnControllerConnected += new ControllerConnectedEventHandler(client_OnControllerConnected);
                    client.OnControllerDisconnected += new ControllerDisconnectedEventHandler(client_OnControllerDisconnected);

                    // Open runs under the lock and blocks through the connect and a registration
                    // wait of up to 10 seconds, so other Get calls wait too. A client that fails
                    // to open is not cached, and null is returned.
                    client.Open();

                    if (client.IsOpened)
                    {
                        container.Add(key, client);
                    }
                    else
                    {
                        return null;
                    }
                }

                return container[key];
            }
        }

        private void client_OnControllerDisconnected(SocketControllerClient sender)
        {
            // The client raises its disconnect event before calling base.Close(), so it still
            // reports open here. Removing the entry lets the next Get build a fresh client.
            if (sender.IsOpened)
            {
                string key = sender.Host + ":" + sender.Port;
                lock (syncroot)
                {
                    if (this.container.ContainsKey(key))
                    {
                        container.Remove(key);
                    }
                }
            }
        }

        private void client_OnControllerConnected(SocketControllerClient sender)
        {
        }

        public void Dispose()
        {
            lock (syncroot)
            {
                try
                {
                    // Iterating a copy keeps the loop valid if closing a client leads its
                    // disconnect handler to remove entries from the dictionary.
                    foreach (var inner in new List<SocketControllerClient>(this.container.Values))
                    {
                        inner.Close();
                        inner.Dispose();
                    }
                }
                catch { }

                this.container.Clear();
            }
        }
    }
}
