using System;

namespace Mirorel.RPC
{
    /// <summary>
    /// Result for one request ID: a timeout flag, an error, or data.
    /// </summary>
    public class RequestResult
    {
        /// <summary>
        /// IS TIMEOUTED OR NOT
        /// </summary>
        public bool IsTimeout { get; private set; }

        /// <summary>
        /// error if there is
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// data if the result has data
        /// </summary>
        public Object Data { get; private set; }

        /// <summary>
        /// target request id
        /// </summary>
        public uint RequestID { get; private set; }

        public RequestResult(uint requestid, bool istimeout, Exception error, Object data)
        {
            this.IsTimeout = istimeout;
            this.Error = error;
            this.Data = data;
            this.RequestID = requestid;
        }
    }
}
