/*
 * Runs registered alarm events on a background thread that wakes every 200 ms and checks each
 * event under one lock. Due events go to a worker queue, whose OnWork calls the event's listener
 * with its UserState. OnOpen must run before any event can fire, because it creates the queue and
 * starts the polling thread. OnClose stops the loop, waits up to 15 seconds for the thread, then
 * disposes the queue. AddEvent and RemoveEvent take the same lock as the poll, so their changes
 * land between passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Mirorel.Enterprise {
	public class Alarm : StateObject {
		private Dictionary<string, AlarmEvent> alarms;
		private object syncroot;

		private NotifyQueue notifyQueue;
		private Thread worker;
		private bool isWorking;

		public Alarm() {
			this.syncroot = new object();
			this.alarms = new Dictionary<string, AlarmEvent>();
		}

		/// <summary>
		/// A duplicate name or a null listener returns false. LastTriggerTime starts at the add
		/// time, so an interval event first fires one Interval after it is added.
		/// </summary>
		public bool AddEvent(AlarmEvent alarm){
			lock(this.syncroot){
				if(this.alarms.ContainsKey(alarm.Name) || alarm.Listener == null){return false;}
				this.alarms.Add(alarm.Name, alarm);
				alarm.LastTriggerTime = DateTime.Now;
				return true;
			}
		}

		public void RemoveEvent(string name){
			lock(this.syncroot){
				if(this.alarms.ContainsKey(name)){this.alarms.Remove(name);}
			}
		}

		protected override bool OnOpen() {
			this.isWorking = true;
			this.notifyQueue = new NotifyQueue();
			this.worker = new Thread(new ThreadStart(this.DoWork));
			this.worker.Start();
			return true;
		}

		protected override void OnClose() {
			this.isWorking = false;
			this.worker.Join(15000);
			this.notifyQueue.Dispose();
		}

		private void DoWork() {
			while (this.isWorking){
				lock(this.syncroot){
					// Finished events are removed only after the loop, because removing from a
					// Dictionary while enumerating its keys throws.
					var removelist = new List<AlarmEvent>();
					foreach (var key in this.alarms.Keys) {
						switch (this.alarms[key].TriggerMode) {
						case TriggerMode.AtList:
							if(this.CheckAtList(this.alarms[key])){removelist.Add(this.alarms[key]);}
							break;
						case TriggerMode.Interval:
							if (this.CheckInterval(this.alarms[key])) { removelist.Add(this.alarms[key]); }
							break;
						case TriggerMode.IntervalNumber:
							if (this.CheckIntervalNumber(this.alarms[key])) { removelist.Add(this.alarms[key]); }
							break;
						default:
							// Events with any other mode are never fired or removed.
							break;
						}
					}
					if (removelist.Count > 0) {
						foreach (var a in removelist) {
							this.alarms.Remove(a.Name);
						}
					}
				}
				if (!this.isWorking) { break; }
				Thread.Sleep(200);
			}
		}

		private bool CheckAtList(AlarmEvent alarm){
			// Only the first point is checked and at most one fires per pass, so points should be
			// in ascending order. Several past points fire on successive passes. A null or empty
			// list ends the event.
			if (alarm.Points == null ||alarm.Points.Count == 0) { return true; }
			if (alarm.Points[0] <= DateTime.Now) {
				alarm.Points.RemoveAt(0);
				alarm.LastTriggerTime = DateTime.Now;
				HelperRoutines.DoActionSecurity(() => { this.notifyQueue.QueueWork(alarm); });
			}
			return false;
		}

		private bool CheckInterval(AlarmEvent alarm) {
			if (alarm.LastTriggerTime.Add(alarm.Interval) < DateTime.Now){
				alarm.LastTriggerTime = DateTime.Now;
				HelperRoutines.DoActionSecurity(() => { this.notifyQueue.QueueWork(alarm); });
			}
			return false;
		}

		private bool CheckIntervalNumber(AlarmEvent alarm) {
			// Example: Number 3 fires three times, one Interval apart, and is removed when it
			// reaches 0. A Number of 0 or less is removed without firing.
			if (alarm.Number <= 0) { return true; }
			if (alarm.LastTriggerTime.Add(alarm.Interval) < DateTime.Now) {
				alarm.LastTriggerTime = DateTime.Now;
				alarm.Number--;
				HelperRoutines.DoActionSecurity(() => { this.notifyQueue.QueueWork(alarm); });
				if (alarm.Number <= 0) { return true; }
			}
			return false;
		}

		private class NotifyQueue : WorkerQueue<AlarmEvent>{
			protected override void OnWork(AlarmEvent data) {
				HelperRoutines.DoActionSecurity(() => { data.Listener.OnAlarm(data.UserState); });
			}
			protected override AlarmEvent GetInvalidValue() {
				return null;
			}
			protected override bool IsValid(AlarmEvent data) {
				return data != null && data.Listener != null;
			}
		}
	}
}
