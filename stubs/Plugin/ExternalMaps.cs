// Stands in for Plugin.ExternalMaps: writes the navigation the maps app would be asked for to standard output.
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType
    {
        Default
    }

    public interface IExternalMaps
    {
        Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default);
        Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType = NavigationType.Default);
    }
}

namespace Plugin.ExternalMaps
{
    public static class CrossExternalMaps
    {
        public static IExternalMaps Current { get; } = new ConsoleMaps();
    }

    internal class ConsoleMaps : IExternalMaps
    {
        public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
        {
            // Nothing is launched here: the request is only written out and true is returned,
            // where the plugin opens the device's maps app.
            Console.Out.WriteLine(FormattableString.Invariant($"Navigate ({navigationType}) to {name}: {latitude},{longitude}"));
            return Task.FromResult(true);
        }

        public Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType = NavigationType.Default)
        {
            var place = string.Join(", ", new[] { street, city, state, zip, country, countryCode }.Where(s => !string.IsNullOrEmpty(s)));
            Console.Out.WriteLine($"Navigate ({navigationType}) to {name}: {place}");
            return Task.FromResult(true);
        }
    }
}
