/*
 * Shows one vehicle's report events as map pins, a connecting polyline and a list of rows. The
 * constructor sets a custom tile layer, the title, a default camera region and the speed
 * threshold, then calls Onstart. Onstart turns each event's coordinate strings into positions,
 * adds a pin per event with an icon from CalculatePushPin, and fills ListPinView with rows sorted
 * by index. Type 0 shows every event; type 1 keeps only events at or above the threshold. Picking
 * a row finds the pin whose Tag equals the row's Index and zooms to it. OnDisappearing clears the
 * pins, the polylines and the static modelAdd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using System.Net.Http;
using System.Dynamic;
using System.Runtime.Serialization.Json;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.Drawing;

namespace Calvinix.View.Reportes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDetailView : ContentPage
    {
        /// <summary>
        /// Read once, when the type first initialises, from the current culture. Coordinate strings
        /// are rewritten to use it, so that double.Parse under the same culture accepts them: with
        /// a comma culture, "-2.14" becomes "-2,14".
        /// </summary>
        public static string CultureDecimalSeparador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        public static string CultureDateTimeParser = System.Globalization.CultureInfo.CurrentCulture.Name;
        /// <summary>
        /// Static, so one list is shared by every instance of this page; OnDisappearing empties it.
        /// </summary>
        public static List<listEventClass> modelAdd = new List<listEventClass>();

        public static string textCant = "Total de eventos: ";
        public static string EngineON = "Motor encendido";
        public static string EngineOff = "Motor apagado";
        /// <summary>
        /// Static, so each new page overwrites the threshold for all instances.
        /// </summary>
        public static int _speed;
        public Polyline line = new Polyline();

        public ReportDetailView(List<EventData> list,string vehicle,int type,string speed="0")
        {
            InitializeComponent();
            
            // Hiding the base map leaves only the tile layer added below visible.
            Map.MapType = MapType.None;

            Map.TileLayers.Clear();
            // The placeholders map to a zoom/x/y path: {2} is z, {0} is x and {1} is y.
            TileLayer tile = TileLayer.FromTileUri((x, y, z) => new Uri(string.Format("https://tiles.example/styles/klokantech-basic/{2}/{0}/{1}.png", x, y, z)), tileSize: 256);
            Map.TileLayers.Add(tile);

            title.Text = vehicle;

            // Fixed starting camera; Onstart moves it to the last plotted event when at least one
            // is plotted.
            Position position = new Position(-2.1404950, -79.9279400);           
            Map.MoveToRegion(MapSpan.FromCenterAndRadius(
            position, Distance.FromKilometers(3)));

            // int.Parse throws on text such as "50.5" or "". With the default "0", type 1 keeps
            // every event, because parseDouble gives at least 0 for an empty speed.
            _speed = int.Parse(speed);

            // Onstart has no await, so it runs to the end before the constructor returns.
            Onstart(list,type);
            

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (this.Map.Pins.Count > 0)
            {
                this.Map.Pins.Clear();
            }
            if (this.Map.Polylines.Count > 0)
            {
                this.Map.Polylines.Clear();
            }
            if (modelAdd.Count > 0)
            {
                modelAdd.Clear();
            }
        }
        /// <summary>
        /// Any type other than 0 or 1, or a null list, adds nothing and leaves the map at its
        /// default region.
        /// </summary>
        public async void Onstart(List<EventData> list, int type)
        {
            if (type == 0)
            {
                if (list != null)
                {
                    EventDetail.IsVisible = true;
                    List<ListPin> items = new List<ListPin>();

                    Polyline pol = new Polyline();
                    // Holds the last position added. If no event is added, the camera stays where it
                    // is.
                    Xamarin.Forms.GoogleMaps.Position pinposition = new Xamarin.Forms.GoogleMaps.Position();
                    pol.ZIndex = 1;
                    // Each event yields one polyline point, one pin and one list row, in list
                    // order.
                    for (int i = 0; i < list.Count; i++)
                    {
                        string lat = "";
                        string lon = "";

                        // Both separators are forced to the culture's one, so "1,5" and "1.5"
                        // parse to the same value.
                        if (CultureDecimalSeparador.Equals("."))
                        {
                            lat = list[i].GPSPoint_lat.Replace(',', '.');
                            lon = list[i].GPSPoint_lon.Replace(',', '.');
                        }
                        else
                        {
                            lat = list[i].GPSPoint_lat.Replace('.', ',');
                            lon = list[i].GPSPoint_lon.Replace('.', ',');

                        }
                        // Throws a FormatException if the coordinate is not numeric once the
                        // separator is swapped.
                        double blat = double.Parse(lat);
                        double blon = double.Parse(lon);
                        pinposition = new Position(blat, blon);
                        pol.Positions.Add(pinposition);

                        // Tag keeps the event's Index so that ListPinView_ItemSelected can find
                        // this pin again.
                        this.Map.Pins.Add(new Pin
                        {
                            Position = pinposition,
                            Label = list[i].Address,
                            Tag = list[i].Index,

                            Icon = BitmapDescriptorFactory.FromBundle(CalculatePushPin(list[i].Heading, list[i].Speed))

                        });


                        items.Add(new ListPin()
                        {
                            Index = list[i].Index,
                            Speed = list[i].Speed,
                            StatusCode_desc = list[i].StatusCode_desc,
                            Timestamp_time = list[i].Timestamp_date + " " + list[i].Timestamp_time,
                            odometer = list[i].Odometer
                        });
                    }
                    // A line needs two points, so a single event gets only its pin.
                    if (pol.Positions.Count > 1)
                    {
                        this.Map.Polylines.Add(pol);
                    }
                    if (pol.Positions.Count > 0)
                    {
                        // Centres on pinposition, which still holds the last event added, with a 5
                        // km radius.
                        this.Map.MoveToRegion(
                        MapSpan.FromCenterAndRadius(
                        (pinposition), Distance.FromKilometers(5)));
                    }

                    // Sorting on the Index parsed as an integer gives "10" before "9", where
                    // string order would give "9" first. A non-integer Index throws.
                    ListPinView.ItemsSource = items.OrderByDescending(Items => int.Parse(Items.Index));
                }
            }
            else if (type == 1)
            {
                if (list != null)
                {
                    EventDetail.IsVisible = true;

                    List<ListPin> items = new List<ListPin>();

                    Polyline pol = new Polyline();
                    Xamarin.Forms.GoogleMaps.Position pinposition = new Xamarin.Forms.GoogleMaps.Position();
                    pol.ZIndex = 1;
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Speed is compared as a double. With a threshold of 60, "59.9" is skipped
                        // and "60" is kept.
                        if (parseDouble(list[i].Speed) >= _speed)
                        {
                            string lat = "";
                            string lon = "";

                            if (CultureDecimalSeparador.Equals("."))
                            {
                                lat = list[i].GPSPoint_lat.Replace(',', '.');
                                lon = list[i].GPSPoint_lon.Replace(',', '.');
                            }
                            else
                            {
                                lat = list[i].GPSPoint_lat.Replace('.', ',');
                                lon = list[i].GPSPoint_lon.Replace('.', ',');

                            }
                            double blat = double.Parse(lat);
                            double blon = double.Parse(lon);
                            pinposition = new Position(blat, blon);
                            pol.Positions.Add(pinposition);

                            this.Map.Pins.Add(new Pin
                            {
                                Position = pinposition,
                                Label = list[i].Address,
                                Tag = list[i].Index,
                                Icon = BitmapDescriptorFactory.FromBundle(CalculatePushPin(list[i].Heading, list[i].Speed))

                            });


                            items.Add(new ListPin()
                            {
                                Index = list[i].Index,
                                Speed = list[i].Speed,
                                StatusCode_desc = list[i].StatusCode_desc,
                                Timestamp_time = list[i].Timestamp_date + " " + list[i].Timestamp_time,
                                odometer = list[i].Odometer
                            });
                        }
                    }
                    if (pol.Positions.Count > 1)
                    {
                        this.Map.Polylines.Add(pol);
                    }
                    // If no event reaches the threshold, nothing is added and the camera stays at
                    // the constructor's position.
                    if (pol.Positions.Count > 0)
                    {
                        this.Map.MoveToRegion(
                        MapSpan.FromCenterAndRadius(
                        (pinposition), Distance.FromKilometers(5)));
                    }

                    ListPinView.ItemsSource = items.OrderByDescending(Items => int.Parse(Items.Index));
                }
            }
               

        }
        
        /// <summary>
        /// Returns 0 for null or empty text. Otherwise it swaps the separator to the culture's one
        /// before parsing: "12.5" under a comma culture becomes "12,5", giving 12.5. Text that
        /// still isn't numeric throws.
        /// </summary>
        private double parseDouble(string numberText)
        {
            if (string.IsNullOrEmpty(numberText))
            {
                return 0;
            }
            string value = numberText;
            if (CultureDecimalSeparador.Equals("."))
            {
                value = numberText.Replace(',', '.');
            }
            else
            {
                value = numberText.Replace('.', ',');
            }
            return double.Parse(value);
        }
      
        private void ListEventDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs when a row is picked. A null selection, such as after the list is cleared, returns
        /// at once.
        /// </summary>
        private void ListPinView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListPin value = e.SelectedItem as ListPin;
            if (value == null)
            {
                return;
            }

            IList<Pin> pins = this.Map.Pins;
            for (int i = 0; i < pins.Count; i++)
            {
                // Both values are strings, so Equals compares their contents. If several pins
                // share an index, each match is visited and the last one stays selected.
                if (pins[i].Tag.Equals(value.Index))
                {
                    this.Map.SelectedPin = pins[i];
                    Position position = new Position(pins[i].Position.Latitude, pins[i].Position.Longitude);
                    // An 80 m radius zooms far closer than the 5 km overview set by Onstart.
                    this.Map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(80)));
                }
            }

        }
        private void Map_PinClicked(object sender, PinClickedEventArgs e)
        {

        }


        /// <summary>
        /// Speeds below 2 always get the stopped dot, whatever the heading. Otherwise the heading
        /// picks one of eight 45° sectors centred on 0, 45, … 315, numbered h0 to h7. For example,
        /// 90 falls in 68–113, giving h2. A heading over 360 falls through to the stopped dot.
        /// </summary>
        private string CalculatePushPin(string heading, string speed)
        {
            double mspeed = string.IsNullOrEmpty(speed) ? 0 : parseDouble(speed);
            double mheading = string.IsNullOrEmpty(heading) ? 0 : parseDouble(heading);
            if (mspeed < 2)
            {
                return "pin_red_dot.png";
            }
            // Both 0 and 360 count as north, so 360 doesn't reach the fallback.
            if ((mheading >= 337 && mheading <= 360) || (mheading >= 0 && mheading < 23))
            {
                return "pin_green_h0.png";
            }
            else if (mheading >= 23 && mheading < 68)
            {
                return "pin_green_h1.png";
            }
            else if (mheading >= 68 && mheading < 113)
            {
                return "pin_green_h2.png";
            }
            else if (mheading >= 113 && mheading < 158)
            {
                return "pin_green_h3.png";
            }
            else if (mheading >= 158 && mheading < 203)
            {
                return "pin_green_h4.png";
            }
            else if (mheading >= 203 && mheading < 248)
            {
                return "pin_green_h5.png";
            }
            else if (mheading >= 248 && mheading < 293)
            {
                return "pin_green_h6.png";
            }
            else if (mheading >= 293 && mheading < 337)
            {
                return "pin_green_h7.png";
            }
            else
            {
                // Reached by negative headings as well as those over 360.
                return "pin_red_dot.png";
            }

        }
        /// <summary>
        /// Great-circle distance by the spherical law of cosines. The central angle in degrees is
        /// turned into statute miles, then optionally into another unit. For example, one degree of
        /// latitude at the same longitude gives an angle of 1°, so 1 × 60 × 1.1515 = 69.09 miles,
        /// or about 111.19 km with 'K'.
        /// </summary>
        public static double DistanceTo(double lat1, double lon1, double lat2, double lon2, char unit = 'M')
        {
            double rlat1 = Math.PI * lat1 / 180;
            double rlat2 = Math.PI * lat2 / 180;
            double theta = lon1 - lon2;
            double rtheta = Math.PI * theta / 180;
            double dist =
                Math.Sin(rlat1) * Math.Sin(rlat2) + Math.Cos(rlat1) *
                Math.Cos(rlat2) * Math.Cos(rtheta);
            // Rounding can push the cosine slightly above 1 for identical points, where Math.Acos
            // would return NaN, so it is held at 1.
            dist = Math.Acos(Math.Min(1, dist));
            dist = dist * 180 / Math.PI;
            // Each degree is 60 nautical miles, and 1.1515 converts those to statute miles.
            dist = dist * 60 * 1.1515;

            switch (unit)
            {
                case 'K': //Kilometers
                    return dist * 1.609344;
                case 'N': //Nautical Miles 
                    return dist * 0.8684;
                case 'M': //Miles
                    return dist;
            }

            // A unit other than 'K', 'N' or 'M' falls back to miles.
            return dist;
        }
    }
}
