// Stand-in for Android's main thread: one thread runs posted work, timer ticks and every await continuation.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Thread thread;
        int queued, operations;

        /// <summary>Runs on the UI thread after each piece of work.</summary>
        public Action AfterWork;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "ui" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    Console.WriteLine("crash: " + e.GetBaseException().Message);
                }
                Interlocked.Decrement(ref queued);
            }
        }

        public void Run(Action work)
        {
            Interlocked.Increment(ref queued);
            if (!queue.TryAdd(work))
                Interlocked.Decrement(ref queued);
        }

        /// <summary>Runs the work on the UI thread and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action work)
        {
            if (IsCurrent) { work(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Run(() => { try { work(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                if (!done.Wait(TimeSpan.FromSeconds(30)))
                    throw new TimeoutException("the UI thread did not answer");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void StartTimer(TimeSpan interval, Func<bool> tick)
        {
            Timer timer = null;
            var running = true;
            timer = new Timer(_ => Run(() =>
            {
                if (running && !(running = tick()))
                    timer.Dispose();
            }), null, interval, interval);
            lock (timers) timers.Add(timer);
        }

        public override void Post(SendOrPostCallback d, object state) => Run(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;

        // async void methods (the pages' handlers) count themselves here while they run.
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>
        /// Waits until no work is queued and no handler is still running, or the running ones wait for the
        /// person (an alert); false when that takes longer than the timeout.
        /// </summary>
        public bool WaitIdle(Func<bool> waitsForPerson, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var quiet = 0;
            while (clock.Elapsed < timeout)
            {
                Thread.Sleep(10);
                var idle = Volatile.Read(ref queued) == 0 && (Volatile.Read(ref operations) <= 0 || waitsForPerson());
                quiet = idle ? quiet + 1 : 0;
                if (quiet >= 5)
                    return true;
            }
            return false;
        }

        public void Stop()
        {
            queue.CompleteAdding();
            lock (timers)
                timers.ForEach(t => t.Dispose());
        }
    }
}
