/*
 * Shows one geozone on a map drawn by an HTML page embedded in the assembly and loaded into a web
 * view. The constructor subscribes Onstart to the view's Navigated event before loading the page,
 * so the script calls run only after a navigation completes. Onstart finds the zone whose
 * geozoneID matches and passes its radius, coordinates and description to the page's JavaScript
 * functions.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using Calvinix.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix.View.DataControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]


    public partial class LocationGeozona : ContentPage
    {

        /// <summary>
        /// Static, so these fields hold the last zone drawn by any instance and are overwritten on
        /// each match.
        /// </summary>
        public static string radius;
        public static string lat1;
        public static string lon1;

        public static string descripcion;
        /// <summary>
        /// Sets the map page, then sends the zone's script calls once the web view has loaded it.
        /// </summary>
        public LocationGeozona(List<Zone> list,string geozoneID)
        {
            InitializeComponent();        
            // Subscribed before LoadMapAsync sets the Source, so the handler is already attached
            // when the page navigation completes.
            webviewubicacion.Navigated += (sender, e) => Onstart(list, geozoneID);
            LoadMapAsync();
        }

        /// <summary>
        /// Does nothing for a null or empty list or when no zone matches; every matching zone gets
        /// its own three calls.
        /// </summary>
        public async void Onstart(List<Zone> list,string geozoneID)
        {
           
            if (list != null)
            {
                if (list.Count > 0)
                {
                    for (var i = 0; i < list.Count; i++)
                    {
                        if (list[i].geozoneID.Equals(geozoneID))
                        {
                            // JavaScriptStringEncode with true adds surrounding double quotes, so
                            // a radius of 150 reaches addCircle as the string literal "150".
                            radius = HttpUtility.JavaScriptStringEncode(list[i].radio.ToString(), true);

                            //******Posición Ubicación*****

                            lat1 = HttpUtility.JavaScriptStringEncode(System.Convert.ToString(list[i].latitude), true);
                            lon1 = HttpUtility.JavaScriptStringEncode(System.Convert.ToString(list[i].longitude), true);

                            //&&&&&&&& Descripción

                            descripcion = HttpUtility.JavaScriptStringEncode(list[i].description, true);

                            webviewubicacion.Eval(string.Format("addCircle({0},{1},{2},{3})",radius,lat1,lon1,descripcion));
                            // Coordinates are concatenated here without encoding, so centerMap
                            // receives them as bare numeric text rather than quoted strings.
                            webviewubicacion.Eval(string.Format("centerMap(" + list[i].latitude + "," + list[i].longitude + ")"));
                            webviewubicacion.Eval(string.Format("showCircle()"));
                        }
                    }

                }
            }
        }


        private void LoadMapAsync()
        {
            HtmlWebViewSource htmlsource = new HtmlWebViewSource();

            // The platform base URL lets the embedded page resolve relative resources.
            htmlsource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();

            // The resource is looked up in the assembly that contains GeozonaView.
            Stream stream = typeof(Geozonas.GeozonaView).GetTypeInfo().Assembly.GetManifestResourceStream("Calvinix.locationzone.html");
            StreamReader reader = null;
            if (stream != null)
            {
                // Disposing the reader also closes the resource stream it wraps.
                using (reader = new System.IO.StreamReader(stream))
                {
                    htmlsource.Html = reader.ReadToEnd();
                }

                webviewubicacion.Source = htmlsource;

            }
            else
            {
                // Without the resource the map page is never set, so the zone's script calls are
                // never sent.
                DisplayAlert("Aviso!", "error al cargar el mapa...", "entendido");
            }
        }







    }
}
