/*
 * A Xamarin.Forms page shows two lists of notification chats: one per phone number and title
 * (CarNotify, bound to ListaChat.chatlist) and one per event type (CarNotifyTN, bound to
 * ListaChatTN.chatlist). It makes one of them visible based on the OrderMode value in the local
 * config table. Tapping a row clears that chat's badge and refills the shared
 * MessageListNotify.MessageList from the local database in the configured order. It then reports
 * the view to the server, marks the messages viewed locally, sets the menu colour from the
 * remaining unread counts and pushes ShowNotify.
 */
using CalviNix.Model;
using Calvinix.Interface;
using Com.OneSignal;
using Plugin.Vibrate.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Notificaciones : ContentPage
	{
		public List<ChatList> list = new List<ChatList>();
		/// <summary>
		/// Read once, when the class is first used, so it holds whatever LocalNotify.vibrate was at
		/// that moment.
		/// </summary>
		public static IVibrate vnotifi = LocalNotify.vibrate;
		public Notificaciones()
		{
			InitializeComponent();

            // Both lists are bound to the shared static collections themselves, so the rows are
            // whatever other code has put there.
            CarNotify.ItemsSource = ListaChat.chatlist;
            CarNotifyTN.ItemsSource = ListaChatTN.chatlist;

            // If the config table has no rows, neither visibility is touched and both lists keep
            // the visibility they were given in XAML.
            using (LocalCrudCnn data = new LocalCrudCnn())
                {
                List<ConfigTable> listPref = data.QueryConfigTable();
                if (listPref.Count > 0)
                {
                    // OrderMode 0 selects the per-vehicle list; any other value selects the
                    // per-type list.
                    if (listPref[0].OrderMode == 0)
                    {
                        CarNotify.IsVisible = true;
                        CarNotifyTN.IsVisible = false;
                    }
                    else
                    {
                        CarNotifyTN.IsVisible = true;
                        CarNotify.IsVisible = false;
                    }
                }
            }

        }

        /// <summary>
        /// Copies only TitleChat and NumberPhone into a new list and reassigns ItemsSource, which
        /// makes the ListView redraw its rows. An empty source list leaves the current ItemsSource
        /// unchanged.
        /// </summary>
        private void loadChatList()
        {
            if(ListaChat.chatlist.Count > 0)
            {
                List<ChatList> List = new List<ChatList>();
                for (int i = 0; i < ListaChat.chatlist.Count; i++)
                {
                    List.Add(new ChatList()
                    {
                        TitleChat = ListaChat.chatlist[i].TitleChat,
                        NumberPhone = ListaChat.chatlist[i].NumberPhone
                    });
                }
                CarNotify.ItemsSource = List;
            }

            if (ListaChatTN.chatlist.Count > 0)
            {
                List<ChatList> List = new List<ChatList>();
                for (int i = 0; i < ListaChatTN.chatlist.Count; i++)
                {
                    List.Add(new ChatList()
                    {
                        TitleChat = ListaChatTN.chatlist[i].TitleChat,
                        NumberPhone = ListaChatTN.chatlist[i].NumberPhone
                    });
                }
                CarNotifyTN.ItemsSource = List;
            }
        }
        protected override void OnAppearing()
        {
            // Clears this app's OneSignal notifications from the Android tray each time the page
            // is shown.
            OneSignal.Current.ClearAndroidOneSignalNotifications();
            // The same visibility choice as in the constructor is repeated here, so an OrderMode
            // changed elsewhere takes effect when the user returns to this page.
            using (LocalCrudCnn data = new LocalCrudCnn())
            {
                List<ConfigTable> conf = data.QueryConfigTable();
                if (conf.Count > 0)
                {
                    if (conf[0].OrderMode == 0)
                    {
                        CarNotify.IsVisible = true;
                        CarNotifyTN.IsVisible = false;
                    }
                    else
                    {
                        CarNotifyTN.IsVisible = true;
                        CarNotify.IsVisible = false;
                    }
                }
            }

            constant.notificacionVista = false;
        }

        async void CarNotify_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Accumulates the unread totals left in the database after this chat is marked viewed.
            int count = 0;
            var select = e.SelectedItem as ChatList;

            if (select != null)
            {
                string TitleChat = select.TitleChat;
                string NumberPhone = select.NumberPhone;

                // Clearing the selection lets the same row be tapped again. It also raises
                // ItemSelected with a null item, which the null check above ignores.
                CarNotify.SelectedItem = null;

                RefreshList refreshList = new RefreshList();
                refreshList.delBadges(TitleChat);

                // The shared list is emptied before the query, so the previous chat's messages
                // never remain, even when the query returns null.
                MessageListNotify.MessageList.Clear();
                using (LocalCrudCnn data = new LocalCrudCnn())
                {
                    List<ListMessageTable> listmessage = data.QueryMessageListNotify(TitleChat);
                    if (listmessage != null)
                    {
                        if (listmessage.Count > 0)
                        {
                            // This indexes the first config row without checking the count. With
                            // AsceDesce 0 the loop walks backwards, so rows 0, 1, 2 are added as
                            // 2, 1, 0.
                            int asceDesce = data.QueryConfigTable()[0].AsceDesce;
                            // The phone number is stored only when the chat has messages.
                            constant.Phone_Number = NumberPhone;
                            if (asceDesce == 0)
                            {
                                for (int n = listmessage.Count - 1; n >= 0; n--)
                                {
                                    MessageListNotify.MessageList.Add(new MessageViewModel { Title = listmessage[n].IdNotifi, Text = listmessage[n].MessageText, IsIncoming = listmessage[n].IsIncoming, MessagDateTime = listmessage[n].TimeMessage });
                                }
                            }
                            else
                            {
                                for (int n = 0; n < listmessage.Count; n++)
                                {
                                    MessageListNotify.MessageList.Add(new MessageViewModel { Title = listmessage[n].IdNotifi, Text = listmessage[n].MessageText, IsIncoming = listmessage[n].IsIncoming, MessagDateTime = listmessage[n].TimeMessage });
                                }
                            }
                        }
                        else
                        {
                            // Only the per-vehicle handler shows this alert, and navigation to
                            // ShowNotify still happens afterwards.
                            await DisplayAlert("Notificaciones", "No hay notificaciones para este vehiculo", "OK");
                        }

                        // The server update is queued on the main thread and not awaited, so the
                        // handler carries on without waiting for it.
                        Device.BeginInvokeOnMainThread(async () => {
                            RestClient restClient = new RestClient();
                            await restClient.setNewNotificationsNumber<Message>(constant.accountID, constant.userID,NumberPhone);
                        });

                        constant.MessageView = select.TitleChat;
                        // The messages are marked viewed before the unread counts below are
                        // summed, so this chat's messages no longer count.
                        data.UpdateViewMessage(TitleChat);

                    }

                    List<ListNotiTable> listNotifi = data.QueryListNotifi();
                    for (int i = 0; i < listNotifi.Count; i++)
                    {
                        // The Count of every row is added, for example 2, 0 and 3 give 5, which
                        // turns the menu red.
                        count = count + listNotifi[i].Count;
                    }
                }

                // The menu colour is red while any unread notification remains and white when the
                // total is zero.
                if (count > 0)
                {
                    ListMenuItem listMenuItem = new ListMenuItem();
                    listMenuItem.refreshList("Red");
                }
                else
                {
                    ListMenuItem listMenuItem = new ListMenuItem();
                    listMenuItem.refreshList("White");

                }

                // The page is pushed after the message list is filled and the database connection
                // is disposed.
                await Navigation.PushAsync(new ShowNotify { Title = TitleChat });

            }
        }

        /// <summary>
        /// The per-type variant resolves an event-type number from the tapped title and uses it for
        /// the badge, the query, the server call and the local update. It shows no alert on an
        /// empty result and leaves constant.Phone_Number unchanged.
        /// </summary>
        async void CarNotifyTN_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            int count = 0;
            var select = e.SelectedItem as ChatList;

            if (select != null)
            {
                // The title is mapped to its event-type number, which keys every later step
                // instead of the title.
                int typeChat = new RefreshList().getTypeEvent(select.TitleChat);

                CarNotifyTN.SelectedItem = null;

                RefreshList refreshList = new RefreshList();
                refreshList.delBadgesTN(typeChat);

                MessageListNotify.MessageList.Clear();
                using (LocalCrudCnn data = new LocalCrudCnn())
                {
                    List<ListMessageTable> listmessage = data.QueryMessageListNT(typeChat);
                    if (listmessage != null)
                    {
                        if (listmessage.Count > 0)
                        {
                            // As in the per-vehicle handler, the first config row is assumed to
                            // exist, and AsceDesce 0 reverses the order.
                            int asceDesce = data.QueryConfigTable()[0].AsceDesce;
                            if (asceDesce == 0)
                            {
                                for (int n = listmessage.Count - 1; n >= 0; n--)
                                {
                                    MessageListNotify.MessageList.Add(new MessageViewModel { Title = listmessage[n].IdNotifi, Text = listmessage[n].MessageText, IsIncoming = listmessage[n].IsIncoming, MessagDateTime = listmessage[n].TimeMessage });
                                }
                            }
                            else
                            {
                                for (int n = 0; n < listmessage.Count; n++)
                                {
                                    MessageListNotify.MessageList.Add(new MessageViewModel { Title = listmessage[n].IdNotifi, Text = listmessage[n].MessageText, IsIncoming = listmessage[n].IsIncoming, MessagDateTime = listmessage[n].TimeMessage });
                                }
                            }
                        }

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            RestClient restClient = new RestClient();
                            // The event-type number is sent to the server as its decimal string,
                            // for example 4 becomes "4".
                            await restClient.setNewNotifications<Message>(constant.accountID, constant.userID, typeChat.ToString());
                        });

                        constant.MessageView = select.TitleChat;

                        data.UpdateViewMessageTN(typeChat);

                    }

                    // Unread totals come from the per-type table, so the menu colour here reflects
                    // only the per-type notifications.
                    List<ListNotiTNTable> listNotifi = data.QueryNotifiTN();
                    for (int i = 0; i < listNotifi.Count; i++)
                    {
                        count = count + listNotifi[i].Count;
                    }
                }

                if (count > 0)
                {
                    ListMenuItem listMenuItem = new ListMenuItem();
                    listMenuItem.refreshList("Red");
                }
                else
                {
                    ListMenuItem listMenuItem = new ListMenuItem();
                    listMenuItem.refreshList("White");

                }

                await Navigation.PushAsync(new ShowNotify { Title = select.TitleChat });
            }
        }
    }
}
