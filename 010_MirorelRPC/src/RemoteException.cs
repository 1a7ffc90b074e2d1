/*
 * Exception carrying a settable remote error code; the two-argument constructor leaves the inner
 * exception null.
 */
using System;

namespace Mirorel.RPC
{
	public class RemoteException : Exception
	{
		public int Code
		{
			get;
			set;
		}

		public RemoteException(int code, string message, Exception innerException) 
			: base(message, innerException)
		{
			Code = code;
		}

		public RemoteException(int code, string message)
			: this(code, message, null)
		{
		}
	}
}
