using System;
using System.Collections.Generic;

namespace Mirorel.Enterprise {
	/// <summary>
	/// 表示循环队列。
	/// </summary>
	public class CircularQueue<T> {
		private T[] innerHeap;
		private int head;
		private int tail;
		/// <summary>
		/// When head equals tail, tag tells the two states apart: 1 means full, 0 means empty.
		/// </summary>
		private int tag;
		private int size;

		/// <summary>
		/// 获取 循环队列是否已空。
		/// </summary>
		public bool IsEmpty {
			get { return this.head == this.tail && this.tag == 0; }
		}

		/// <summary>
		/// 获取 循环队列是否已满。
		/// </summary>
		public bool IsFull {
			get { return this.head == this.tail && this.tag == 1; }
		}

		/// <summary>
		/// 初始化 循环队列。初始容量为100。
		/// </summary>
		public CircularQueue()
			: this(100) {

		}

		/// <summary>
		/// 初始化 循环队列。
		/// </summary>
		/// <param name="capacity">初始容量。</param>
		public CircularQueue(int capacity) {
			// Capacity is fixed. Zero or a negative value falls back to 100.
			this.innerHeap = new T[capacity > 0 ? capacity : 100];
			this.size = this.innerHeap.Length;
			this.head = 0;
			this.tail = 0;
			this.tag = 0;
		}

		/// <summary>
		/// 将数据写入队列尾。
		/// </summary>
		public void Enqueue(T data) {
			// When full, the oldest item is overwritten and head moves past it.
			if (this.IsFull) { this.head = (this.head + 1) % this.size; }
			this.innerHeap[this.tail] = data;
			this.tail = (this.tail + 1) % this.size;
			if (this.tail == this.head) { this.tag = 1; }
		}

		/// <summary>
		/// 从队列头部读取并移除一个数据。
		/// </summary>
		public T Dequeue() {
			if (this.IsEmpty) { throw new Exception("Queue is empty."); }
			var data = this.innerHeap[this.head];
			this.head = (this.head + 1) % this.size;
			if (this.tail == this.head) { this.tag = 0; }
			return data;
		}

		/// <summary>
		/// 从队列头部读取并移除队列中的所有数据。
		/// </summary>
		public T[] DequeueAll() {
			T[] result;
			// Returns null, not an empty array, when nothing is queued.
			if (this.IsEmpty) {
				result = null;
			}
			else {
				// Example: size 10, head 8, tail 3 gives (3 - 8 + 10) % 10 = 5 items.
				var count = this.IsFull ? this.size : (this.tail - this.head + this.size) % this.size;
				var d = new T[count];
				for (var i = 0; i < count; ++i) {
					d[i] = this.innerHeap[(this.head + i) % this.size];
				}
				// Only the indices are reset; old slots keep their references until overwritten.
				this.head = 0;
				this.tail = 0;
				this.tag = 0;
				result = d;
			}
			return result;
		}


	}
}
