/*
 * Pools DllInstance objects by path string, so each path is loaded once and later requests share
 * it. Default lazily creates one process-wide factory.
 */
using System;
using System.Collections.Generic;

namespace Mirorel.Enterprise {
	public class DllInstanceFactory : IDisposable {
		private static object syncroot;
		private static DllInstanceFactory instance;
		static DllInstanceFactory() {
			syncroot = new object();
			instance = null;
		}
		public static DllInstanceFactory Default {
			get {
				lock (syncroot) {
					if (instance == null) { instance = new DllInstanceFactory(); }
				}
				return instance;
			}
		}

		private Dictionary<string, DllInstance> pool;
		private object poolSyncroot;

		public DllInstanceFactory() {
			this.pool = new Dictionary<string, DllInstance>();
			this.poolSyncroot = new object();
		}

		public DllInstance GetDllInstance(string dllpath) {
			// Paths are matched as exact strings, so two spellings of one file get separate
			// instances. An instance is pooled even if its load left the handle zero.
			lock (this.poolSyncroot) {
				if (this.pool.ContainsKey(dllpath)) {
					return this.pool[dllpath];
				}
				var dll = new DllInstance(dllpath);
				this.pool.Add(dllpath, dll);
				return dll;
			}
		}

		public void Dispose() {
			if (this.pool != null) {
				lock (this.poolSyncroot) {
					// After Dispose the pool is empty, and later requests load the library again.
					foreach (var key in this.pool.Keys) { this.pool[key].Dispose(); }
					this.pool.Clear();
				}
			}
		}
	}
}
