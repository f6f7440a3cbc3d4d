/*
 * Version check: InstalledVersionNumber as a string, an async latest-version test, and async
 * lookup and store opening, each also taking an app name.
 */
using System.Threading.Tasks;

namespace commerce.Services.LatestVersion
{
    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }
        Task<bool> IsUsingLatestVersion();
        Task<string> GetLatestVersionNumber();
        Task<string> GetLatestVersionNumber(string appName);
        Task OpenAppInStore();
        Task OpenAppInStore(string appName);
    }
}
