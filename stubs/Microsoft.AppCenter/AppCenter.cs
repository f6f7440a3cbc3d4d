// Stands in for Microsoft.AppCenter (Analytics, Crashes, Push): keeps the state here on the machine, sends nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly HashSet<Type> started = new HashSet<Type>();

        public static bool Configured { get; private set; }
        internal static string UserId { get; private set; }

        // As the service does, services start only once an app secret has configured it.
        public static void Start(string appSecret, params Type[] services)
        {
            lock (started)
                Configured = true;
            Start(services);
        }

        public static void Start(params Type[] services)
        {
            lock (started)
                if (Configured)
                    foreach (var t in services)
                        started.Add(t);
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        internal static bool IsStarted(Type service)
        {
            lock (started)
                return started.Contains(service);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        const int Kept = 1000;
        static readonly Queue<KeyValuePair<string, IDictionary<string, string>>> events = new Queue<KeyValuePair<string, IDictionary<string, string>>>();

        // Events are kept locally (the oldest dropped past a limit) and only while Analytics is started.
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
                return;
            lock (events)
            {
                events.Enqueue(new KeyValuePair<string, IDictionary<string, string>>(name,
                    properties == null ? null : new Dictionary<string, string>(properties)));
                if (events.Count > Kept)
                    events.Dequeue();
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(AppCenter.IsStarted(typeof(Crashes)));
        }
    }
}

namespace Microsoft.AppCenter.Push
{
    public class PushNotificationReceivedEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public IDictionary<string, string> CustomData { get; set; }
    }

    // No push server reaches this machine, so nothing raises the event.
    public static class Push
    {
#pragma warning disable CS0067
        public static event EventHandler<PushNotificationReceivedEventArgs> PushNotificationReceived;
#pragma warning restore CS0067
    }
}
