/*
 * Lets a user change their password: the typed current password is checked against the cached one,
 * then the server is asked to change it. Only after the server reports no error are the cached
 * copy and the local database updated and the page closed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class newPasswordView : ContentPage
    {
        public newPasswordView()
        {
            InitializeComponent();
        }

        private void Cambiar_Clicked(object sender, System.EventArgs e)
        {
            // An empty (null) entry fails this check and goes to the error branch.
            if (OldPassword.Text != null && OldPassword.Text.Equals(constant.pass))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    RestClient client = new RestClient();
                    stateNotif result = await client.changePasswordUser<stateNotif>(constant.accountID, constant.userID, constant.pass, NewPassword.Text);
                    // A null result, or any error value other than "false", leaves everything
                    // unchanged and the page open.
                    if ((result != null) && result.error.Equals("false"))
                    {
                        constant.pass = NewPassword.Text;

                        using (var cnn = new Interface.LocalCrudCnn())
                        {
                            cnn.changePassword(constant.userID, NewPassword.Text);
                        }

                        Navigation.RemovePage(this);
                    }
                });
            }
            else
            {
                DisplayAlert("Error", "La Contraseña actual no concuerda porfavor verificar.", "Entendido");
                stado.Text = "Contraseña actual incorrecta.";
                stado.TextColor = Color.Red;
                // Both fields are cleared so the user must retype them.
                OldPassword.Text = "";
                NewPassword.Text = "";
            }

        }

    }
}
