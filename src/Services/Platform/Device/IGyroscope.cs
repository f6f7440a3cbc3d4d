/*
 * Same shape as IAccelerometer: Vector3 readings, LatestReading, and a rate typed
 * AccelerometerInterval.
 */
using System;
using commerce.Infrastructure;

namespace commerce.Services.Platform.Device
{
	public interface IGyroscope
	{
		event EventHandler<EventArgs<Vector3>> ReadingAvailable;

		commerce.Infrastructure.Vector3 LatestReading { get; }

		AccelerometerInterval Interval { get; set; }
	}
}
