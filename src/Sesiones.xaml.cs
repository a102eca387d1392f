/*
 * Shows the user's sessions in a list and lets the user delete one. Each time the page appears, it
 * fetches sessions for constant.userID and constant.accountID, turns each Unix timestamp into
 * local date text and binds the rows to ListSession. Choosing a row that has a token asks for
 * confirmation, sends that token to delToken, and reloads the list when the reply message contains
 * "Delete".
 */
using Calvinix.View.CuentaUsuario;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sesiones : ContentPage
    {
        public Sesiones()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadSession();
        }

        /// <summary>
        /// Adds the seconds to the UTC epoch, then converts to the device's zone; 86400, for
        /// example, gives 2 January 1970 00:00 UTC, shown in local time.
        /// </summary>
        public DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            return dateTime;
        }

        async void Item_Session_Selected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            Sesion item = (Sesion)e.SelectedItem;

            // Rows without a token are ignored, because the token is what names the session to
            // delete.
            if(item != null && item.Token != null)
            {
                var resp = await DisplayAlert("", "Esta seguro que desea eliminar esta sesion?", "SI", "NO");
                if (resp)
                {
                    if (resp)
                    {
                        RestClient rest = new RestClient();
                        var returnt = await rest.delToken<delKey>(item.Token);
                        if (returnt.msg.Contains("Delete"))
                        {
                            LoadSession();
                        }
                    }
                }
            }
        }
        /// <summary>
        ///     Metodo para obtener sesiones del usuario.
        /// </summary>
        public void LoadSession()
        {
            // Runs on the main thread so that the awaited result can be assigned to
            // ListSession.ItemsSource.
            Device.BeginInvokeOnMainThread(async () =>
            {
                RestClient rest = new RestClient();
                SesionID returnt = await rest.getSesionNew<SesionID>(constant.userID, constant.accountID);
                if (returnt != null)
                {
                    List<Sesion> sesions = new List<Sesion>();
                    if (returnt.Sesion != null && returnt.Sesion.Count > 0)
                    {
                        for (int i = 0; i < returnt.Sesion.Count; i++)
                        {
                            // Copies each entry into a new Sesion so that Timestamp holds local
                            // date text instead of the raw seconds string.
                            sesions.Add(new Sesion
                            {
                                Modelo = returnt.Sesion[i].Modelo,
                                Version = returnt.Sesion[i].Version,
                                Timestamp = UnixTimeStampToDateTime(double.Parse(returnt.Sesion[i].Timestamp)).ToString(),
                                ModeloCelular = returnt.Sesion[i].ModeloCelular,
                                Token = returnt.Sesion[i].Token
                            });
                        }
                    }
                    // An empty server list binds an empty list and clears the rows, while a null
                    // reply leaves the previous rows in place.
                    ListSession.ItemsSource = sesions;
                }
            });
        }
    }

}
