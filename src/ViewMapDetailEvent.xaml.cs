/*
 * Shows a map centred on one coordinate pair given as text: the constructor normalises each
 * string's decimal separator, parses it with the invariant culture, replaces any pins with one
 * labelled by the raw input, and zooms to a one-kilometre radius.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewMapDetailEvent : ContentPage
    {
        public Position posi;
        public static string CultureDecimalSeparador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentDecimalSeparator;
        public ViewMapDetailEvent(string Lat, string Long )
        {
            InitializeComponent();

            if (map.Pins.Count > 0 ) cleanMap();


            // Parsing ignores the user's culture, so "-23,55" must first become "-23.55";
            // unparsable or null input throws from the constructor.
            posi = new Position(double.Parse(ComvertLatLng(Lat), System.Globalization.CultureInfo.InvariantCulture), double.Parse(ComvertLatLng(Long), System.Globalization.CultureInfo.InvariantCulture));
            map.Pins.Add(new Pin { Label = Lat + "/" + Long, Position = posi });
            map.MoveToRegion(Xamarin.Forms.GoogleMaps.MapSpan.FromCenterAndRadius(posi, Distance.FromMeters(1000)), true);

        }

        private void cleanMap()
        {
            map.Pins.Clear();
        }
        public string ComvertLatLng(string value)
        {
            string valorFixo = "";

            if (value.Equals(","))
            {
                valorFixo = value.Replace(".", ",");
            }
            else
            {
                // Every comma becomes a period, e.g. "46,2" gives "46.2"; period-formatted text
                // passes through unchanged.
                valorFixo = value.Replace(",", ".");
            }
            return valorFixo;
        }
    }


}
