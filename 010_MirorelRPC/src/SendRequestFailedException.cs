/*
 * Exception with a fixed message, which Response stores when a send reports failure.
 */
using System;

namespace Mirorel.RPC
{
    public class SendRequestFailedException : Exception
    {
        public SendRequestFailedException()
            : base("send request failed")
        {
        }
    }
}
