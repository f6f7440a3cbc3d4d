// Stand-in for Nextdata.Extensions.Tasks: fire-and-forget of a task whose faults are observed.
using System.Diagnostics;
using System.Threading.Tasks;

namespace Nextdata.Extensions.Tasks
{
    public static class TaskExtension
    {
        public static void Forget(this Task task) =>
            task.ContinueWith(t => Debug.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
    }
}
