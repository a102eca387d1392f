/*
 * Shows the account's devices with their expiry state and lets the user ask for a renewal or
 * extension, or call a device's number. OnAppearing fetches the device list through RestClient
 * using the credentials in constant, colors each entry and binds it to ListTapped. Selecting an
 * entry fills and opens the popupPay panel and stores the number in the static
 * numberphone_selected, which Marcar_Numero later reads. Choosing a period in TimePicker sets the
 * static tiempoSelect and the price text. Procesar_Clicked then sends a request built from the
 * button text, the period, the price and the vehicle label.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountView : ContentPage
    {
        public AccountView()
        {
            InitializeComponent();
            // The order of these items sets the picker indices 0, 1 and 2, which
            // TimePicker_SelectedIndexChanged maps to prices.
            TimePicker.Items.Add("1 Mes");
            TimePicker.Items.Add("6 Meses");
            TimePicker.Items.Add("12 Meses");
        }

        /// <summary>
        /// Static, so the value is shared by every AccountView instance and outlives the page.
        /// </summary>
        public static int tiempoSelect { get; set; }

        public static string numberphone_selected { get; set; }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The list is rebuilt on every appearance and assigned to ListTapped only after the
            // whole loop succeeds.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var listAccount = new List<ListAccountData>();

                try
                {
                    RestClient rc = new RestClient();
                    var data = await rc.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);


                    if (data != null)
                    {
                        var lis = data.DeviceList;
                        for (var i = 0; i < lis.Count; i++)
                        {
                            var color = Color.White;
                            var type = 0;
                            // An entry marked "Not Valid" falls to the else branch and is treated
                            // as expired.
                            if (!lis[i].Expires.Equals("Not Valid"))
                            {
                                var now = DateTime.Today;

                                // The first dash-separated part is compared with the current year
                                // and the second with the current month. Any later part is
                                // ignored, and a value that cannot be parsed throws into the
                                // catch.
                                int m = int.Parse(lis[i].Expires.Split('-')[0]);
                                int d = int.Parse(lis[i].Expires.Split('-')[1]);


                                // A later year, or the same year with a later month, gives green
                                // and type 1. For example, month part 7 against current month 5 is
                                // green, while the current month itself already counts as red and
                                // type 0.
                                if (m > now.Date.Year)
                                {
                                    type = 1;
                                    color = Color.Green;
                                }
                                else if (m == now.Date.Year)
                                {
                                    if (d > now.Date.Month)
                                    {
                                        type = 1;
                                        color = Color.Green;

                                    }
                                    else if (d == now.Date.Month)
                                    {
                                        type = 0;
                                        color = Color.Red;
                                    }
                                    else
                                    {
                                        type = 0;
                                        color = Color.Red;
                                    }
                                }
                                else
                                {
                                    type = 0;
                                    color = Color.Red;
                                }

                            }
                            else
                            {
                                type = 0;
                                color = Color.Red;
                            }

                            // The display fields carry Spanish label prefixes, while Number keeps
                            // the bare value for dialing.
                            listAccount.Add(new ListAccountData
                            {
                                deviceDesc = lis[i].Device_desc,
                                deviceID = "Identificador: " + lis[i].Device,
                                install = "F. Instalacion: " + lis[i].Install,
                                expired = "F. Vencimiento: " + lis[i].Expires,
                                simphoneNumber = "Numero del Equipo: " + lis[i].NumberDev,
                                Number = lis[i].NumberDev,
                                expiredColor = color,
                                typeProcess = type
                            });
                        }

                        ListTapped.ItemsSource = listAccount;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is only reported to analytics, and the page keeps whatever list
                    // it showed before.
                    Analytics.TrackEvent("Ocurrio una exepcion en el modulo de pago, Execpcion: " + ex);
                }
            });
        }

        private void ListTapped_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection in ListTapped_ItemTapped raises this event with a null item,
            // and this pattern check skips it. typeProcess 0 labels the action "Renovar" and 1
            // labels it "Extender".
            if (e.SelectedItem is ListAccountData item)
            {
                if (item.typeProcess == 0)
                {
                    popupPay.IsVisible = true;
                    Vehiclelabel.Text = item.deviceDesc;
                    procesar.Text = "Renovar";

                }
                else
                {
                    Vehiclelabel.Text = item.deviceDesc;
                    procesar.Text = "Extender";
                    popupPay.IsVisible = true;
                }
                btn_marcar.Text = "Marcar numero: " + item.Number;

                // Marcar_Numero dials this stored number, so it always reflects the last selected
                // entry.
                numberphone_selected = item.Number;
            }
        }

        private void Marcar_Numero(object sender, EventArgs e)
        {
            // Nothing happens until an entry has been selected at least once.
            if (numberphone_selected != null)
            {
                try
                {
                    PhoneDialer.Open(numberphone_selected);
                }
                catch (ArgumentNullException)
                {
                    // Number was null or white space
                }
                catch (FeatureNotSupportedException)
                {
                    // Phone Dialer is not supported on this device.
                }
                catch (Exception)
                {
                    // Other error has occurred.
                }
            }
        }


        private void TimePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            AccountView.tiempoSelect = TimePicker.SelectedIndex;

            // Index 0 shows 16, index 1 shows 90, and any other index shows 170. This text is also
            // embedded in the request sent by Procesar_Clicked.
            if (AccountView.tiempoSelect == 0)
                total.Text = "Valor final: $16.00";
            else if (AccountView.tiempoSelect == 1)
                total.Text = "Valor final: $90.00";
            else
                total.Text = "valor final: $170.00";
        }


        async private void Sesion_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Sesiones());
        }

        async private void Procesar_Clicked(object sender, EventArgs e)
        {
            // A request only: the renewal is sent to be attended, no payment is taken here.
            var r = await new RestClient().Actions_Renovaciones<delKey>(constant.accountID, constant.userID, procesar.Text + " " + TimePicker.SelectedItem + ", " + total.Text, Vehiclelabel.Text);
            // A null response is reported as a connection error. A sent request reads, for
            // example, "Renovar 6 Meses, Valor final: $90.00".
            await DisplayAlert("", r != null ? "Su solicitud fue enviada, nos comunicaremos con usted." : "Ocurrio un error de conexión, intente nuevamente", "OK");
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // Only the panel is hidden. The selected number and period stay stored.
            popupPay.IsVisible = false;
        }

        private void ListTapped_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same entry be tapped again to reopen the popup.
            ListTapped.SelectedItem = null;
            
        }
    }
}
