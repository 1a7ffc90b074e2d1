/*
 * Defines the content and event arguments for monitor output, and the abstract monitor base, which
 * turns OutputData and OutputError calls into OnMonitorMessageArrived events. Output is dropped
 * while the monitor is not open or when an overridable filter rejects it. The default filters pass
 * everything.
 */
using System;
using Mirorel.Enterprise;

namespace Mirorel.Net
{
    public class MonitorContent
    {
        public const string MONITOR_EVENT_CONNECT = "Connect";
        public const string MONITOR_EVENT_SESSION_BEGIN = "SessionBegin";
        public const string MONITOR_EVENT_RECEIVED = "Receive";
        public const string MONITOR_EVENT_SEND = "Send";
        public const string MONITOR_EVENT_SESSION_END = "SessionEnd";
        public const string MONITOR_EVENT_DISCONNECT = "Disconnect";


        public object Data { get; set; }

        public string Event { get; set; }

    }
    public class MonitorMessageArrivedEventArgs : EventArgs
    {
        public Exception Error { get; private set; }
        public MonitorContent Content { get; private set; }
        /// <summary>
        /// The Monitor output methods set only one of data or error.
        /// </summary>
        public MonitorMessageArrivedEventArgs(MonitorContent data, Exception error)
        {
            this.Content = data;
            this.Error = error;
        }
        
    }

    public abstract class Monitor : StateObject,IMonitor
    {
        public event MonitorMessageArrivedEventHandler OnMonitorMessageArrived;

        /// <summary>
        /// The event is raised on the caller's thread, so handler exceptions propagate back into
        /// OutputData or OutputError.
        /// </summary>
        protected void PostMonitorMessageArrived(MonitorMessageArrivedEventArgs args)
        {
            if (this.OnMonitorMessageArrived != null)
            {
                this.OnMonitorMessageArrived(this, args);
            }
        }

        public virtual void OutputError(Exception error)
        {
            if (this.IsOpened && FilteError(error))
            {
                PostMonitorMessageArrived(new MonitorMessageArrivedEventArgs(null, error));
            }
        }


        public virtual void OutputData(MonitorContent data)
        {
            if (this.IsOpened && FilterData(data))
            {
                PostMonitorMessageArrived(new MonitorMessageArrivedEventArgs(data, null));
            }
        }


        /// <summary>
        /// Subclasses override these to suppress selected errors or data; returning false drops the
        /// event.
        /// </summary>
        protected virtual bool FilteError(Exception error)
        {
            return true;
        }

        protected virtual bool FilterData(MonitorContent data)
        {
            return true;
        }

        /// <summary>
        /// The explicit IStateObject members forward to the inherited StateObject Open and Close.
        /// </summary>
        void IStateObject.Open()
        {
            this.Open();
        }

        void IStateObject.Close()
        {
            this.Close();
        }
    }
}
