/*
 * Open/close lifecycle with disposal. Open calls OnOpen only while closed and not disposed, stores
 * its result, and calls AfterOpened on success. Close calls OnClose only while open. Dispose and
 * the finalizer both go through Disposing, which closes, frees managed resources only on explicit
 * Dispose, frees unmanaged ones, and sets the disposed flag so later Open, Close and Dispose calls
 * do nothing.
 */
using System;

namespace Mirorel.Enterprise
{
    public abstract class StateObject : IDisposable
    {
        private bool innerOpened;
        private bool innerDisposed;

        protected abstract bool OnOpen();
        protected abstract void OnClose();

        /// <summary>
        /// 构造
        /// </summary>
        protected StateObject()
        {
            this.innerOpened = false;
            this.innerDisposed = false;
        }

        /// <summary>
        /// 是否打开
        /// </summary>
        public bool IsOpened
        {
            get { return innerOpened; }
        }

        /// <summary>
        /// 打开
        /// </summary>
        public void Open()
        {
            if (!innerOpened && !innerDisposed)
            {
                // If OnOpen returns false the object stays closed, and a later Open tries again.
                innerOpened = this.OnOpen();
                if (innerOpened)
                    this.AfterOpened();
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            if (innerOpened && !innerDisposed)
            {
                this.OnClose();
                innerOpened = false;
            }
        }

        public void Dispose()
        {
            // GC.SuppressFinalize is not called, so the finalizer still runs later. It finds
            // innerDisposed set and does nothing.
            this.Disposing(false);
        }

        private void Disposing(bool isEnd)
        {
            if (!this.innerDisposed)
            {
                // Close has to run before innerDisposed is set, because Close skips its work once
                // the flag is true.
                this.Close();
                //释放托管资源
                if (!isEnd)
                    this.DisposeManagedResource();
                //释放非托管资源
                this.DisposeNonManagedResource();
                //标记已释放
                this.innerDisposed = true;
            }
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        protected virtual void DisposeNonManagedResource()
        {
        }

        /// <summary>
        /// 释放托管资源
        /// </summary>
        protected virtual void DisposeManagedResource()
        {
        }

		protected virtual void AfterOpened()
		{			
		}

        ~StateObject()
        {
            // The finalizer passes true so managed objects, which may already be finalized, are
            // left alone. If the object is still open, OnClose runs on the finalizer thread.
            this.Disposing(true);
        }
    }
}
