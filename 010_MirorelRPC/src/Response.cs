/*
 * Waits for the outcome of one Request. WaitForResult sends the request through its handler and
 * returns at once if the send failed or produced an immediate result. Otherwise it blocks on a
 * ManualResetEvent until SetResult, called from AsyncRequestHandler.SetResult, stores the first
 * result and signals.
 */
using System.Threading;

namespace Mirorel.RPC
{
    public class Response
    {
        public Request Request { get; private set; }
        private ManualResetEvent mre;
        private RequestResult requestResult;
        private object setResultSyncroot;

        internal Response(Request request)
        {
            this.Request = request;
            this.mre = null;
            this.requestResult = null;
            this.setResultSyncroot = new object();
        }

        public RequestResult WaitForResult(int timeoutDuration)
        {
            // The event exists before the send, so a result delivered during the send always finds it.
            this.mre = new ManualResetEvent(false);
            SendRequestStatus status = this.Request.Handler.SendRequest(this.Request);
            if (!status.IsSuccessed)
                return new RequestResult(this.Request.ID, false, new SendRequestFailedException(), null);

            if (status.HasResult)
                return new RequestResult(this.Request.ID, false, null, status.Data);

            if (null == this.requestResult)
            {
                // The timeout is in milliseconds. The second null check keeps a result that was
                // stored right at the deadline instead of replacing it with a timeout.
                if (!this.mre.WaitOne(timeoutDuration) && null == this.requestResult)
                {
                    // With AsyncRequestHandler this comes back into SetResult below and also drops
                    // the request from the pending table, so a later real reply is ignored.
                    this.Request.Handler.SetResult(new RequestResult(this.Request.ID, true, null, null));
                }
            }
           
            return this.requestResult;
        }

        internal void SetResult(RequestResult result)
        {
            lock (this.setResultSyncroot)
            {
                // Only the first result counts; later ones, including a timeout that arrives after
                // a real reply, are discarded.
                if (null != this.requestResult)
                    return;

                this.requestResult = result;
                // The event is left to the collector: a waiter may still be about to wait on it.
                if (this.mre != null)
                {
                    this.mre.Set();
                }
            }
        }
    }
}
