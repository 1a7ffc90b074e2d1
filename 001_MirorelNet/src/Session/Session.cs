/*
 * Keeps live sessions in a timeout cache keyed by session ID and turns cache activity into begin,
 * refresh and end events. SessionBegin settles sessions that share an ID through
 * ISession.EqualsWhenDuplicateID before adding. Refresh and SessionEnd look a session up by ID,
 * and the cache's removal notice is mapped to a Timeout or Manual end reason. Each SessionManager
 * owns its own cache: Default is one shared instance, and callers may also construct private
 * managers.
 */
using System;
using System.Collections.Generic;
using Mirorel.Enterprise.Caching;

namespace Mirorel.Net.Session
{
    public interface ISession
    {
        string ID { get; }
        object UserState { get; }
        /// <summary>
        /// Called on the new session with an existing same-ID one. True keeps the existing session
        /// and the new one is not added; false ends the existing one as DuplicatedID.
        /// </summary>
        bool EqualsWhenDuplicateID(ISession session);
    }

    public interface ISessionProvider<TSessionType>
        where TSessionType : ISession
    {
        TSessionType CreateNew(string id, object UserState);
    }


    public delegate void SessionRefreshedEventHandler(SessionManager sender, Mirorel.Net.Session.ISession session);

    public delegate void SessionBeginEventHandler(SessionManager sender, Mirorel.Net.Session.ISession session);

    public enum SessionEndReason
    {
        Manual,
        Timeout,
        DuplicatedID
    }

    public class SessionEndEventArgs : EventArgs
    {
        public ISession Session { get; private set; }

        public SessionEndReason Reason { get; private set; }

        public SessionEndEventArgs(ISession session, SessionEndReason reason)
        {
            this.Session = session;
            this.Reason = reason;
        }
    }

    public delegate void SessionEndEventHandler(SessionManager sender, SessionEndEventArgs args);

    public class SessionManager
    {
        private static object syncRoot = new object();
        private static SessionManager instance = null;

        /// <summary>
        /// Created lazily on first access under syncRoot, so concurrent first callers get one
        /// instance.
        /// </summary>
        public static SessionManager Default
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null) { instance = new SessionManager(); }
                }

                return instance;
            }
        }

        private TimeoutCache container;
        private MemoryTimeoutCacheProvider provider;

        #region events

        public event SessionRefreshedEventHandler OnSessionRefreshed;

        public event SessionBeginEventHandler OnSessionBegin;

        public event SessionEndEventHandler OnSessionEnd;

        protected void PostSessionRefreshedEvent(ISession session)
        {
            if (this.OnSessionRefreshed != null)
            {
                this.OnSessionRefreshed(this, session);
            }
        }

        protected void PostSessionBeginEvent(ISession session)
        {
            if (this.OnSessionBegin != null)
            {
                this.OnSessionBegin(this, session);
            }
        }

        protected void PostSessionEndEvent(SessionEndEventArgs args)
        {
            if (this.OnSessionEnd != null)
            {
                this.OnSessionEnd(this, args);
            }
        }
        #endregion

        public SessionManager()
        {
            this.provider = new MemoryTimeoutCacheProvider();
            this.container = new TimeoutCache(provider);
            this.container.ItemRemoved += new TimeoutCacheItemRemovedEventHandler(container_ItemRemoved);
        }


        /// <summary>
        /// Raises OnSessionRefreshed only for a session still in the cache; unknown, null or empty
        /// IDs are ignored.
        /// </summary>
        public void Refresh(string id)
        {
            if (string.IsNullOrEmpty(id)) { return; }

            ISession session = null;
            session = this.container.Get(id) as ISession;
            if (session != null)
            {
                this.PostSessionRefreshedEvent(session);
            }
        }

        /// <summary>
        /// Does not raise OnSessionEnd itself; it only removes the entry from the cache.
        /// </summary>
        public void SessionEnd(string id)
        {
            if (string.IsNullOrEmpty(id)) { return; }

            ISession session = null;
            session = this.container.Get(id) as ISession;
            if (session != null)
            {
                this.container.Remove(session.ID, true);
            }
        }

        public bool SessionBegin(ISession session, TimeoutCacheItemPolicy policy)
        {
            bool result = false;
            var sameIdItems = this.container.Filte<ISession>(item =>
            {
                return ((ISession)item.Value).ID.Equals(session.ID);
            },
            item =>
            {
                return item.Value as ISession;
            }
            );

            // toAdd is reassigned on every pass, so after the loop it holds the outcome for the
            // last same-ID session examined. When there is no same-ID session it stays true.
            bool toAdd = true;
            if (sameIdItems != null && sameIdItems.Length > 0)
            {
                foreach (var item in sameIdItems)
                {
                    if (!session.EqualsWhenDuplicateID(item))
                    {
                        this.container.Remove(item.ID, false);
                        // The DuplicatedID end event is posted here directly, after the old entry
                        // is removed and before the new session is added.
                        this.PostSessionEndEvent(new SessionEndEventArgs(item, SessionEndReason.DuplicatedID));
                        toAdd = true;
                    }
                    else { toAdd = false; }
                }
            }

            if (toAdd)
            {
                result = this.container.Add(session.ID, session, policy);
            }

            // OnSessionBegin fires only when the cache accepted the new entry, and the same result
            // goes back to the caller.
            if (result)
            {
                this.PostSessionBeginEvent(session);
            }

            return result;
        }

        /// <summary>
        /// Scans every cached entry and returns the first whose ID matches, or null when none does.
        /// Unlike Refresh, it does not read through the cache's Get.
        /// </summary>
        public ISession GetSession(string id)
        {
            var sessions = this.container.Filte<ISession>(item =>
            {
                return ((ISession)item.Value).ID.Equals(id);
            },
            item =>
            {
                return item.Value as ISession;
            }  
            );

            if (sessions != null && sessions.Length > 0) { return sessions[0]; }

            return null;
        }

        void container_ItemRemoved(object sender, TimeoutCacheItemRemovedEventArgs args)
        {
            ISession session = args.Item.Value as ISession;
            if (session == null) { return; }

            // Any removal reason other than Timeout is reported as Manual.
            if (args.Reason == TimeoutCacheItemRemovedReason.Timeout)
            {
                this.PostSessionEndEvent(new SessionEndEventArgs(session, SessionEndReason.Timeout));
            }
            else
            {
                this.PostSessionEndEvent(new SessionEndEventArgs(session, SessionEndReason.Manual));
            }
        }

        /// <summary>
        /// Passes the filter and projection straight to the cache, so callers can enumerate
        /// sessions without reaching the cache itself.
        /// </summary>
        public T[] Filte<T>(Func<TimeoutCacheItem, bool> where, Func<TimeoutCacheItem, T> expr)
        {
            return this.container.Filte<T>(where, expr);
        }
    }
}
