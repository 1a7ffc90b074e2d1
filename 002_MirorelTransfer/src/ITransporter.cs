/*
 * Declares the transporter contract: start with Transport, stop with Cancel, and watch IsBusy.
 * Progress and completion arrive through events whose sender is the transporter, and IUploader
 * adds no members.
 */
using System.Collections.Generic;

namespace Mirorel.Transfer
{
    public delegate void OnTransportProgressChangedEventHandler(ITransporter sender, OnTransportProgressChangedEventArgs e);
    public delegate void OnTransportCompletedEventHandler(ITransporter sender, OnTransportCompletedEventArgs e);

    public interface ITransporter
    {
        SortedDictionary<string, object> Properties { get; }

        bool IsBusy { get; }
        object UserState { get; set; }

        void Transport();
        void Cancel();

        event OnTransportProgressChangedEventHandler TransportProgressChanged;
        event OnTransportCompletedEventHandler TransportCompleted;
    }

    public interface IUploader : ITransporter
    {
    }
}
