/*
 * Describes one alarm: a unique name, a trigger mode with the settings that mode reads, and the
 * listener called with UserState.
 */
using System;
using System.Collections.Generic;

namespace Mirorel.Enterprise {
	public class AlarmEvent{
		public string Name{ get; set; }
		public TriggerMode TriggerMode{ get; set; }
		public List<DateTime> Points{ get; set; }
		public TimeSpan Interval{ get; set; }
		public int Number{ get; set; }
		public object UserState{ get; set; }
		public IAlarmEventListener Listener{ get; set; }
		internal DateTime LastTriggerTime{ get; set; }
	}
}
