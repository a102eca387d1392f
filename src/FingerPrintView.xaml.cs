/*
 * Startup page that unlocks a saved session with the device fingerprint reader. The constructor
 * repeats AutoLogin's push-client, connectivity and notification-handler setup, then calls start,
 * which shows the fingerprint prompt and either runs Entrar on success or replaces this page with
 * PINLogin. Entrar loads the stored login row into the shared constant fields and checks the token
 * with the server. A known token opens Menu. An unknown one rewrites the login row with IsLogin
 * "False", resets the config row, clears the message tables, drops the device key and token on the
 * server and opens Login. addMessage merges new server messages into local storage the same way
 * AutoLogin's handler does.
 */
using CalviNix.Model;
using Calvinix.Interface;
using Com.OneSignal.Abstractions;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.Vibrate;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calvinix
{
    public class FingerPrintView : ContentPage
    {
        /// <summary>
        /// id is set by IdsAvailable. This class writes connectivity to constant.isConnect, not to
        /// isConnect.
        /// </summary>
        public static string id;
        public static bool isConnect;
        public FingerPrintView()
        {
            BackgroundImage = "Scc.png";

            // Built and stored in LocalNotify.notifi before the handlers below are attached to
            // that instance.
            LocalNotify.notifi = Com.OneSignal.OneSignal.Current
            .StartInit("YOUR_ONESIGNAL_APP_ID");
            LocalNotify.notifi.InFocusDisplaying(OSInFocusDisplayOption.Notification)
            .EndInit();
            LocalNotify.vibrate = Plugin.Vibrate.CrossVibrate.Current;
            var connect = CrossConnectivity.Current;
            constant.isConnect = connect.IsConnected;
            constant.initLogin = false;
            connect.ConnectivityChanged += Connect_ConnectivityChanged;
            LocalNotify.notifi.HandleNotificationOpened(new NotificationOpened((OSNotificationOpenedResult notificacion) =>
            {
                OpenNotifi(notificacion);
            }));
            LocalNotify.notifi.HandleNotificationReceived(new NotificationReceived((OSNotification notification) =>
            {
                addMessage(notification);

            }));

            // start is async void, so the constructor returns while the fingerprint prompt is
            // still pending; unlike AutoLogin, no connectivity check comes before it.
            start();

            
        }

        private async void start()
        {

            // The true argument is the plugin's allowAlternativeAuthentication flag.
            var availability = await CrossFingerprint.Current.IsAvailableAsync(true);

            if (availability)
            {
                var request = new AuthenticationRequestConfiguration(
                    "Acceder",
                    "Por favor coloque el dedo sobre el lector de huella.");

                var result =
                    await CrossFingerprint.Current.AuthenticateAsync(request);

                // When authentication fails, this page is replaced with the PIN login.
                if (result.Authenticated)
                {
                    Entrar();
                }

                else
                {

                    await DisplayAlert("Mensaje", "Error autenticando", "Ok");
                    // Inserting PINLogin below this page and then popping leaves PINLogin in this
                    // page's place, so back navigation does not return to the fingerprint prompt.
                    Navigation.InsertPageBefore(new PINLogin() { BackgroundColor = Color.Black }, this);
                    await Navigation.PopAsync();
                }
            }
            else
            {
                // Without an available reader, the same swap to PINLogin happens after the alert.
                await DisplayAlert("Mensaje", "no tiene acceso a la huella", "Ok");
                Navigation.InsertPageBefore(new PINLogin() { BackgroundColor = Color.Black }, this);
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Mirrors every connectivity change into the shared constant.isConnect flag.
        /// </summary>
        private void Connect_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            constant.isConnect = e.IsConnected;
        }

        /// <summary>
        /// Records in the shared flag that a notification was opened; the result passed in is not
        /// read.
        /// </summary>
        private void OpenNotifi(OSNotificationOpenedResult notificacion)
        {
            constant.open_notif = true;
        }

        /// <summary>
        /// Same merge as AutoLogin.addMessage. On a pool task it fetches messages since
        /// ConfigTableModel.lastTimeNotifi, skips those whose body matches a stored message, counts
        /// and badges the unread ones (viewState "0"), stores the rest, updates the open chat on
        /// the UI thread and recolours the menu.
        /// </summary>
        private void addMessage(OSNotification notification)
        {

            Task.Run(async () =>
            {
                long timeLast = 0;

                var restClient = new RestClient();

                notif notificacion = await restClient.getNewNotificationsForTime<notif>
                (
                    constant.accountID, 
                    constant.userID, 
                    timeTools.ConvertToUnixTimestamp(ConfigTableModel.lastTimeNotifi).ToString()
                );

                int notifi = 0;

                if (notificacion != null)
                {
                    List<Message> messages = notificacion.message;

                    if (messages != null)
                    {


                        using (LocalCrudCnn data = new LocalCrudCnn())
                        {
                            // Read once before the loop, so duplicates are checked only against
                            // rows stored before this fetch.
                            List<ListMessageTable> messageList = data.getListMessage();

                            // The largest creationTime wins; for example, "100" then "250" gives
                            // timeLast 250, which becomes the start of the next fetch.
                            for (int i = messages.Count - 1; i >= 0; i--)
                            {
                                if (long.Parse(messages[i].creationTime) > timeLast)
                                {
                                    timeLast = long.Parse(messages[i].creationTime);
                                }
                                bool agregar = true;
                                for (int j = 0; j < messageList.Count; j++)
                                {
                                    if (messages[i].body.Equals(messageList[j].MessageText))
                                    {
                                        agregar = false;
                                    }
                                }
                                if (agregar)
                                {
                                    if(messages[i].viewState == "0")
                                    {
                                        notifi++;
                                    }
                                    new RefreshList().addBadges(constant.getDeviceDescription(messages[i].vehiculo), messages[i].phoneNumber, messages[i].viewState);
                                    ListMessageTable notify = new ListMessageTable()
                                    {
                                        IdNotifi = constant.getDeviceDescription(messages[i].vehiculo),
                                        MessageText = messages[i].body,
                                        Type = new RefreshList().getTypeEvent(messages[i].body),
                                        IsIncoming = (messages[i].viewState == "0" ? true : false),
                                        TimeMessage = int.Parse(messages[i].creationTime),
                                        Origin = "MapShow.cs",
                                        NumberNotifi = messages[i].phoneNumber,
                                    };
                                    if (messages[i].viewState == "0")
                                    {
                                        new RefreshList().addBadgesTN(notify.Type, 1);
                                    }

                                    data.InsertMessageListNotify(notify);
                                    if (messages[i].vehiculo.Equals(constant.MessageView))
                                    {
                                        MessageViewModel item = new MessageViewModel()
                                        {
                                            Title = constant.getDeviceDescription(messages[i].vehiculo),
                                            IsIncoming = (messages[i].viewState == "0" ? true : false),
                                            Text = messages[i].body,
                                            NumberNotifi = messages[i].phoneNumber,
                                        };
                                        // Inserted at index 0 on the UI thread, since this code
                                        // runs on the pool task.
                                        Device.BeginInvokeOnMainThread(() => MessageListNotify.MessageList.Insert(0, item));
                                    }
                                    // After the first unread message is added, the colour stays
                                    // Red for the rest of this fetch.
                                    if (notifi > 0)
                                    {
                                        new ListMenuItem().refreshList("Red");
                                    }
                                    else
                                    {
                                        new ListMenuItem().refreshList("White");
                                    }

                                }
                            }
                            // When the message list is empty, timeLast stays 0 and the saved time
                            // is kept.
                            if (timeLast > 0)
                            {
                                ConfigTableModel.lastTimeNotifi = timeTools.ConvertFromUnixTimestamp(timeLast);
                            }
                        }
                    }
                    
                }

            });

        }

        /// <summary>
        /// Stores the received user id in the static id field; pushToken is ignored.
        /// </summary>
        private void IdsAvailable(string userID, string pushToken)
        {
            id = userID;

        }

        /// <summary>
        /// Same password recheck as AutoLogin.func_value_password, but it calls this page's own
        /// Entrar when the server value equals the stored Pass. Requires a stored login row at
        /// index 0.
        /// </summary>
        public async void func_value_password()
        {
            var restClient = new RestClient();

            using (LocalCrudCnn data = new LocalCrudCnn())
            {
                List<LoginDataTable> datos = data.QueryLoginData();
                var valor = await restClient.value_password<string>(datos[0].Account, datos[0].UserID);
                if (valor!=null)
                {
                    if (!valor.Equals(datos[0].Pass))
                    {
                        data.DelLoginDataTable();
                        data.DelConfigTable();
                        data.DelMessageAll();
                        data.delTableNotifi();
                        data.delTableNotifiTN();
                        data.DeleteNotesRenovacion();
                        data.DelReleaseDataTable();
                        data.delTableNotifi();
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

        /// <summary>
        /// Requires a stored login row at index 0. It loads that row into the shared constant
        /// fields and then asks the server about the token; a null reply leaves the page as it is.
        /// </summary>
        private async void Entrar()
        {
            using (LocalCrudCnn data = new LocalCrudCnn())
            {

                var query = data.QueryLoginData();
                constant.id = query[0].ID;
                constant.userID = query[0].UserID;
                constant.accountID = query[0].Account;
                constant.mail = query[0].Mail;
                constant.pass = query[0].Pass;
                constant.token = query[0].Token;
                constant.IsUserLoggdIn = true;
                constant.mapCharged = false;
                constant.PositionVisible = false;
            }



            var restClient = new RestClient();

            tkValue tokenCheck = await restClient.tokenValue<tkValue>(constant.token);
            if (tokenCheck!=null)
            {
                // msg "found" means the server still knows the token, so Menu becomes the root in
                // this page's place.
                if (tokenCheck.msg == "found")
                {
                    Device.BeginInvokeOnMainThread(() => {
                        Navigation.InsertPageBefore(new Menu(), this);
                        Navigation.PopToRootAsync(true);
                    });
                }
                else
                {
                    // The rewritten login row keeps Account, Mail, Pass and IdRow, sets IsLogin to
                    // "False", and leaves unlisted fields at their defaults. On the next AutoLogin
                    // start, that value sends AutoLogin.Entrar into its forced-logout branch.
                    using (LocalCrudCnn data = new LocalCrudCnn())
                    {
                        var login = data.QueryLoginData();
                        LoginDataTable query = new LoginDataTable()
                        {
                            Account = login[0].Account,
                            Mail = login[0].Mail,
                            Pass = login[0].Pass,
                            IsLogin = "False",
                            IdRow = login[0].IdRow,
                        };
                        // Resets the config row to fixed values, with LastFecha set to today's
                        // date formatted as yyyy/MM/dd.
                        ConfigTable configuracion = new ConfigTable()
                        {
                            AccountID = "",
                            AutoLogin = "False",
                            Pin = 1234,
                            LoginPin = "False",
                            Last = "grupo",
                            LastFecha = DateTime.Now.ToString("yyyy/MM/dd"),
                            CantEvent = 100,
                            SecondsRefresh = 60,
                            AsceDesce = 0,
                            OrderMode = 0,
                            ShowMessage = true,
                        };

                        // Each delete runs before its insert, so the login and config tables end
                        // up with the rows built above.
                        data.DelLoginDataTable();
                        data.InsertLoginData(query);
                        data.DelConfigTable();
                        data.InsertConfigTable(configuracion);
                        data.DelMessageAll();
                        data.delTableNotifi();
                        data.delTableNotifiTN();

                    }
                    // constant.id and constant.token were loaded before the rewrite, so the server
                    // calls drop the key and token of the session being ended.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        constant.IsUserLoggdIn = false;

                        var restClient2 = new RestClient();

                        delKey keyReply = await restClient2.delKey<delKey>(constant.id);

                        delKey tokenReply = await restClient2.delToken<delKey>(constant.token);

                        Navigation.InsertPageBefore(new Login(), this);
                        await Navigation.PopToRootAsync(false);
                    });
                }
            }
        }
    }
}
