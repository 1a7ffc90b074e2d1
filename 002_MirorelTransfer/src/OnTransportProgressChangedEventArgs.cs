/*
 * Progress event arguments for transporters; the integer percentage and the user state go straight
 * to ProgressChangedEventArgs.
 */
using System.ComponentModel;

namespace Mirorel.Transfer
{
    public class OnTransportProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public OnTransportProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }
    }
}
