/*
 * Exposes one ILatestVersion that is resolved from the IoC container on first use. IsSupported
 * reports whether resolution gave a non-null instance, and Current returns that instance or
 * throws.
 */
namespace commerce.Services.LatestVersion
{
    using System;
    using commerce.Infrastructure;
    using commerce.Infrastructure.IoC;

    public class CrossLatestVersion
    {
        /// <summary>
        /// PublicationOnly lets racing threads each call the resolver, and the first value
        /// published is kept. A null result is cached too, so IsSupported stays false and Current
        /// keeps throwing for the life of the process.
        /// </summary>
        static Lazy<ILatestVersion> Implementation = new Lazy<ILatestVersion>(() => CreateLatestVersion(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        private static ILatestVersion CreateLatestVersion()
        {
            return Resolver.Resolve<ILatestVersion>();
        }

        /// <summary>
        /// Gets if the latest version for android and ios is supported.
        /// </summary>
        public static bool IsSupported
        {
            get { return Implementation.Value != null; }
        }

        /// <summary>
        /// Current settings to use
        /// </summary>
        public static ILatestVersion Current
        {
            get
            {
                if (Implementation.Value == null)
                {
                    throw new Exception("latest user error ");
                }
                return Implementation.Value;
            }
        }
    }
}
