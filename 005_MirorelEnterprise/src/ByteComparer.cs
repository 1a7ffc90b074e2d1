/*
 * Orders bytes ascending; subtracting two 0..255 values cannot overflow int.
 */
using System.Collections.Generic;

namespace Mirorel.Enterprise {
	public class ByteComparer : IComparer<byte>{
		public int Compare(byte x, byte y) {
			return x - y;
		}
	}
}
