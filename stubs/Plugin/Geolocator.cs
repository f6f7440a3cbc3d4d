// Stands in for Plugin.Geolocator: the position comes from the COMMERCE_GPS setting ("latitude,longitude[,accuracy]");
// without it this is a phone that has no fix.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public interface IGeolocator
    {
        bool IsListening { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false);
        Task<bool> StopListeningAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new SettingGeolocator();
    }

    internal class SettingGeolocator : IGeolocator
    {
        readonly object gate = new object();
        Timer timer;
        string last;

        public event EventHandler<PositionEventArgs> PositionChanged;

        public bool IsListening
        {
            get { lock (gate) return timer != null; }
        }

        // Read on every use, so a changed setting is a move.
        static Position Read(out string text)
        {
            text = Environment.GetEnvironmentVariable("COMMERCE_GPS");
            var v = text?.Split(',');
            if (v == null || v.Length < 2 || v.Length > 3)
                return null;
            var n = new double[3];
            for (int i = 0; i < v.Length; i++)
                if (!double.TryParse(v[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]))
                    return null;
            if (Math.Abs(n[0]) > 90 || Math.Abs(n[1]) > 180)
                return null;
            // Heading, speed and altitude stay zero here, and accuracy is zero when the setting
            // gives only two values; the plugin fills these from the device where it can.
            return new Position { Latitude = n[0], Longitude = n[1], Accuracy = n[2], Timestamp = DateTimeOffset.Now };
        }

        /// <summary>
        /// minimumDistance and includeHeading are ignored in this stub. A position is raised
        /// whenever the setting's text changes, checked every minimumTime or every second when that
        /// is shorter. The plugin reports only moves of at least minimumDistance.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
        {
            lock (gate)
            {
                if (timer == null)
                {
                    var period = minimumTime < TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : minimumTime;
                    last = null;
                    timer = new Timer(_ => Tick(), null, TimeSpan.FromSeconds(1), period);
                }
            }
            return Task.FromResult(true);
        }

        void Tick()
        {
            var p = Read(out var text);
            lock (gate)
            {
                if (p == null || timer == null || text == last)
                    return;
                last = text;
            }
            PositionChanged?.Invoke(this, new PositionEventArgs(p));
        }

        public Task<bool> StopListeningAsync()
        {
            lock (gate)
            {
                timer?.Dispose();
                timer = null;
            }
            return Task.FromResult(true);
        }

        // Without a fix this waits for one until the timeout (none: for ever) and then fails as a timed-out request.
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var end = timeout.HasValue ? DateTime.UtcNow + timeout.Value : DateTime.MaxValue;
            while (true)
            {
                var p = Read(out _);
                if (p != null)
                    return p;
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    throw new TaskCanceledException("No position fix within the timeout");
                await Task.Delay(left < TimeSpan.FromSeconds(1) ? left : TimeSpan.FromSeconds(1), token ?? CancellationToken.None);
            }
        }
    }
}
