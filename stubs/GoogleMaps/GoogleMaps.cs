// Stand-in for the Xamarin.Forms.GoogleMaps package, which no registry here serves: a map
// view that holds its pins, lines, tile layers and the region it was moved to; nothing
// draws it. SendPinClicked lets a host or test raise a pin tap.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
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
        Distance(double meters) { Meters = meters; }

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class BitmapDescriptor
    {
        internal BitmapDescriptor(string bundleName) { BundleName = bundleName; }

        public string BundleName { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName) => new BitmapDescriptor(bundleName);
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
        TileLayer(Func<int, int, int, Uri> makeTileUri, int tileSize)
        {
            MakeTileUri = makeTileUri;
            TileSize = tileSize;
        }

        public Func<int, int, int, Uri> MakeTileUri { get; }
        public int TileSize { get; }

        public static TileLayer FromTileUri(Func<int, int, int, Uri> makeTileUri, int tileSize = 256) => new TileLayer(makeTileUri, tileSize);
    }

    public enum MapType { Street, Satellite, Hybrid, Terrain, None }

    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin) { Pin = pin; }

        public Pin Pin { get; }
        public bool Handled { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty SelectedPinProperty =
            BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(Map));

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();
        public IList<TileLayer> TileLayers { get; } = new ObservableCollection<TileLayer>();

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public Pin SelectedPin
        {
            get => (Pin)GetValue(SelectedPinProperty);
            set => SetValue(SelectedPinProperty, value);
        }

        public MapSpan VisibleRegion { get; private set; }

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            VisibleRegion = mapSpan;
        }

        // A tap on a pin: raises PinClicked and, unless a handler marks it handled, selects the pin.
        public bool SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            if (!args.Handled)
                SelectedPin = pin;
            return args.Handled;
        }
    }
}
