/*
 * Single method; Log receives a message string.
 */
namespace commerce.Services.Platform.Log
{
    public interface INativeLog
	{
		void Log(string message);
	}
}
