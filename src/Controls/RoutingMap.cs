/*
 * A Map that holds an observable list of Position pairs, which starts empty for callers to fill or
 * observe.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms.Maps;

namespace commerce.Controls
{
    public class RoutingMap : Map
    {
        public ObservableCollection<Tuple<Position, Position>> RouteCoordinates { get; set; }

        public RoutingMap()
        {
            RouteCoordinates = new ObservableCollection<Tuple<Position, Position>>();
        }
    }
}
