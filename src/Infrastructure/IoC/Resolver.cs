using System;

namespace commerce.Infrastructure.IoC
{
	/// <summary>
	/// Static access to the platform's resolver; the platform project sets it before the app starts.
	/// </summary>
	public static class Resolver
	{
		static IResolver current;

		public static void SetResolver(IResolver resolver) => current = resolver;

		public static T Resolve<T>() where T : class => current.Resolve<T>();
	}
}
