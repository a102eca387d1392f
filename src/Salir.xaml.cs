/*
 * Xamarin.Forms page, XAML compiled at build time; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Salir : ContentPage
    {
        public Salir()
        {
            // Creates the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
