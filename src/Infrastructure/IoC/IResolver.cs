/*
 * Container lookup by generic type or Type: resolve one or all instances, or check registration;
 * generic forms require reference types.
 */
using System;
using System.Collections.Generic;
namespace commerce.Infrastructure.IoC
{
	public interface IResolver
	{
		T Resolve<T>()
			where T : class;

		object Resolve(Type type);

		IEnumerable<T> ResolveAll<T>()
			where T : class;

		IEnumerable<object> ResolveAll(Type type);

		bool IsRegistered(Type type);

		bool IsRegistered<T>()
			where T : class;
	}
}
