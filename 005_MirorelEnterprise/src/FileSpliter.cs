/*
 * Splits a file into fixed-size blocks and returns each block by index. Reads share one read-only
 * stream under a lock. With Cachable set, each block is cached in MemoryCache.Default for 30
 * minutes of sliding expiration. Dispose closes the stream.
 */
using System;
using System.IO;
using System.Runtime.Caching;

namespace Mirorel.Enterprise {
	//文件分片
	public class FileSpliter : Disposable {
		public const string ZONE_NAME = "Mirorel.Enterprise.FileSpliter";
		public const string KEY_PREFIX = "Mirorel.Enterprise.FileSpliter";
		private FileStream innerFile;
		private object innerSyncRoot;

		public int BlockSize { get; set; }
		public string FilePath { get; set; }
		public bool Cachable { get; private set; }
		public int BlockCount { get; private set; }

		public FileSpliter(string path, int blockSize, bool cachable) {
			this.FilePath = path;
			if (!File.Exists(this.FilePath)) { throw new FileNotFoundException(); }
			this.BlockSize = blockSize;
			// A BlockSize of zero or less falls back to 512.
			if (this.BlockSize <= 0) { this.BlockSize = 512; }
			this.Cachable = cachable;
			this.innerFile = new FileStream(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			// Example: a 1300-byte file with 512-byte blocks gives 2 + 1 = 3 blocks. An empty file
			// gives 0 blocks.
			this.BlockCount = (int)(this.innerFile.Length / this.BlockSize) + (this.innerFile.Length % this.BlockSize == 0 ? 0 : 1);
			this.innerSyncRoot = new object();
		}

		public byte[] GetBlock(int index) {
			byte[] result = null;

			// The lock keeps Seek and Read on the shared stream from interleaving between threads.
			this.SyncAction(() =>
			{
					if (this.Cachable) {
						// Keys hold the file path and the index, so splitters of other files do not
						// share entries in MemoryCache.Default.
						var obj = MemoryCache.Default.Get(FileSpliter.KEY_PREFIX + this.FilePath + "#" + index.ToString(), null);
						if (obj == null) {
							result = this.ReadBlock(index);
							MemoryCache.Default.Set(FileSpliter.KEY_PREFIX + this.FilePath + "#" + index.ToString(), result, new CacheItemPolicy() { SlidingExpiration = new TimeSpan(0, 30, 0) }, null);
						}
						else {
							// Cached arrays are returned by reference, so changing one changes
							// what later callers get.
							result = obj as byte[];
						}
					}
					else {
						result = this.ReadBlock(index);
					}
				});

			return result;
		}

		private byte[] ReadBlock(int index) {
			var size = this.BlockSize;
			// The last block holds only the remainder: 1300 − 2 × 512 = 276 bytes.
			if(index == (this.BlockCount - 1)) { size = (int)(this.innerFile.Length - (long)index * this.BlockSize); }
			var result = new byte[size];
			this.innerFile.Seek((long)index * this.BlockSize, SeekOrigin.Begin);
			this.innerFile.Read(result, 0, size);
			return result;
		}

		protected override void DisposeNonManagedResource() { }
		protected override void DisposeManagedResource() {
			this.innerFile.Close();
			this.innerFile.Dispose();
		}

		private void SyncAction(Action action) {
			if (action != null) {
				lock (this.innerSyncRoot) {
					action();
				}
			}
		}
	}
}
