/*
 * Three long space figures: total, available and free.
 */
namespace commerce.Services.Platform.Device
{
	public interface IStorageInfo
	{
		long TotalSpace { get; }

		long AvailableSpace { get; }

		long FreeSpace { get; }
	}
}
