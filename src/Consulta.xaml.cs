/*
 * Builds a contact page with a phone-call button and three WhatsApp buttons, each handing a fixed
 * number to the platform dialer or to OpenWhatsApp.Chat. The constructor shows the WhatsApp
 * buttons and their label only in daytime hours, using the hour stored when the page object was
 * created. Visibility is set once, so a page left open past the cutoff keeps its state.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Consulta : ContentPage
    {
        /// <summary>
        /// Set once when the page is instantiated, before the constructor body runs; reusing the
        /// same page instance later keeps this old time.
        /// </summary>
        DateTime localDate = DateTime.Now;
     

        public Consulta()
        {
            // Must run before the visibility checks, because it creates the named controls they
            // set.
            InitializeComponent();
            
            int localTime = localDate.Hour;
            

            // The bounds are inclusive on the hour, covering 06:00 to 19:59: at 19:45 Hour is 19
            // and the buttons show, at 20:00 Hour is 20 and they hide.
            if (localTime >= 6 && localTime <= 19)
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

        /// <summary>
        /// A failure to open the dialer is shown to the user, as the WhatsApp rows do.
        /// </summary>
        async void llamar_Clicked(object sender, EventArgs e)
        {
            // The specific catches come before the general one; an ArgumentNullException gets no
            // alert.
            try
            {
                PhoneDialer.Open("0900000003");
            }
            catch (ArgumentNullException)
            {
                // Número de teléfono vacío o null
            }
            catch (FeatureNotSupportedException ex)
            {
                // La función no está soportada en el dispositivo
                await DisplayAlert("Error", ex.Message, "OK");
            }
            catch (Exception ex)
            {
                // Otro error
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
      
        async void what_soporte(object sender, EventArgs e)
        {
            try
            {
             // Any exception from opening the chat, whatever its type, ends in the alert below.
             Xamarin.Forms.OpenWhatsApp.Chat.Open("+593900000001", "Escribe un mensaje...");
            }
            catch (Exception ex)
            {
               await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Same pattern as what_soporte, with a different fixed number.
        /// </summary>
        async void what_ventas(object sender, EventArgs e)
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
        /// <summary>
        /// Same pattern again, with a third fixed number.
        /// </summary>
        async void what_servicio(object sender, EventArgs e)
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
    }
}
