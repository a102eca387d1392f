/*
 * Shows a popup page whose label displays the string passed to the constructor.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpCommand : PopupPage
    {
        public PopUpCommand(string typecommand)
        {
            // Must run before the label is set, because it builds the XAML controls that the label
            // field refers to.
            InitializeComponent();

            lbl_descripcion_comando.Text = typecommand;
        }
    }
}
