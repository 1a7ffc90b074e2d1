/*
 * A base for WorkerQueue subclasses whose items are byte arrays.
 */
namespace Mirorel.Enterprise {
	public abstract class ByteArrayWorkerQueue : WorkerQueue<byte[]> {
		protected ByteArrayWorkerQueue() {

		}
	}
}
