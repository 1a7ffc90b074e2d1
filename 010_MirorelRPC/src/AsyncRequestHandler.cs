/*
 * Tracks asynchronous requests by numeric ID so that replies can be matched to them later.
 * SendRequest checks a request and gives it the next ID when its ID is 0. It then registers the
 * request in the pending table and hands it to the subclass's DoSendRequest. A reply later arrives
 * through SetResult, which finds the request by ID, delivers the result to its Response and
 * removes the entry. One lock guards the table and another guards ID generation, so the two never
 * block each other.
 */
using System;
using System.Collections.Generic;

namespace Mirorel.RPC
{
    public abstract class AsyncRequestHandler : IRequestHandler
    {
        private object syncroot;
        /// <summary>
        /// Holds requests being sent or awaiting a result (a failed send is taken out); an entry is removed when its result, or a
        /// timeout result, is delivered.
        /// </summary>
        private Dictionary<uint, Request> pendingRequests;//解耦装载池
        /// <summary>
        /// Holds the last ID handed out. It starts at 0, and NextId never returns 0, which
        /// SendRequest and SetResult treat as unassigned.
        /// </summary>
        private uint reqid;
        private object reqidSyncroot;

        /// <summary>
        /// Does the actual send. It may return a status with HasResult and Data for an immediate
        /// answer; otherwise the answer is expected later through SetResult with the request's ID.
        /// </summary>
        protected abstract SendRequestStatus DoSendRequest(Request request);

        protected AsyncRequestHandler()
        {
            this.syncroot = new object();
            this.pendingRequests = new Dictionary<uint, Request>();
            this.reqid = 0;
            this.reqidSyncroot = new object();
        }

        #region tool
        protected Request GetRequest(uint id)
        {
            lock (this.syncroot)
            {
                // The lookup and the read happen under one lock, so a concurrent removal cannot
                // come between them.
                if (this.pendingRequests.ContainsKey(id))
                    return this.pendingRequests[id];
            }

            return null;
        }

        protected bool AddRequest(uint id, Request request)
        {
            lock (this.syncroot)
            {
                if (this.pendingRequests.ContainsKey(id))
                    return false;

                this.pendingRequests.Add(id, request);

                return true;
            }
        }

        protected void RemoveRequest(uint id)
        {
            lock (this.syncroot)
            {
                if (this.pendingRequests.ContainsKey(id))
                    this.pendingRequests.Remove(id);
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// 本方法作为模板方法存在，实际功能交由子类实现
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SendRequestStatus SendRequest(Request request)
        {
            SendRequestStatus s = null;
            if (null == request || string.IsNullOrEmpty(request.RemoteMethod))
            {
                s = new SendRequestStatus(false, false, null, new ArgumentException());
            }
            else
            {
                // A non-zero ID chosen by the caller is accepted only if no pending request
                // already uses it.
                if (request.ID > 0 && null != GetRequest(request.ID))
                {
                    s = new SendRequestStatus(false, false, null, new ArgumentException("reqeust id is exists"));
                }
                else
                {
                    if (request.ID <= 0)
                        request.ID = this.NextId();

                    // The request is registered before the send, so a reply that arrives at once
                    // finds it; a failed send takes it out again and leaves nothing in the table.
                    this.AddRequest(request.ID, request);

                    try
                    {
                        s = this.DoSendRequest(request);
                    }
                    catch (Exception ex)
                    {
                        // An exception from the subclass becomes a failed status that carries the
                        // exception, so SendRequest itself does not throw for it.
                        s = new SendRequestStatus(false, false, null, ex);
                    }

                    if (!s.IsSuccessed)
                        this.RemoveRequest(request.ID);
                }
            }

            return s;
        }

        public void SetResult(RequestResult result)
        {
            // Results for ID 0, or for IDs that are no longer pending (such as a reply that
            // arrives after a timeout), are dropped without notice.
            if (null == result || result.RequestID == 0)
                return;

            Request r = this.GetRequest(result.RequestID);
            if (null == r)
                return;

            // The result is delivered before the entry is removed. Response keeps only its first
            // result, so a duplicate that arrives in between is ignored there.
            r.GetResponse().SetResult(result);
            this.RemoveRequest(result.RequestID);
        }
        #endregion

        #region tool
        protected uint NextId()
        {
            lock (this.reqidSyncroot)
            {
                // IDs run 1, 2, … up to uint.MaxValue and then wrap to 1, so 0 is skipped.
                if (this.reqid < uint.MaxValue)
                    this.reqid++;
                else
                    this.reqid = 1;

                return this.reqid;
            }
        }
        #endregion
    }
}
