/*
 * Tests for the enterprise timing and queue types: Ticker, Alarm, TTimer, WorkerQueue and
 * CircularQueue. Most tests run real background timing. Their checks poll with WaitFor, and
 * several then sleep past one more interval to catch firings beyond the expected count. Small
 * callback classes record what the types under test call. They use Interlocked or a lock where the
 * test reads a value while that code is still calling in. No test shares state with another; each
 * one builds and disposes its own instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mirorel.Enterprise;
using Xunit;

namespace Mirorel.Tests.Enterprise
{
    public class TimingTests
    {
        /// <summary>
        /// Polls cond every 50 ms, up to ms / 50 times (100 polls for the default 5000), then
        /// checks once more so a condition that turns true during the last sleep still counts; the
        /// result is that final check.
        /// </summary>
        private static bool WaitFor(Func<bool> cond, int ms = 5000)
        {
            for (int i = 0; i < ms / 50 && !cond(); i++) Thread.Sleep(50);
            return cond();
        }

        private class TickCounter : ITickerCallback
        {
            /// <summary>
            /// Incremented with Interlocked because the test reads Ticks in WaitFor while the
            /// ticker is calling OnTick.
            /// </summary>
            public int Ticks;
            public void OnTick(TickerItem item) { Interlocked.Increment(ref Ticks); }
        }

        /// <summary>
        /// On its first tick it unregisters its own item and registers a one-shot item calling
        /// Next, so Next.Ticks reaching 1 shows the ticker accepts changes to its items made from
        /// inside a callback.
        /// </summary>
        private class Replacer : ITickerCallback
        {
            public Ticker Ticker;
            public readonly TickCounter Next = new TickCounter();
            public void OnTick(TickerItem item)
            {
                Ticker.UnregisterTick(item.ID);
                Ticker.RegisterTick(new TickerItem { Interval = TimeSpan.FromSeconds(1), TriggerNum = 1, Callback = Next });
            }
        }

        [Fact]
        public void TickerFiresAnItemItsNumberOfTimesThenDropsIt()
        {
            var counter = new TickCounter();
            using (var ticker = new Ticker())
            {
                ticker.Open();
                Assert.True(ticker.IsOpened);
                var item = new TickerItem { Interval = TimeSpan.FromSeconds(1), TriggerNum = 2, Callback = counter };
                Assert.True(ticker.RegisterTick(item) > 0);
                Assert.True(WaitFor(() => counter.Ticks == 2));
                // 1.3 s is longer than one 1 s interval, so a third firing would show up here; the
                // item must stop after TriggerNum (2) ticks and report IsDie.
                Thread.Sleep(1300);
                Assert.Equal(2, counter.Ticks);
                Assert.True(item.IsDie());
                // a callback that swaps itself for another item while the ticker walks its items
                var replacer = new Replacer { Ticker = ticker };
                // TriggerNum is 5, but the Replacer removes this item on its first tick, so it
                // fires only once.
                Assert.True(ticker.RegisterTick(new TickerItem { Interval = TimeSpan.FromSeconds(1), TriggerNum = 5, Callback = replacer }) > 0);
                Assert.True(WaitFor(() => replacer.Next.Ticks == 1));
                ticker.Close();
                Assert.False(ticker.IsOpened);
            }
        }

        private class AlarmListener : IAlarmEventListener
        {
            public readonly List<object> States = new List<object>();
            /// <summary>
            /// Locked because OnAlarm adds while the test counts; the checks below take the same
            /// lock.
            /// </summary>
            public void OnAlarm(object userState) { lock (States) States.Add(userState); }
        }

        [Fact]
        public void AlarmNotifiesListenerForListedPointsAndCountedIntervals()
        {
            var listener = new AlarmListener();
            using (var alarm = new Alarm())
            {
                alarm.Open();
                // "at" fires once at a point 300 ms ahead, and "n" fires every 300 ms, Number = 2
                // times, so three notifications are expected in all.
                Assert.True(alarm.AddEvent(new AlarmEvent { Name = "at", TriggerMode = TriggerMode.AtList, Listener = listener, UserState = "at",
                    Points = new List<DateTime> { DateTime.Now.AddMilliseconds(300) } }));
                Assert.True(alarm.AddEvent(new AlarmEvent { Name = "n", TriggerMode = TriggerMode.IntervalNumber, Listener = listener, UserState = "n",
                    Interval = TimeSpan.FromMilliseconds(300), Number = 2 }));
                // AddEvent returns false for a name that is already added, even though this event
                // has no mode or timing of its own.
                Assert.False(alarm.AddEvent(new AlarmEvent { Name = "at", Listener = listener }));
                Assert.True(WaitFor(() => listener.States.Count == 3));
                // 800 ms is more than two further 300 ms intervals, so any extra firing of either
                // event would change the counts checked below.
                Thread.Sleep(800);
                lock (listener.States)
                {
                    Assert.Equal(1, listener.States.FindAll(s => (string)s == "at").Count);
                    Assert.Equal(2, listener.States.FindAll(s => (string)s == "n").Count);
                }
                alarm.Close();
            }
        }

        [Fact]
        public void TTimerTicksAfterStartAndNotAfterStop()
        {
            int ticks = 0;
            using (var timer = new TTimer(100))
            {
                timer.OnTick += () => Interlocked.Increment(ref ticks);
                // No tick comes in 300 ms, three 100 ms intervals, before Start is called.
                Thread.Sleep(300);
                Assert.Equal(0, ticks);
                timer.Start(true);
                Assert.True(WaitFor(() => ticks >= 2));
                timer.Stop();
                // The 200 ms pause lets a tick already under way finish before the snapshot; after
                // that, 400 ms must add none.
                Thread.Sleep(200);
                int stopped = ticks;
                Thread.Sleep(400);
                Assert.Equal(stopped, ticks);
            }
        }

        /// <summary>
        /// IsValid rejects negatives, so the -5 items queued below are skipped, and
        /// GetInvalidValue's -1 also fails IsValid.
        /// </summary>
        private class SumQueue : WorkerQueue<int>
        {
            public int Sum, Count;
            protected override void OnWork(int data) { Sum += data; Count++; }
            protected override int GetInvalidValue() { return -1; }
            protected override bool IsValid(int data) { return data >= 0; }
        }

        [Fact]
        public void WorkerQueueHandlesEveryValidItem()
        {
            var queue = new SumQueue();
            // Queues 0..49, each followed by -5; the sleep every tenth round lets the worker run
            // while items are still arriving.
            for (int round = 0; round < 50; round++)
            {
                queue.QueueWork(round);
                queue.QueueWork(-5);
                if (round % 10 == 0) Thread.Sleep(20);
            }
            Assert.True(WaitFor(() => queue.Count == 50));
            // 0 + 1 + ... + 49 = 49 * 50 / 2 = 1225; together with Count 50 this shows every valid
            // item was handled once and every -5 was skipped.
            Assert.Equal(49 * 50 / 2, queue.Sum);
            queue.Dispose();
        }

        [Fact]
        public void CircularQueueKeepsTheNewestItemsWhenFull()
        {
            // Capacity 3: enqueuing 1..4 drops the oldest, 1, so Dequeue gives 2 and DequeueAll
            // gives [3, 4]. On an empty queue DequeueAll gives null, while Dequeue throws exactly
            // Exception.
            var queue = new CircularQueue<int>(3);
            Assert.True(queue.IsEmpty);
            for (int i = 1; i <= 4; i++) queue.Enqueue(i);
            Assert.True(queue.IsFull);
            Assert.Equal(2, queue.Dequeue());
            Assert.Equal(new[] { 3, 4 }, queue.DequeueAll());
            Assert.True(queue.IsEmpty);
            Assert.Null(queue.DequeueAll());
            Assert.Throws<Exception>(() => queue.Dequeue());
        }
    }
}
