/*
 * Per-property error lookup keyed by property name, from sync or async sources; AsyncGet still
 * returns IEnumerable directly, not a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace commerce.Infrastructure.Mvvm
{
	public interface IAsyncValidationHelper<TError>
	{
		IEnumerable<TError> Get(Func<string, IEnumerable<TError>> getErrors, string propertyName);

		IEnumerable<TError> AsyncGet(Func<string, Task<IEnumerable<TError>>> getErrorsAsync, string propertyName);

		bool Invalidate(string propertyName);
	}
}
