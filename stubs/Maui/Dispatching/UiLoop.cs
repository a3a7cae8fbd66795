// Stand-in for MAUI's main (UI) thread and Microsoft.Maui.Dispatching (MAUI cannot be had on this machine):
// one dedicated thread runs a work queue with its own SynchronizationContext, so that `await` in page code
// returns to it; dispatcher timers tick on it. It also tells when the app has settled (nothing left to do).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Maui.Dispatching
{
    public interface IDispatcher
    {
        bool IsDispatchRequired { get; }
        bool Dispatch(Action action);
        bool DispatchDelayed(TimeSpan delay, Action action);
        IDispatcherTimer CreateTimer();
    }

    public interface IDispatcherTimer
    {
        TimeSpan Interval { get; set; }
        bool IsRepeating { get; set; }
        bool IsRunning { get; }
        event EventHandler Tick;
        void Start();
        void Stop();
    }

    /// <summary>The UI thread: a work queue, its SynchronizationContext and the bookkeeping that tells when the app has settled.</summary>
    internal sealed class UiLoop
    {
        const int QuietMs = 300;

        static readonly object currentLock = new object();
        static UiLoop current;

        /// <summary>Set while work that a repeating timer started runs: such work does not keep the app from settling.</summary>
        static readonly AsyncLocal<bool> fromRepeatingTimer = new AsyncLocal<bool>();

        readonly object gate = new object();
        readonly Queue<WorkItem> queue = new Queue<WorkItem>();
        readonly List<UiTimer> timers = new List<UiTimer>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        bool busy;
        bool busyQuiet;
        bool stopped;
        int pendingOperations;
        long lastActivityMs;

        public UiDispatcher Dispatcher { get; }
        public UiSynchronizationContext Context { get; }

        /// <summary>Reported for each exception that escaped page code on the UI thread.</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>Tells how many alerts wait for the user: code waiting on them does not keep the app from settling.</summary>
        public static Func<int> PendingAlertCount = () => 0;

        UiLoop()
        {
            Dispatcher = new UiDispatcher(this);
            Context = new UiSynchronizationContext(this);
            thread = new Thread(Run) { IsBackground = true, Name = "Main (UI) thread" };
            thread.Start();
        }

        public static UiLoop Current
        {
            get
            {
                lock (currentLock)
                {
                    return current ??= new UiLoop();
                }
            }
        }

        /// <summary>Stops the current UI thread, its timers and its queued work; the next use starts a new one.</summary>
        public static void Shutdown()
        {
            UiLoop old;
            lock (currentLock)
            {
                old = current;
                current = null;
            }
            old?.Stop();
        }

        public bool IsUiThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            var item = new WorkItem(action, fromRepeatingTimer.Value);
            lock (gate)
            {
                if (stopped)
                    return;
                queue.Enqueue(item);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the function on the UI thread and waits for its result (directly when already on it).</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsUiThread)
                return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The UI thread did not run the work within 60 s.");
            error?.Throw();
            return result;
        }

        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            if (IsUiThread)
            {
                try
                {
                    return Task.FromResult(func());
                }
                catch (Exception ex)
                {
                    return Task.FromException<T>(ex);
                }
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        public Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action start = async () =>
            {
                try
                {
                    tcs.SetResult(await func());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            };
            if (IsUiThread)
                start();
            else
                Post(start);
            return tcs.Task;
        }

        internal void OperationStarted() => Interlocked.Increment(ref pendingOperations);

        internal void OperationCompleted()
        {
            Interlocked.Decrement(ref pendingOperations);
            lock (gate)
                lastActivityMs = clock.ElapsedMilliseconds;
        }

        /// <summary>
        /// True when no work is queued or running, nothing happened for a short quiet period and every
        /// running async handler waits for an alert (work started by repeating timers does not count).
        /// </summary>
        public bool IsSettled
        {
            get
            {
                lock (gate)
                {
                    if (busy && !busyQuiet)
                        return false;
                    foreach (var item in queue)
                    {
                        if (!item.Quiet)
                            return false;
                    }
                    if (clock.ElapsedMilliseconds - lastActivityMs < QuietMs)
                        return false;
                }
                return Volatile.Read(ref pendingOperations) <= PendingAlertCount();
            }
        }

        /// <summary>True when no work is queued or running and nothing happened for the given time (async work may still be pending).</summary>
        public bool IsIdleFor(int ms)
        {
            lock (gate)
                return !busy && queue.Count == 0 && clock.ElapsedMilliseconds - lastActivityMs >= ms;
        }

        /// <summary>Waits (off the UI thread) until the app has settled; false when the time-out came first.</summary>
        public bool Settle(int timeoutMs)
        {
            if (IsUiThread)
                throw new InvalidOperationException("Settle cannot be called on the UI thread.");
            var limit = Stopwatch.StartNew();
            while (!IsSettled)
            {
                if (limit.ElapsedMilliseconds > timeoutMs)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        internal UiTimer CreateTimer()
        {
            var timer = new UiTimer(this);
            lock (gate)
                timers.Add(timer);
            return timer;
        }

        internal void PostTick(UiTimer timer, bool repeating)
        {
            var item = new WorkItem(timer.RaiseTick, repeating);
            lock (gate)
            {
                if (stopped)
                    return;
                queue.Enqueue(item);
                Monitor.PulseAll(gate);
            }
        }

        void Stop()
        {
            List<UiTimer> toStop;
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                toStop = new List<UiTimer>(timers);
                timers.Clear();
                Monitor.PulseAll(gate);
            }
            foreach (var timer in toStop)
                timer.StopInternal();
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                WorkItem item;
                lock (gate)
                {
                    while (queue.Count == 0 && !stopped)
                        Monitor.Wait(gate);
                    if (stopped)
                        return;
                    item = queue.Dequeue();
                    busy = true;
                    busyQuiet = item.Quiet;
                }
                fromRepeatingTimer.Value = item.Quiet;
                try
                {
                    item.Action();
                }
                catch (Exception ex)
                {
                    UnhandledException?.Invoke(ex);
                }
                finally
                {
                    fromRepeatingTimer.Value = false;
                    SynchronizationContext.SetSynchronizationContext(Context);
                    lock (gate)
                    {
                        busy = false;
                        if (!item.Quiet)
                            lastActivityMs = clock.ElapsedMilliseconds;
                    }
                }
            }
        }

        readonly struct WorkItem
        {
            public readonly Action Action;
            public readonly bool Quiet;

            public WorkItem(Action action, bool quiet)
            {
                Action = action;
                Quiet = quiet;
            }
        }
    }

    /// <summary>The UI thread's SynchronizationContext: continuations go to its queue; async void handlers are counted.</summary>
    internal sealed class UiSynchronizationContext : SynchronizationContext
    {
        readonly UiLoop loop;

        public UiSynchronizationContext(UiLoop loop)
        {
            this.loop = loop;
        }

        public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => loop.Invoke(() =>
        {
            d(state);
            return true;
        });

        public override void OperationStarted() => loop.OperationStarted();

        public override void OperationCompleted() => loop.OperationCompleted();

        public override SynchronizationContext CreateCopy() => this;
    }

    internal sealed class UiDispatcher : IDispatcher
    {
        readonly UiLoop loop;

        public UiDispatcher(UiLoop loop)
        {
            this.loop = loop;
        }

        public bool IsDispatchRequired => !loop.IsUiThread;

        public bool Dispatch(Action action)
        {
            loop.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => loop.Post(action), TaskScheduler.Default);
            return true;
        }

        public IDispatcherTimer CreateTimer() => loop.CreateTimer();
    }

    /// <summary>A dispatcher timer: a thread-pool timer whose ticks are queued on the UI thread.</summary>
    internal sealed class UiTimer : IDispatcherTimer
    {
        readonly UiLoop loop;
        readonly object gate = new object();
        Timer timer;
        TimeSpan interval = TimeSpan.FromMilliseconds(1000);

        public UiTimer(UiLoop loop)
        {
            this.loop = loop;
        }

        public TimeSpan Interval
        {
            get => interval;
            set
            {
                interval = value;
                lock (gate)
                {
                    if (timer != null)
                        timer.Change(DueTime, IsRepeating ? DueTime : Timeout.Infinite);
                }
            }
        }

        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        int DueTime => (int)Math.Max(1, interval.TotalMilliseconds);

        public void Start()
        {
            lock (gate)
            {
                if (IsRunning)
                    return;
                IsRunning = true;
                timer = new Timer(_ => loop.PostTick(this, IsRepeating), null, DueTime, IsRepeating ? DueTime : Timeout.Infinite);
            }
        }

        public void Stop()
        {
            StopInternal();
        }

        internal void StopInternal()
        {
            lock (gate)
            {
                IsRunning = false;
                timer?.Dispose();
                timer = null;
            }
        }

        internal void RaiseTick()
        {
            if (!IsRunning)
                return;
            if (!IsRepeating)
                StopInternal();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    using Microsoft.Maui.Dispatching;

    public static class MainThread
    {
        public static bool IsMainThread => UiLoop.Current.IsUiThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            var loop = UiLoop.Current;
            if (loop.IsUiThread)
                action();
            else
                loop.Post(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action) => UiLoop.Current.InvokeAsync(() =>
        {
            action();
            return true;
        });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => UiLoop.Current.InvokeAsync(func);

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => UiLoop.Current.InvokeAsync(async () =>
        {
            await funcTask();
            return true;
        });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => UiLoop.Current.InvokeAsync(funcTask);
    }
}
