/*
 * A device with name, address and input and output streams; Connect is async, Disconnect
 * synchronous.
 */
using System.IO;
using System.Threading.Tasks;

namespace commerce.Services.Platform.Device
{
	public interface IBluetoothDevice
	{
		string Name { get; }

		string Address { get; }

		Stream InputStream { get; }

		Stream OutputStream { get; }

		Task Connect();

		void Disconnect();
	}
}
