// Stands in for Xamarin.Forms.Forms of the Android platform project: Forms.Init and the phone's main (UI) thread.
// Threading: work posted with Device.BeginInvokeOnMainThread runs inline on the calling thread while no main loop
// runs (tests stay synchronous). Forms.Run(main) makes the calling thread the main thread: it installs a
// SynchronizationContext, runs main and every posted action and await continuation in order on that thread, and
// returns when main's task has finished, the queue is empty and no async void method is still running.
// An exception escaping posted work ends Run with that exception, as an unhandled one ends the app on a phone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object initLock = new object(), runLock = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static Thread mainThread;
        static int operations;

        static bool initialized;
        public static string StorageFolder { get; private set; }
        internal static Assembly[] Assemblies = new Assembly[0];

        // Storage folder: the argument, else XF_STORAGE_DIR, else <temp>/xfplatform-storage. The assemblies given are
        // scanned by DependencyService as well (pass the app's, so its [assembly: Dependency] entries are found).
        // Repeated calls do nothing.
        public static void Init(string storageFolder = null, params Assembly[] assemblies)
        {
            lock (initLock)
            {
                if (initialized)
                    return;
                StorageFolder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(storageFolder ?? Environment.GetEnvironmentVariable("XF_STORAGE_DIR")
                    ?? Path.Combine(Path.GetTempPath(), "xfplatform-storage")));
                Directory.CreateDirectory(StorageFolder);
                Assemblies = assemblies ?? new Assembly[0];
                Device.PlatformServices = new PhonePlatformServices();
                Device.Info = new PhoneDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
                DependencyService.Register<IDeserializer, PhonePropertiesStore>();
                initialized = true;
            }
        }

        public static void Init(params Assembly[] assemblies) => Init(null, assemblies);

        // Runs main on this thread as the phone's main thread (see the file header). False when the timeout passed first.
        public static bool Run(Func<Task> main, TimeSpan? timeout = null)
        {
            Init();
            lock (runLock)
            {
                var watch = Stopwatch.StartNew();
                var old = SynchronizationContext.Current;
                Task task = null;
                var hooked = false;
                lock (queue)
                {
                    mainThread = Thread.CurrentThread;
                    operations = 0;
                    queue.Enqueue(() => task = main() ?? Task.CompletedTask);
                }
                SynchronizationContext.SetSynchronizationContext(new MainContext());
                try
                {
                    while (true)
                    {
                        Action next;
                        lock (queue)
                        {
                            while (queue.Count == 0 && !(task != null && task.IsCompleted && operations <= 0))
                            {
                                var left = timeout.HasValue ? timeout.Value - watch.Elapsed : Timeout.InfiniteTimeSpan;
                                if (timeout.HasValue && left <= TimeSpan.Zero)
                                    return false;
                                Monitor.Wait(queue, left);
                            }
                            if (queue.Count == 0)
                                break;
                            next = queue.Dequeue();
                        }
                        next();
                        if (task != null && !hooked)
                        {
                            hooked = true;
                            task.ContinueWith(_ => Wake(), TaskContinuationOptions.ExecuteSynchronously);
                        }
                    }
                    task.GetAwaiter().GetResult();
                    return true;
                }
                finally
                {
                    lock (queue)
                    {
                        mainThread = null;
                        queue.Clear();
                    }
                    SynchronizationContext.SetSynchronizationContext(old);
                }
            }
        }

        public static bool Run(Action main, TimeSpan? timeout = null) => Run(() => { main(); return Task.CompletedTask; }, timeout);

        internal static bool IsInvokeRequired
        {
            get { var t = mainThread; return t != null && t != Thread.CurrentThread; }
        }

        internal static void BeginInvokeOnMainThread(Action action)
        {
            lock (queue)
            {
                if (mainThread != null)
                {
                    queue.Enqueue(action);
                    Monitor.PulseAll(queue);
                    return;
                }
            }
            action();
        }

        static void Wake()
        {
            lock (queue)
                Monitor.PulseAll(queue);
        }

        sealed class MainContext : SynchronizationContext
        {
            public override SynchronizationContext CreateCopy() => this;
            public override void Post(SendOrPostCallback d, object state) => BeginInvokeOnMainThread(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (!IsInvokeRequired)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    BeginInvokeOnMainThread(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    done.Wait();
                    if (error != null)
                        throw new TargetInvocationException(error);
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref operations);
                Wake();
            }
        }
    }
}
