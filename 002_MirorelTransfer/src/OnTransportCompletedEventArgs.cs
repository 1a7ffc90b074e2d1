/*
 * Completion data for a transport; QueueExecutor reads Error, and reads UserState back as the
 * QueueItem.
 */
using System;
using System.ComponentModel;

namespace Mirorel.Transfer
{
	/// <summary>
	///     Define for OnTransportCompletedEventHandler
	/// </summary>
	public class OnTransportCompletedEventArgs : AsyncCompletedEventArgs
	{
		public OnTransportCompletedEventArgs(Exception error, bool cancelled, object userState)
			: base(error, cancelled, userState)
		{
		}
	}
}
