/*
 * Values are 1, 20, 70 and 200; with no member at 0, default(AccelerometerInterval) has no name.
 */
namespace commerce.Services.Platform.Device
{
	public enum AccelerometerInterval
	{
		Fastest = 1,
		Game = 20,
		Ui = 70,
		Normal = 200
	}
}
