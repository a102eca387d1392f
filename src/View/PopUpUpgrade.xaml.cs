/*
 * A pop-up page that asks the user to update: one button opens the app's store page for the
 * current platform, and the other closes the pop-up.
 */
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace Calvinix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpUpgrade : PopupPage
    {
        public PopUpUpgrade()
        {
            InitializeComponent();
        }

        //Actualizar
        private void Button_Clicked_Actualizar(object sender, EventArgs e)
        {
            // Only these three spellings of the platform name count as iOS, so every other
            // platform gets the Android store link.
            if (Device.RuntimePlatform.Equals("iOS") || Device.RuntimePlatform.Equals("IOS") || Device.RuntimePlatform.Equals("ios"))
            {
                //IOS
                Device.OpenUri(new Uri("https://itunes.apple.com/es/app/calvinix/idYOUR_APP_STORE_ID"));
            }
            else
            {
                //ANDROID
                Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.Melderix.CalviNix"));
            }
        }
        //Cancelar
        private async void Button_Clicked_Cancelar(object sender, EventArgs e)
        {
            // Closes the topmost pop-up with an animation, which should be this page.
            await PopupNavigation.PopAsync(true);
        }
    }
}
