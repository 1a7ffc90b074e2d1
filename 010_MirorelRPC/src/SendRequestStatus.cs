/*
 * Immutable outcome of one send: whether it succeeded, whether an answer came back at once
 * (carried in Data), and any exception behind a failure.
 */
using System;

namespace Mirorel.RPC
{
    public class SendRequestStatus
    {
        public bool IsSuccessed { get; private set; }
        public bool HasResult { get; private set; }
        public object Data { get; private set; }
        public Exception Error { get; private set; }

        public SendRequestStatus(bool issuccessed, bool hasresult, object data, Exception ex)
        {
            this.IsSuccessed = issuccessed;
            this.HasResult = hasresult;
            this.Data = data;
            this.Error = ex;
        }
    }
}
