/*
 * Extends IProperty<T> with a cancellable GetValue; CallerMemberName fills propertyName with the
 * caller's member name.
 */
using System.Runtime.CompilerServices;
using System.Threading;
namespace commerce.Infrastructure.Mvvm
{
	public interface IAsyncProperty<T> : IProperty<T>
	{
		T GetValue(CancellationToken token = default(CancellationToken),
			ITaskListener listener = null, [CallerMemberName] string propertyName = null);
	}
}
