/*
 * Vector3 readings arrive through ReadingAvailable, LatestReading exposes the last one, and
 * Interval sets the rate.
 */
using System;
using commerce.Infrastructure;

namespace commerce.Services.Platform.Device
{
	public interface IAccelerometer
	{
		event EventHandler<EventArgs<Vector3>> ReadingAvailable;

		commerce.Infrastructure.Vector3 LatestReading { get; }

		AccelerometerInterval Interval { get; set; }
	}
}
