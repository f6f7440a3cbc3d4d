namespace commerce.Infrastructure.IoC
{
	/// <summary>
	/// Static entry to the platform's IResolver; the platform sets it once at start.
	/// Before that, Resolve gives null.
	/// </summary>
	public static class Resolver
	{
		static IResolver _resolver;

		public static void SetResolver(IResolver resolver) => _resolver = resolver;

		public static T Resolve<T>() where T : class => _resolver?.Resolve<T>();
	}
}
