/*
 * Shows a popup of support contacts: three WhatsApp chat buttons and a phone call button. The
 * constructor reads the local hour once and shows the WhatsApp buttons and txt_button only during
 * the daytime window, hiding them otherwise. Each WhatsApp handler opens a chat to its own number
 * with a preset Spanish draft message. The call handler opens the dialer. Any exception from these
 * calls is shown to the user in an alert with its message.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace Calvinix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnSupportModal : PopupPage
    {
        /// <summary>
        /// The time is taken when the page is created, so visibility is not updated if the popup
        /// stays open past a window boundary.
        /// </summary>
        DateTime localDate = DateTime.Now;

        public OnSupportModal()
        {
            InitializeComponent();

            var hour = localDate.Hour;

            // The bounds are whole hours, so 19:59 still shows the buttons (hour 19) while 20:00
            // and 5:59 hide them.
            if (hour >= 6 && hour <= 19)
            {
                whatsapp_soporte.IsVisible = true;
                whatsapp_ventas.IsVisible = true;
                whatsapp_servicio.IsVisible = true;
                txt_button.IsVisible = true;
            }
            else
            {
                whatsapp_soporte.IsVisible = false;
                whatsapp_ventas.IsVisible = false;
                whatsapp_servicio.IsVisible = false;
                txt_button.IsVisible = false;
            }
        }

        private async void what_soporte(object sender, EventArgs e)
        {
            try
            {
                Xamarin.Forms.OpenWhatsApp.Chat.Open("+593900000001", "Escribe un mensaje...");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void what_ventas(object sender, EventArgs e)
        {
            try
            {
                Xamarin.Forms.OpenWhatsApp.Chat.Open("+593900000002", "Escribe un mensaje...");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void what_servicio(object sender, EventArgs e)
        {
            try
            {
                Xamarin.Forms.OpenWhatsApp.Chat.Open("+593900000003", "Escribe un mensaje...");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void llamar_Clicked(object sender, EventArgs e)
        {

            try
            {
                // The catches go from most specific to most general. An empty number is ignored
                // silently, and any other failure shows an alert.
                PhoneDialer.Open("0900000003");
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone dialer is not supported on this device.
                await DisplayAlert("Error", ex.Message, "OK");
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                await DisplayAlert("Error", ex.Message, "OK");
            }

        }
    }
}
