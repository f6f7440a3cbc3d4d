/*
 * Fetches the published version string with a GET request and parses it into a Version. If the
 * request throws, the status is not successful, or the body is not a valid version, it falls back
 * to the running app's version, so callers always receive a Version.
 */
namespace commerce.Extentions
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Infrastructure;
    using Newtonsoft.Json;
    using Services.Platform.Device;
    using Util;

    using static commerce.Resources.LocalizedStrings;

    internal static class VersionChecker
    {
        /// <summary>
        /// Checking app version
        /// </summary>
        /// <returns>version published on the server, or the current app version on failure</returns>
        internal static Task<Version> Check() => Task.Run(async () =>
        {
            try
            {
                HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
                client.BaseAddress = new Uri(VersionUrlAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(GetStringMediaType));

                HttpResponseMessage response = await client.GetAsync(GetVersionUrl);

                // The body must be a plain version string such as "2.1.0". A malformed body makes
                // the constructor throw, which the catch handles.
                if (response.IsSuccessStatusCode)
                    return new Version(await response.Content.ReadAsStringAsync());
            }
            catch (Exception error)
            {
                // Only the exception message is logged.
                Log.AppendLog(error.Message, VersionChecker_Check, FileStrings.AppVersionChecker);
            }

            // This fallback is reached both after a caught error and after a non-success status.
            return new Version(AppInfo.Version);
        });
    }
}
