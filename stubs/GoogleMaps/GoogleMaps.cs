// Stand-in for the Xamarin.Forms.GoogleMaps package, which no registry here serves: a map
// view that holds its pins, lines and tile layers; nothing draws it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Factories ignore their arguments: Distance.FromMeters gives an empty Distance and
    /// MapSpan.FromCenterAndRadius an empty span, unlike the package, where a span keeps its center
    /// and radius; MoveToRegion does nothing and PinClicked is never raised.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public static Distance FromMeters(double meters) => new Distance();
        public static Distance FromKilometers(double kilometers) => new Distance();
    }

    public class MapSpan
    {
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan();
    }

    public class BitmapDescriptor
    {
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName) => new BitmapDescriptor();
    }

    public class Pin
    {
        public string Label { get; set; }
        public Position Position { get; set; }
        public object Tag { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    public class Polyline
    {
        public IList<Position> Positions { get; } = new List<Position>();
        public int ZIndex { get; set; }
    }

    public class TileLayer
    {
        public static TileLayer FromTileUri(Func<int, int, int, Uri> makeTileUri, int tileSize = 256) => new TileLayer();
    }

    public enum MapType { None }

    public class PinClickedEventArgs : EventArgs
    {
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();
        public IList<TileLayer> TileLayers { get; } = new ObservableCollection<TileLayer>();

        public MapType MapType { get; set; }
        public Pin SelectedPin { get; set; }

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
        }
    }
}
