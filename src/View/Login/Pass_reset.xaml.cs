/*
 * Popup page that asks for an email address and requests a password reset for it through
 * RestClient.password_reset, then shows the outcome in an alert. A second handler closes the popup
 * by popping it from the Rg.Plugins popup navigation stack. The reset handler checks that the
 * entry field has text before it calls the server.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix.View.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pass_reset : PopupPage
    {
        public Pass_reset()
        {
            InitializeComponent();

        }
        public async void Button_Changed_Password(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(correo_txt_reset.Text))
            {
                await DisplayAlert("", "Tiene que ingresar su correo para continuar.", "OK");
            }
            else
            {
                RestClient restApicontroller = new RestClient();
                // The address is trimmed before it is sent, so spaces typed around it do not reach
                // the request.
                reset_password result = await restApicontroller.password_reset<reset_password>(correo_txt_reset.Text.Trim());

                if (result != null)
                {
                    string email = result.email;
                    // An empty or missing email in the reply is treated as an address that is
                    // unregistered or inactive.
                    if (!String.IsNullOrEmpty(email))
                    {
                        await DisplayAlert("", "Se ha enviado a su correo: " + email + " las instrucciones para seguir con el cambio de la contraseña.", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Cambio de contraseña", "El correo ingresado no se encuentra registrado, o se encuentra inactivo. Para más información puede comunicarse con nosotros al número: 0999999999, o escribirnos al correo: info@empresa.example", "OK");

                    }
                }

            }
        }
        public async void Button_Changed_Action(object sender, EventArgs e)
        {
            // Passing true animates the popup's removal.
            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
        }

    }
}
