/*
 * Location reading with a permission flag; when unset, every numeric field reads 0 and
 * PermissionGranted reads false.
 */
namespace commerce.Services.Messages
{
    using System;

    public class Position
    {
        public bool
        PermissionGranted
        { get; set; }
        public double
        Accuracy
        { get; set; }
        public double
        Altitude
        { get; set; }
        public double
        AltitudeAccuracy
        { get; set; }
        public double
        Heading
        { get; set; }
        public double
        Latitude
        { get; set; }
        public double
        Longitude
        { get; set; }
        public double
        Speed
        { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the reading's UTC offset alongside the time.
        /// </summary>
        public DateTimeOffset
        Timestamp
        { get; set; }
    }
}
