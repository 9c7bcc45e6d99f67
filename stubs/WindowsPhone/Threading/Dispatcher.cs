// Stand-in for Silverlight's Dispatcher and DispatcherTimer: one UI queue and a virtual clock that the host pumps.
using System;
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed partial class Dispatcher
    {
        public static readonly Dispatcher Main = new Dispatcher();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        Thread thread;

        Dispatcher() { Now = DateTime.Now; }

        // The virtual clock that timers run on; AdvanceTime moves it.
        public DateTime Now { get; private set; }

        public bool CheckAccess() { return thread == null || thread == Thread.CurrentThread; }

        public DispatcherOperation BeginInvoke(Action a) { Post(a); return new DispatcherOperation(); }

        internal void Post(Action a)
        {
            lock (queue) { queue.Enqueue(a); Monitor.PulseAll(queue); }
        }

        // Makes the calling thread the UI thread (with a SynchronizationContext posting here).
        public void Attach()
        {
            thread = Thread.CurrentThread;
            if (!(SynchronizationContext.Current is DispatcherSynchronizationContext)) SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
        }

        // Runs queued work (and what it queues) until the queue is empty; returns how many items ran.
        public int ProcessQueue()
        {
            Attach();
            int n = 0;
            while (true)
            {
                Action a;
                lock (queue) { if (queue.Count == 0) return n; a = queue.Dequeue(); }
                a(); n++;
            }
        }

        // Waits up to timeout for work posted from other threads, then processes the queue.
        public int WaitAndProcess(TimeSpan timeout)
        {
            lock (queue) { if (queue.Count == 0) Monitor.Wait(queue, timeout); }
            return ProcessQueue();
        }

        // Moves the virtual clock, firing due timers in time order and processing the queue after each.
        public void AdvanceTime(TimeSpan span)
        {
            DateTime end = Now + span;
            ProcessQueue();
            while (true)
            {
                DispatcherTimer next = null;
                foreach (var t in timers) if (next == null || t.due < next.due) next = t;
                if (next == null || next.due > end) break;
                if (next.due > Now) Now = next.due;
                next.due = Now + (next.Interval > TimeSpan.Zero ? next.Interval : TimeSpan.FromMilliseconds(1));
                next.Fire();
                ProcessQueue();
            }
            Now = end;
        }

        // A new start of the phone: the work and timers left by the app that ran before are dropped.
        public void Reset()
        {
            lock (queue) queue.Clear();
            timers.Clear();
            LayoutManager.RequestPass(true);
        }

        internal void AddTimer(DispatcherTimer t) { if (!timers.Contains(t)) timers.Add(t); t.due = Now + t.Interval; }
        internal void RemoveTimer(DispatcherTimer t) { timers.Remove(t); }
    }

    public class DispatcherOperation { }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher d;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { d = dispatcher; }
        public override void Post(SendOrPostCallback cb, object state) { d.Post(() => cb(state)); }
        public override void Send(SendOrPostCallback cb, object state) { if (d.CheckAccess()) cb(state); else base.Send(cb, state); }
        public override SynchronizationContext CreateCopy() { return this; }
    }

    public class DispatcherTimer
    {
        internal DateTime due;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;
        public void Start() { IsEnabled = true; Dispatcher.Main.AddTimer(this); }
        public void Stop() { IsEnabled = false; Dispatcher.Main.RemoveTimer(this); }
        internal void Fire() { if (Tick != null) Tick(this, EventArgs.Empty); }
    }
}
