// Stand-in for the phone's main (UI) thread: one queue of work run in order, timers, and the SynchronizationContext awaited continuations return through.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.StandIn
{
    public partial class MainThread : SynchronizationContext
    {
        class Work
        {
            public DateTime Due;
            public Action Action;
            public bool IsTimer;
        }

        readonly List<Work> queue = new List<Work>();
        readonly Thread thread;
        int running;
        bool busy;
        bool stopped;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static MainThread Instance { get; set; }

        public bool IsCurrent => Thread.CurrentThread == thread;

        // Work queued now, timer ticks (which settling ignores) at their time.
        public void Post(Action action, TimeSpan delay = default, bool isTimer = false)
        {
            lock (queue)
            {
                var work = new Work { Due = DateTime.UtcNow + delay, Action = action, IsTimer = isTimer };
                int i = queue.FindLastIndex(w => w.Due <= work.Due) + 1;
                queue.Insert(i, work);
                Monitor.PulseAll(queue);
            }
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        public void Stop()
        {
            lock (queue)
            {
                stopped = true;
                Monitor.PulseAll(queue);
            }
        }

        // Settled: no UI work due or running and no async handler running, unless it waits on an open dialog.
        bool IsSettled(Func<bool> dialogOpen)
        {
            lock (queue)
            {
                if (busy || queue.Exists(w => !w.IsTimer && w.Due <= DateTime.UtcNow))
                    return false;
            }
            return Volatile.Read(ref running) == 0 || Invoke(dialogOpen);
        }

        public bool WaitSettled(Func<bool> dialogOpen, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            int calm = 0;
            while (DateTime.UtcNow < end)
            {
                calm = IsSettled(dialogOpen) ? calm + 1 : 0;
                if (calm == 3)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Work work;
                lock (queue)
                {
                    while (!stopped && (queue.Count == 0 || queue[0].Due > DateTime.UtcNow))
                    {
                        var wait = queue.Count == 0 ? Timeout.InfiniteTimeSpan : queue[0].Due - DateTime.UtcNow;
                        Monitor.Wait(queue, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                    }
                    if (stopped)
                        return;
                    work = queue[0];
                    queue.RemoveAt(0);
                    busy = !work.IsTimer;
                }
                try
                {
                    work.Action();
                }
                catch (Exception e)
                {
                    // The exception is written out and the loop goes on. On Android, an uncaught
                    // exception on the main thread ends the app.
                    Console.Error.WriteLine("main thread: " + e);
                }
                lock (queue)
                    busy = false;
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        /// <summary>
        /// Runs on the main thread and blocks until the work is done, rethrowing its exception. The
        /// base SynchronizationContext runs the callback on the calling thread.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>
        /// Returns this same instance, so every copy shares one queue. The base
        /// SynchronizationContext makes a new context.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Async void methods call this on the context they start under. The base does nothing,
        /// while here the count tells IsSettled that a handler is still running.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted() => Interlocked.Decrement(ref running);
    }
}
