// Stand-in for the Android main looper that Xamarin.Forms' Android platform dispatches to: a queue of work and timers
// run on whichever thread pumps it (the "main thread"); see HeadlessPlatform.cs for how hosts and tests drive it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLoop
    {
        class LoopTimer
        {
            public TimeSpan Interval;
            public TimeSpan Due;
            public Func<bool> Callback;
        }

        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                    d(state);
                else
                    MainLoop.InvokeAsync(() => d(state)).GetAwaiter().GetResult();
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly object s_lock = new object();
        static readonly Queue<Action> s_queue = new Queue<Action>();
        static readonly List<LoopTimer> s_timers = new List<LoopTimer>();
        static readonly AutoResetEvent s_signal = new AutoResetEvent(false);
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static int s_mainThreadId = -1;
        static volatile bool s_quit;
        static long s_runCount;

        /// <summary>The synchronization context of the main thread: awaits on it continue on the loop.</summary>
        public static SynchronizationContext Context { get; } = new LoopContext();

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == s_mainThreadId;

        /// <summary>Makes the calling thread the main thread (Forms.Init and every pump do this).</summary>
        public static void AttachCurrentThread()
        {
            s_mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action)
        {
            lock (s_lock)
                s_queue.Enqueue(action);
            s_signal.Set();
        }

        public static Task InvokeAsync(Action action)
        {
            var done = new TaskCompletionSource<object>();
            Post(() =>
            {
                try
                {
                    action();
                    done.SetResult(null);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        /// <summary>Calls the callback on the loop every interval for as long as it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (s_lock)
                s_timers.Add(new LoopTimer { Interval = interval, Due = s_clock.Elapsed + interval, Callback = callback });
            s_signal.Set();
        }

        /// <summary>Pumps until the condition holds (true) or the timeout passes (false).</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            AttachCurrentThread();
            var end = s_clock.Elapsed + timeout;
            while (true)
            {
                RunPending();
                if (condition())
                    return true;
                var left = end - s_clock.Elapsed;
                if (left <= TimeSpan.Zero)
                    return false;
                Sleep(left);
            }
        }

        /// <summary>
        /// Drains pending work: pumps until nothing has run on the loop for the quiet period (default 200 ms, which lets
        /// answers of background work such as HTTP calls come back), or until the timeout (default 30 s).
        /// </summary>
        public static void RunUntilIdle(TimeSpan? quiet = null, TimeSpan? timeout = null)
        {
            var quietFor = quiet ?? TimeSpan.FromMilliseconds(200);
            var lastWork = s_clock.Elapsed;
            long seen = -1;
            RunUntil(() =>
            {
                if (Interlocked.Read(ref s_runCount) != seen)
                {
                    seen = Interlocked.Read(ref s_runCount);
                    lastWork = s_clock.Elapsed;
                }
                return s_clock.Elapsed - lastWork >= quietFor;
            }, timeout ?? TimeSpan.FromSeconds(30));
        }

        /// <summary>Pumps until the task completes and returns its result (rethrowing its exception).</summary>
        public static T Wait<T>(Task<T> task, TimeSpan? timeout = null)
        {
            Wait((Task)task, timeout);
            return task.GetAwaiter().GetResult();
        }

        public static void Wait(Task task, TimeSpan? timeout = null)
        {
            if (!RunUntil(() => task.IsCompleted, timeout ?? TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The task did not complete on the main loop in time.");
            task.GetAwaiter().GetResult();
        }

        /// <summary>Runs the loop until Quit is called (the host's main).</summary>
        public static void Run()
        {
            s_quit = false;
            RunUntil(() => s_quit, TimeSpan.MaxValue - s_clock.Elapsed - TimeSpan.FromDays(1));
        }

        public static void Quit()
        {
            s_quit = true;
            s_signal.Set();
        }

        /// <summary>Runs the queued work and the due timers once. An exception escapes as a crash would.</summary>
        static void RunPending()
        {
            while (true)
            {
                Action next = null;
                lock (s_lock)
                {
                    if (s_queue.Count > 0)
                        next = s_queue.Dequeue();
                }
                if (next == null)
                    break;
                Interlocked.Increment(ref s_runCount);
                next();
            }

            List<LoopTimer> due;
            lock (s_lock)
            {
                var now = s_clock.Elapsed;
                due = s_timers.FindAll(t => t.Due <= now);
                s_timers.RemoveAll(t => t.Due <= now);
            }
            foreach (var timer in due)
            {
                Interlocked.Increment(ref s_runCount);
                if (timer.Callback())
                {
                    timer.Due = s_clock.Elapsed + timer.Interval;
                    lock (s_lock)
                        s_timers.Add(timer);
                }
            }
        }

        static void Sleep(TimeSpan left)
        {
            var wait = TimeSpan.FromMilliseconds(50);
            lock (s_lock)
            {
                if (s_queue.Count > 0)
                    return;
                foreach (var timer in s_timers)
                {
                    var until = timer.Due - s_clock.Elapsed;
                    if (until < wait)
                        wait = until;
                }
            }
            if (left < wait)
                wait = left;
            if (wait > TimeSpan.Zero)
                s_signal.WaitOne(wait);
        }
    }
}
