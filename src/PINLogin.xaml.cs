/*
 * Gates entry to the app behind a four-digit PIN checked against the locally stored configuration,
 * and sets up push notifications and connectivity tracking when the page is built. Digit buttons
 * append to the PINCode entry, whose text-changed handler compares a complete code with the stored
 * PIN. On a match, it loads the saved login row into the shared constant fields and replaces this
 * page with the menu. A received push notification starts a background fetch of messages newer
 * than the last recorded time, which are de-duplicated by text, stored, badged and added to the
 * open message list. Connectivity changes and opened notifications are recorded only as flags on
 * the shared constant class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Calvinix.Interface;
using Calvinix;
using CalviNix.Model;
using Xamarin.Forms;
using Plugin.Vibrate.Abstractions;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PINLogin : ContentPage
    {

        /// <summary>
        /// Receives the OneSignal user ID when IdsAvailable runs.
        /// </summary>
        public static string id;
        public static bool isConnect;

        public PINLogin()
        {
            InitializeComponent();

            // The OneSignal builder is kept in LocalNotify so other code reaches the same
            // instance; InFocusDisplaying makes notifications that arrive while the app is open
            // still appear as system notifications, and EndInit completes the setup.
            LocalNotify.notifi = OneSignal.Current.StartInit("ONESIGNAL_APP_ID");
            LocalNotify.notifi.InFocusDisplaying(OSInFocusDisplayOption.Notification).EndInit();
            LocalNotify.vibrate = Plugin.Vibrate.CrossVibrate.Current;

            IConnectivity connect = CrossConnectivity.Current;

            // The current state is read once here so constant.isConnect is correct before the
            // first change event arrives; the handler subscribed below keeps it up to date.
            constant.isConnect = connect.IsConnected;
            constant.initLogin = false;

            connect.ConnectivityChanged += Connect_ConnectivityChanged;

            // Opening a notification only sets a flag, while receiving one starts the fetch in
            // addMessage; neither handler touches the PIN entry.
            LocalNotify.notifi.HandleNotificationOpened((notificacion) =>
            {
                OpenNotifi(notificacion);
            });

            LocalNotify.notifi.HandleNotificationReceived((notification) =>
            {
                addMessage(notification);
            });

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void Connect_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            constant.isConnect = e.IsConnected;
        }

        private void OpenNotifi(OSNotificationOpenedResult notificacion)
        {
            // Only the flag is set; the notification payload is not read here.
            constant.open_notif = true;
        }

        private void addMessage(OSNotification notification) 
        {

            // The work runs on the thread pool and the method returns before the fetch finishes,
            // so the list insert inside is marshalled with BeginInvokeOnMainThread.
            Task.Run(async () => {

                // Holds the largest creationTime seen in this batch, counting messages later
                // skipped as duplicates, and becomes the new lastTimeNotifi at the end.
                long timeLast = 0;

                RestClient client = new RestClient();

                // Asks the server only for notifications after the stored lastTimeNotifi, sent as
                // a Unix timestamp string for the current account and user.
                notif listNotification = await client.getNewNotificationsForTime<notif>(constant.accountID, constant.userID, timeTools.ConvertToUnixTimestamp(ConfigTableModel.lastTimeNotifi).ToString());

                // Counts new unread messages (viewState "0") so far in this batch; it never
                // decreases, so once one unread message is added the menu stays red for the rest
                // of the loop.
                int cant = 0;

                if (listNotification != null)
                {
                    if (listNotification.message != null)
                    {
                        using (LocalCrudCnn connection = new LocalCrudCnn())
                        {
                            // Stored messages are loaded once before the loop, so each duplicate
                            // check compares against the table as it was before this batch.
                            List<ListMessageTable> listMessageTable = connection.getListMessage();

                            // Walks the list from last to first. Example: creationTimes 100, 250
                            // and 180 leave timeLast at 250 in any order.
                            for (int i = listNotification.message.Count - 1; i >= 0; i--)
                            {
                                if (long.Parse(listNotification.message[i].creationTime) > timeLast)
                                {
                                    timeLast = long.Parse(listNotification.message[i].creationTime);
                                }

                                bool add = true;

                                // A message counts as already stored when its body equals any
                                // stored MessageText; vehicle, phone number and time are not
                                // compared.
                                for (int j = 0; j < listMessageTable.Count; j++)
                                {
                                    if (listNotification.message[i].body.Equals(listMessageTable[j].MessageText))
                                    {
                                        add = false;
                                    }
                                }

                                if (add)
                                {

                                    if (listNotification.message[i].viewState == "0")
                                    {
                                        cant++;
                                    }

                                    // Badges keyed by device description and phone number are
                                    // added for every new message, read or not, while the per-type
                                    // badge below is bumped only for unread ones.
                                    new RefreshList().addBadges(constant.getDeviceDescription(listNotification.message[i].vehiculo), listNotification.message[i].phoneNumber, listNotification.message[i].viewState);

                                    ListMessageTable notify = new ListMessageTable
                                    {
                                        IdNotifi = constant.getDeviceDescription(listNotification.message[i].vehiculo),
                                        MessageText = listNotification.message[i].body,
                                        Type = new RefreshList().getTypeEvent(listNotification.message[i].body),
                                        IsIncoming = listNotification.message[i].viewState == "0" ? true : false,
                                        TimeMessage = int.Parse(listNotification.message[i].creationTime),
                                        Origin = "MapShow.cs",
                                        NumberNotifi = listNotification.message[i].phoneNumber
                                    };

                                    if (listNotification.message[i].viewState == "0")
                                    {
                                        new RefreshList().addBadgesTN(notify.Type, 1);
                                    }

                                    connection.InsertMessageListNotify(notify);

                                    //refresh listmessage si el vehiculo que esta chequeando es el mismo que llega la notifi
                                    if (listNotification.message[i].vehiculo.Equals(constant.MessageView))
                                    {
                                        // Only a message whose vehiculo equals
                                        // constant.MessageView, the conversation currently shown,
                                        // is inserted at index 0 of the shared list, so it appears
                                        // at the top.
                                        MessageViewModel item = new MessageViewModel
                                        {
                                            Title = constant.getDeviceDescription(listNotification.message[i].vehiculo),
                                            IsIncoming = listNotification.message[i].viewState == "0" ? true : false,
                                            Text = listNotification.message[i].body,
                                            NumberNotifi = listNotification.message[i].phoneNumber
                                        };
                                        Device.BeginInvokeOnMainThread(() => MessageListNotify.MessageList.Insert(0, item));
                                    }

                                    // The menu colour is refreshed after each new message from the
                                    // running count, ending red if any unread message was added.
                                    if (cant > 0)
                                    {
                                        new ListMenuItem().refreshList("Red");
                                    }
                                    else
                                    {
                                        new ListMenuItem().refreshList("White");
                                    }
                                }
                            }

                            // When the batch is empty or every creationTime is 0, the stored time
                            // is left as it was, so the next fetch uses the same window.
                            if (timeLast > 0)
                            {
                                ConfigTableModel.lastTimeNotifi = timeTools.ConvertFromUnixTimestamp(timeLast);
                            }
                        }
                    }
                }
            });

        }

        /**
         * Metodo encargado de setear la variable global con el valor del userID generado
         */
        private void IdsAvailable(string userID, string pushToken)
        {
            id = userID;
        }

        /**
         * Metodo encargado de cargar los datos de sesion y mostrar la vista principal
         */
        private async void Entrar()
        {
            // Copies the first stored login row into the shared constant fields; QueryLoginData
            // must return at least one row, since data[0] is read without a check.
            using (LocalCrudCnn connection = new LocalCrudCnn())
            {

                List<LoginDataTable> data = connection.QueryLoginData();

                constant.id = data[0].ID;
                constant.userID = data[0].UserID;
                constant.accountID = data[0].Account;
                constant.mail = data[0].Mail;
                constant.pass = data[0].Pass;
                constant.token = data[0].Token;

                constant.IsUserLoggdIn = true;
                constant.mapCharged = false;
                constant.PositionVisible = false;
            }

            // Inserting the menu below this page and then popping leaves Menu in this page's
            // place, so Back cannot return to the PIN screen.
            Navigation.InsertPageBefore(new Menu(), this);
            await Navigation.PopAsync();


        }

        /// <summary>
        /// Compares the password the server returns for the stored account and user with the
        /// locally saved one. A mismatch wipes the local login, config, message, notification,
        /// renewal-note and release tables and shows Login; a match runs Entrar; a null response
        /// leaves everything unchanged. A stored login row must exist, since datos[0] is read
        /// directly.
        /// </summary>
        public async void func_value_password() 
        {

            RestClient client = new RestClient();

            using (LocalCrudCnn cnn = new LocalCrudCnn())
            {
                var datos = cnn.QueryLoginData();

                var data = await client.value_password<string>(datos[0].Account, datos[0].UserID);

                if (data != null)
                {
                    if (!data.Equals(datos[0].Pass))
                    {
                        cnn.DelLoginDataTable();
                        cnn.DelConfigTable();
                        cnn.DelMessageAll();
                        cnn.delTableNotifi();
                        cnn.delTableNotifiTN();
                        cnn.DeleteNotesRenovacion();
                        cnn.DelReleaseDataTable();
                        cnn.delTableNotifi();

                        // Login is inserted below this page and the stack is popped to its root
                        // without animation, so the user starts a fresh sign-in.
                        Navigation.InsertPageBefore(new Login(), this);
                        await Navigation.PopToRootAsync(false);
                    }
                    else
                    {
                        Entrar();
                    }
                    
                }

            }
        }

        /**
         * Metodo encargado de validar el PIN insertado por el usuario y mostrar un mensaje de error si el mismo no es valido
         */
        private async void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The PIN is checked only at exactly four characters. Example: a stored Pin of 42 is
            // formatted with D4 as "0042", so the user must type 0, 0, 4, 2.
            if (e.NewTextValue.Length == 4)
            {

                // The entry stays disabled after a match and is re-enabled only on a wrong PIN;
                // when no config row exists it also stays disabled.
                PINCode.IsEnabled = false;

                using (LocalCrudCnn connection = new LocalCrudCnn())
                {
                    List<ConfigTable> data = connection.QueryConfigTable();

                    if (data != null && data.Count > 0)
                    {
                        if (PINCode.Text.Equals(data[0].Pin.ToString("D4")))
                        {
                            Entrar();
                        }
                        else
                        {
                            PINCode.IsEnabled = true;

                            await this.DisplayAlert("Error", "Numero PIN no valido", "Aceptar");
                            // Clearing the text raises TextChanged again with length 0, which
                            // matches neither branch, so nothing more happens.
                            PINCode.Text = "";
                        }
                    }
                }
                
            }
            else if (e.NewTextValue.Length > 4)
            {
                // Only the last character is dropped; setting Text raises TextChanged again with
                // four characters, so the trimmed code is checked once more.
                string texto = PINCode.Text;
                PINCode.Text = texto.Remove(texto.Length - 1);
            }
        }

        /// <summary>
        /// Each digit button appends its digit to PINCode; all checking happens in
        /// Entry_TextChanged.
        /// </summary>
        private void Uno_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "1";
        }

        private void Dos_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "2";
        }

        private void Tres_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "3";
        }

        private void Cuatro_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "4";
        }

        private void Sinco_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "5";
        }

        private void Seis_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "6";
        }

        private void Siete_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "7";
        }

        private void Ocho_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "8";
        }

        private void Nueve_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "9";
        }

        /// <summary>
        /// Zero is appended like the other digits, so the leading zeros of a D4-formatted PIN can
        /// be entered.
        /// </summary>
        private void Cero_Clicked(object sender, EventArgs e)
        {
            PINCode.Text += "0";
        }
    }
}
