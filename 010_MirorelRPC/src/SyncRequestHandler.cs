/*
 * Sends each request in one blocking step. After the same argument checks as the async handler, it
 * sets the ID to 0 and returns DoSendRequest's status directly, with no pending table and no
 * exception capture. Answers must therefore come back in that status, because SetResult always
 * throws.
 */
using System;

namespace Mirorel.RPC
{
    public abstract class SyncRequestHandler : IRequestHandler
    {
        protected abstract SendRequestStatus DoSendRequest(Request request);//子类实现该方法用以发送请求

        public SendRequestStatus SendRequest(Request request)
        {
            SendRequestStatus s = null;
            if (null == request || string.IsNullOrEmpty(request.RemoteMethod))
            {
                s = new SendRequestStatus(false, false, null, new ArgumentException());
            }
            else
            {
                request.ID = 0;
                s = this.DoSendRequest(request);
            }

            return s;
        }

        public void SetResult(RequestResult result)
        {
            throw new InvalidOperationException("can not call SetResult when sync request");
        }
    }
}
