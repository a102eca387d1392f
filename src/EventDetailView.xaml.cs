/*
 * Shows the shared event list EventDetails.EDM in a ListView and lets the user reorder it by
 * tapping one of three header labels, or narrow it through a popup filter. Each header's text
 * doubles as its sort state: an arrow marks the current direction, and each sort handler clears
 * the arrows on the other two headers. The popup's picker chooses one of six categories, and
 * getListFilter turns that index into a new list. Sorting and filtering both build fresh lists, so
 * EDM itself keeps its order. Tapping a row opens a detail page for that item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailView : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance of the page; it holds the last non-negative
        /// picker index and keeps that value after SetFilter_Clicked resets the picker to -1.
        /// </summary>
        public static int typeFilter { get; set; }

        public EventDetailView()
        {
            InitializeComponent();

            BindingContext = new EventDetailsViewModel();
            // The order of these items matters: each position is the tipo value that getListFilter
            // tests, so 0 is the speed filter and 5 is block/unblock.
            pickerFilter.Items.Add("Velocidad Mayor a");
            pickerFilter.Items.Add("Motor Apagado / Motor Ecendido");
            pickerFilter.Items.Add("Llegada a / Salio de");
            pickerFilter.Items.Add("Boton Panico");
            pickerFilter.Items.Add("Notificar");
            pickerFilter.Items.Add("Bloqueo / Desbloqueo");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Title is set before the check below because that check reads it.
            Title = constant.Title_Vehicle;

            Event.Text = "EVENTO:";
            Speed.Text = "KM/H:";
            estado.Text = "ESTADO:";

            if (ConfigTableModel.orderEventDetail == 0)
            {
                ListViewEvents.ItemsSource = EventDetails.EDM;
            }
            else
            {
                if(!Title.Equals("TODOS"))
                { ListViewEvents.ItemsSource = EventDetails.EDM.OrderByDescending(item => int.Parse(item.Index)); }
            }
        }

        void ListViewEvents_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped row's model is handed to the detail page; PushAsync is not awaited, so
            // the handler returns before navigation completes.
            var item = e.Item as EventDetailsModel;
            Navigation.PushAsync(new ShowEventDetailView(item));
        }

        void ListViewEvents_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted; setting null
            // raises this handler once more, which only sets null again.
            ListViewEvents.SelectedItem = null;
        }

        void TapGestureRecognizerEvent_Tapped(object sender, System.EventArgs e)
        {
            if (Event.Text.Equals("EVENTO:") || Event.Text.Equals("EVENTO ↧:"))
            {
                Event.Text = "EVENTO ↥:";
                if (Title.Equals("TODOS"))
                {
                    List<EventDetailsModel> filter = new List<EventDetailsModel>();
                    filter.AddRange(EventDetails.EDM.OrderByDescending(item => item.Index));
                    ListViewEvents.ItemsSource = filter;
                }
                else
                {
                    List<EventDetailsModel> filter = new List<EventDetailsModel>();
                    filter.AddRange(EventDetails.EDM.OrderByDescending(item => int.Parse(item.Index)));
                    ListViewEvents.ItemsSource = filter;
                }
            }
            else
            {
                if (Title.Equals("TODOS"))
                {
                    Event.Text = "EVENTO ↧:";
                    List<EventDetailsModel> filter = new List<EventDetailsModel>();
                    filter.AddRange(EventDetails.EDM.OrderBy(item => item.Index));
                    ListViewEvents.ItemsSource = filter;
                }
                else
                {
                    Event.Text = "EVENTO ↧:";
                    List<EventDetailsModel> filter = new List<EventDetailsModel>();
                    filter.AddRange(EventDetails.EDM.OrderBy(item => int.Parse(item.Index)));
                    ListViewEvents.ItemsSource = filter;
                }
            }

            // Only one header shows an arrow at a time, so the other two are reset to their plain
            // text.
            if (Speed.Text.Equals("KM/H ↥:") || Speed.Text.Equals("KM/H ↧:"))
            {
                Speed.Text = "KM/H:";
            }

            if (estado.Text.Equals("ESTADO ↥:") || estado.Text.Equals("ESTADO ↧:"))
            {
                estado.Text = "ESTADO:";
            }
        }

        void TapGestureRecognizerSpeed_Tapped(object sender, System.EventArgs e)
        {
            // Speed is parsed with the invariant culture, so a dot is the decimal separator; a
            // non-numeric Speed throws FormatException and no sort is applied.
            if (Speed.Text.Equals("KM/H:") || Speed.Text.Equals("KM/H ↧:"))
            {
                Speed.Text = "KM/H ↥:";
                List<EventDetailsModel> filter = new List<EventDetailsModel>();
                filter.AddRange(EventDetails.EDM.OrderByDescending(item => double.Parse(item.Speed, CultureInfo.InvariantCulture)));
                ListViewEvents.ItemsSource = filter;
            }
            else
            {
                Speed.Text = "KM/H ↧:";
                List<EventDetailsModel> filter = new List<EventDetailsModel>();
                filter.AddRange(EventDetails.EDM.OrderBy(item => double.Parse(item.Speed, CultureInfo.InvariantCulture)));
                ListViewEvents.ItemsSource = filter;
            }

            // Clears the arrows on the other headers so the next tap on them starts again from
            // descending.
            if (Event.Text.Equals("EVENTO ↥:") || Event.Text.Equals("EVENTO ↧:"))
            {
                Event.Text = "EVENTO:";
            }

            if (estado.Text.Equals("ESTADO ↥:") || estado.Text.Equals("ESTADO ↧:"))
            {
                estado.Text = "ESTADO:";
            }
        }

        private void Filtro_Clicked(object sender, EventArgs e)
        {
            // Each click flips the popup between shown and hidden.
            if (popupFilterView.IsVisible == false)
            {
                popupFilterView.IsVisible = true;
            }
            else
            {
                popupFilterView.IsVisible = false;
            }
        }

        private void PickerFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is -1 when nothing is picked, including right after SetFilter_Clicked
            // resets it; the speed entry is visible only for the speed category at index 0.
            if (pickerFilter.SelectedIndex != -1)
            {
                if(pickerFilter.SelectedIndex == 0)
                {
                    VelMax.IsVisible = true;
                }
                else
                {
                    VelMax.IsVisible = false;
                }
                typeFilter = pickerFilter.SelectedIndex;
            }
            else
            {
                VelMax.IsVisible = false;
            }
        }

        private void SetFilter_Clicked(object sender, EventArgs e)
        {
            if (pickerFilter.SelectedIndex != -1)
            {
                // The filter is computed before the picker is reset, because the reset to -1
                // raises SelectedIndexChanged and hides the speed entry. With no category picked,
                // the click does nothing.
                List<EventDetailsModel> typeList = getListFilter(pickerFilter.SelectedIndex);
                ListViewEvents.ItemsSource = typeList;
                pickerFilter.SelectedIndex = -1;
                popupFilterView.IsVisible = false;
            }
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // Only hides the popup; the picker choice and typeFilter stay as they were.
            popupFilterView.IsVisible = false;
        }

        /// <summary>
        /// tipo matches the picker position. Each branch keeps the events whose StatusCode_desc
        /// exactly equals the category's strings, with a case-sensitive comparison. Any other value
        /// of tipo falls through to an empty list.
        /// </summary>
        public List<EventDetailsModel> getListFilter(int tipo)
        {
            List<EventDetailsModel> filtered = new List<EventDetailsModel>();
            if (tipo == 0)
            {
                var list = EventDetails.EDM;
                // A comma is turned into a dot first, so "80,5" becomes 80.5; empty, null or
                // unparsable text uses 50.
                double maxSpeed = double.TryParse((VelMax.Text ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double typed) ? typed : 50;

                for (int i = 0; i < list.Count(); i++)
                {
                    double speed = double.Parse(list[i].Speed, CultureInfo.InvariantCulture);
                    // The comparison is strict: with a threshold of 50, an event at exactly 50 is
                    // left out and one at 50.1 is kept.
                    if (speed > maxSpeed)
                    {
                        filtered.Add(list[i]);
                    }
                }
            }
            else if (tipo == 1)
            {
                var list = EventDetails.EDM;

                for (int i = 0; i < list.Count(); i++)
                {
                    string status = list[i].StatusCode_desc;
                    if (status.Equals("Motor apagado") || status.Equals("Motor encendido"))
                    {
                        filtered.Add(list[i]);
                    }
                }
            }
            else if (tipo == 2)
            {
                var list = EventDetails.EDM;

                for (int i = 0; i < list.Count(); i++)
                {
                    string status = list[i].StatusCode_desc;
                    if (status.Equals("Llegada") || status.Equals("Salida"))
                    {
                        filtered.Add(list[i]);
                    }
                }
            }
            else if (tipo == 3)
            {
                var list = EventDetails.EDM;

                for (int i = 0; i < list.Count(); i++)
                {
                    // Only events whose description is exactly this string are kept.
                    if (list[i].StatusCode_desc.Equals("Bonton Panico"))
                    {
                        filtered.Add(list[i]);
                    }
                }
            }
            else if (tipo == 4)
            {
                var list = EventDetails.EDM;

                for (int i = 0; i < list.Count(); i++)
                {
                    if (list[i].StatusCode_desc.Equals("Notificar"))
                    {
                        filtered.Add(list[i]);
                    }
                }
            }
            else if (tipo == 5)
            {
                var list = EventDetails.EDM;

                for (int i = 0; i < list.Count(); i++)
                {
                    string status = list[i].StatusCode_desc;
                    if (status.Equals("Bloqueo") || status.Equals("Desbloqueo"))
                    {
                        filtered.Add(list[i]);
                    }
                }
            }
            // Empty when nothing matches, and the displayed list is then replaced by an empty one.
            return filtered;
        }

        void EstadoTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Same toggle as the other headers. StatusCode_desc is ordered with the default string
            // comparer, so the order is alphabetical by description text.
            if (estado.Text.Equals("ESTADO:") || estado.Text.Equals("ESTADO ↧:"))
            {
                estado.Text = "ESTADO ↥:";

                List<EventDetailsModel> filter = new List<EventDetailsModel>();
                filter.AddRange(EventDetails.EDM.OrderByDescending(item => item.StatusCode_desc));
                ListViewEvents.ItemsSource = filter;
            }
            else
            {
                estado.Text = "ESTADO ↧:";

                List<EventDetailsModel> filter = new List<EventDetailsModel>();
                filter.AddRange(EventDetails.EDM.OrderBy(item => item.StatusCode_desc));
                ListViewEvents.ItemsSource = filter;
            }

            // Resets the event and speed headers so that only the status header shows an arrow.
            if (Event.Text.Equals("EVENTO ↥:") || Event.Text.Equals("EVENTO ↧:"))
            {
                Event.Text = "EVENTO:";
            }


            if (Speed.Text.Equals("KM/H ↥:") || Speed.Text.Equals("KM/H ↧:"))
            {
                Speed.Text = "KM/H:";
            }
        }
    }
}
