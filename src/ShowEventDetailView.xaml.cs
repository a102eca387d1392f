using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    /// <summary>
    /// One event of the events list, with a way to its place on the map.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowEventDetailView : ContentPage
    {
        readonly EventDetailsModel item;

        public ShowEventDetailView(EventDetailsModel item)
        {
            InitializeComponent();
            this.item = item;
            BindingContext = item;
        }

        private void VerMapa_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ViewMapDetailEvent(item.GPSPoint_lat, item.GPSPoint_lon));
        }
    }
}
