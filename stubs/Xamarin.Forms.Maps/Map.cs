// Stand-in for Xamarin.Forms.Maps. There is no map renderer here: the map keeps its pins and draws
// nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street }

    public enum PinType { Place }

    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        /// <summary>
        /// The meters are dropped and there is no Meters property, unlike Xamarin.Forms.Maps, where
        /// Distance keeps the value.
        /// </summary>
        public Distance(double meters) { }
        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, Distance radius) { Center = center; Radius = radius; }
        public Position Center { get; }
        public Distance Radius { get; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public Map() { }

        public Map(MapSpan region) { MoveToRegion(region); }

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        /// <summary>
        /// Nothing moves here, while Xamarin.Forms.Maps moves the view to the region and updates
        /// VisibleRegion.
        /// </summary>
        public void MoveToRegion(MapSpan region) { }
    }

    public class Geocoder
    {
        // No geocoding service is reachable here, so an address resolves to no positions.
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address) => Task.FromResult(Enumerable.Empty<Position>());
    }
}
