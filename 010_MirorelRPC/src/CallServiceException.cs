/*
 * Exception that carries an integer error code with its message, set once at construction.
 */
using System;

namespace Mirorel.RPC
{
	public class CallServiceException : Exception
	{
		public int ErrorCode
		{ get; private set; }

		public CallServiceException(string message, int code) : base(message) 
		{
			this.ErrorCode = code;
		}
	}
}
