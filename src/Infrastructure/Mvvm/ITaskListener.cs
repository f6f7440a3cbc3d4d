/*
 * Start and completion callbacks; completion gets a nullable flag: true, false or null.
 */
namespace commerce.Infrastructure.Mvvm
{
	public interface ITaskListener
	{
		void NotifyTaskStarting();

		void NotifyTaskCompleted(bool? isSuccess);
	}
}
