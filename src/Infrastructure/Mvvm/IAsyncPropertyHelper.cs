/*
 * Backs view-model getters with a plain factory plus optional comparer, or an async factory with
 * an optional task listener and, in one overload, a cancellation token given to the factory.
 * Invalidate names the property as a string, an expression or a type argument and returns a bool.
 * CallerMemberName lets a getter omit its own name.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
namespace commerce.Infrastructure.Mvvm
{
	public interface IAsyncPropertyHelper
	{
		T Get<T>(Func<T> getValue, IEqualityComparer<T> comparer = null, [CallerMemberName] string propertyName = null);

		T Get<T>(Func<Task<T>> getValueAsync,
			ITaskListener listener = null, [CallerMemberName] string propertyName = null);

		T Get<T>(Func<CancellationToken, Task<T>> getValueAsync, CancellationToken token = default(CancellationToken),
			ITaskListener listener = null, [CallerMemberName] string propertyName = null);

		bool Invalidate([CallerMemberName] string propertyName = null);

		bool Invalidate<T>(Expression<Func<T>> propertyExpression);

		bool Invalidate<T>([CallerMemberName] string propertyName = null);
	}
}
