/*
 * Carries one remote call: the method name, a parameter dictionary, an ID (which the async handler
 * assigns when it is 0) and the handler that sends it. GetResponse creates a single Response under
 * a lock on first use, so every caller of one request shares that Response and its result.
 */
using System.Collections.Generic;

namespace Mirorel.RPC
{
    public class Request
    {
        private Response currentResponse;
        private object respSyncroot;

        public string RemoteMethod { get; set; }
        public Dictionary<string, object> Parameters { get; private set; }
        public uint ID { get; set; }
        public IRequestHandler Handler { get; private set; }

        public Request(IRequestHandler handler)
        {
            this.currentResponse = null;
            this.respSyncroot = new object();
            this.Handler = handler;
            this.Parameters = new Dictionary<string, object>();
        }

        public Response GetResponse()
        {
            lock (this.respSyncroot)
            {
                if (null == this.currentResponse)
                    this.currentResponse = new Response(this);
            }

            return this.currentResponse;
        }
    }
}
