/*
 * Int Level and Charging flag, each with its own change event carrying the new value.
 */
using System;
using commerce.Infrastructure;

namespace commerce.Services.Platform.Device
{
	public interface IBattery
	{
		int Level { get; }

		bool Charging { get; }

		event EventHandler<EventArgs<int>> OnLevelChange;

		event EventHandler<EventArgs<bool>> OnChargerStatusChanged;
	}
}
