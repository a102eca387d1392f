/*
 * Page that lists notification messages bound to a new MainPageViewModel, offers to open a link
 * found in a tapped message, and deletes notifications keyed by the page Title. On appearing it
 * reads the first config row to decide whether to scroll to the newest message. On delete it reads
 * the config row again, and OrderMode picks between clearing this Title's chat entries and
 * deleting a whole message type. After a confirmed delete the page removes itself from the
 * navigation stack.
 */
using Calvinix.Interface;
using Com.OneSignal.Abstractions;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using Xamarin.Forms;

namespace Calvinix
{
    public partial class ShowNotify : ContentPage
    {
        MainPageViewModel mpvm;
        /// <summary>
        /// Links containing this text get the "Ir a pagina CalviNix" option; any other link gets
        /// "Abrir GoogleMaps".
        /// </summary>
        public static string urlConsult = "http://consultas.example/sms";
        public static XamarinBuilder OneSignal = LocalNotify.notifi;
        public ShowNotify()
        {

            InitializeComponent();
            BindingContext = mpvm = new MainPageViewModel();

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            using (var db = new LocalCrudCnn())
            {
                // Indexes row 0, so the config table must hold at least one row; AsceDesce 1 means
                // the newest message sits at the end of the list.
                if (db.QueryConfigTable()[0].AsceDesce == 1)
                    if (MessageListNotify.MessageList != null)
                        if (MessageListNotify.MessageList.Count > 0)
                        {
                            // The last item is the newest, so it is scrolled into view without
                            // animation.
                            MessageViewModel item = MessageListNotify.MessageList[MessageListNotify.MessageList.Count - 1];
                            this.MessagesListView.ScrollTo(item, ScrollToPosition.MakeVisible, animated: false);
                        }
            }
        }
        private async void MyListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            
            MessageViewModel model = e.Item as MessageViewModel;
           
            string url = "";
            foreach (Match match in Regex.Matches(model.Text, @"(http|ftp|https):\/\/([\w\-_]+(?:(?:\.[\w\-_]+)+))([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?"))
            {
                url = match.Value;

            }
            // A message with no link makes the tap do nothing.
            if (!string.IsNullOrEmpty(url))
                if (url.Contains(urlConsult))
                {
                    string respuesta = await DisplayActionSheet("Que desea hacer? " + url, "Cancel", null, "Ir a pagina CalviNix");
                    // A dismissed sheet yields null, and "Cancel" never equals the option text, so
                    // neither opens the link.
                    if (respuesta != null)
                    {
                        if (respuesta.Equals("Ir a pagina CalviNix"))
                            Device.OpenUri(new System.Uri(url));
                    }
                }
                else
                {
                    string respuesta = await DisplayActionSheet("Que desea hacer? " + url, "Cancel", null, "Abrir GoogleMaps");
                    if (respuesta != null)
                    {
                        if (respuesta.Equals("Abrir GoogleMaps"))
                            Device.OpenUri(new System.Uri(url));
                    }

                }
        }

        private void MessagesListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // de-select the row
            MessagesListView.SelectedItem = null;
        }

        private async void delete_Clicked(object sender, EventArgs e)
        {
            using (var db = new LocalCrudCnn())
            {
                // OrderMode 0 deletes by chat Title; any other value deletes by the event type
                // that Title maps to.
                if (db.QueryConfigTable()[0].OrderMode == 0)
                {
                    string respuesta = await DisplayActionSheet("seguro desea eliminar estas notificaciones?", "Cancelar", null, "Si");
                    if (respuesta != null)
                    {
                        if (respuesta.Equals("Si"))
                        {
                            // The Title's chat entry is removed through RefreshList before its
                            // notification rows are cleared from the database.
                            new RefreshList().delItemChat(Title);

                            db.CleanListNotiTable(Title);
                            db.delChatListNotify(Title);
                            Navigation.RemovePage(this);
                        }

                    }
                }
                else
                {
                    string respuesta = await DisplayActionSheet("Seguro que desea eliminar este grupo de notificaciones?", "Cancelar", null, "Si");
                    if (respuesta != null)
                    {
                        if (respuesta.Equals("Si"))
                        {
                            // Title is turned into an event type id, and every message of that
                            // type is then deleted.
                            int idEvent = new RefreshList().getTypeEvent(Title);
                            db.delMessageType(idEvent);
                            Navigation.RemovePage(this);
                        }





                    }
                }


            }
        }




    }











}
