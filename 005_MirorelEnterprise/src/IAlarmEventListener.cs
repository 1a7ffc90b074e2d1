namespace Mirorel.Enterprise {
	/// <summary>
	/// Receives an AlarmEvent's UserState each time the event fires.
	/// </summary>
	public interface IAlarmEventListener{
		void OnAlarm(object userState);
	}

	public enum TriggerMode{
		AtList,
		Interval,
		IntervalNumber
	}
}
