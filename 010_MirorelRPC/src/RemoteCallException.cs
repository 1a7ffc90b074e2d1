/*
 * Exception that keeps the raw result string returned by a remote call, with or without an inner
 * exception.
 */
using System;

namespace Mirorel.RPC
{
	public class RemoteCallException : Exception
	{
		public string OrigResult
		{ get; private set; }

		public RemoteCallException(string message, string originalResult) : base(message) 
		{
			OrigResult = originalResult;
		}

		public RemoteCallException(Exception innerException, string message, string originalResult) : base(message, innerException)
		{
			OrigResult = originalResult;
		}
	}
}
