/*
 * Bluetooth on or off, async list of paired devices, and opening settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace commerce.Services.Platform.Device
{
	public interface IBluetoothHub
	{
		bool Enabled { get; }

		Task<IReadOnlyList<IBluetoothDevice>> GetPairedDevices();

		Task OpenSettings();
	}
}
