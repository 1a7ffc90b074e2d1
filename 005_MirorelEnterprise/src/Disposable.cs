using System;

namespace Mirorel.Enterprise {
	/// <summary>
	/// 表示所有实现IDisposable的基类。
	/// </summary>
	public abstract class Disposable : IDisposable {
		private bool innerDisposed;
		/// <summary>
		/// 表示当前对象是否已释放。
		/// </summary>
		protected bool IsDisposed { get { return this.innerDisposed; } }

		/// <summary>
		/// 执行非托管资源的释放。
		/// </summary>
		protected abstract void DisposeNonManagedResource();
		/// <summary>
		/// 执行托管资源的释放。
		/// </summary>
		protected abstract void DisposeManagedResource();

		/// <summary>
		/// 释放非托管资源和可释放的托管资源。
		/// </summary>
		public void Dispose() {
			this.Disposing(false);
		}

		/// <summary>
		/// The finalizer passes true and skips managed cleanup, since referenced objects may
		/// already be finalized. Cleanup runs once; later calls do nothing.
		/// </summary>
		private void Disposing(bool isEnd) {
			if (!this.innerDisposed) {
				if (!isEnd) {
					this.DisposeManagedResource();
				}
				this.DisposeNonManagedResource();
				this.innerDisposed = true;
			}
		}

		/// <summary>
		/// 释放非托管资源。
		/// </summary>
		~Disposable() {
			this.Disposing(true);
		}
	}
}
