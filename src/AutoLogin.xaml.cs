/*
 * Startup page that restores a saved session without asking for credentials. The constructor sets
 * up the push-notification client and connectivity tracking, then, when online, calls Entrar.
 * Entrar rebuilds the local notification categories through newViewState and addNewItemListTN,
 * copies the stored login row into the shared constant fields, and then either opens Menu or
 * clears local data, asks the server to drop the device key and token, and opens Login. Incoming
 * pushes go to addMessage, which pulls the messages newer than ConfigTableModel.lastTimeNotifi
 * from the server and stores the ones not already saved. State reaches the rest of the app through
 * static members of constant, LocalNotify and ConfigTableModel rather than through parameters.
 */
using System.Threading.Tasks;
using System;
using CalviNix.Model;
using Xamarin.Forms;
using Com.OneSignal.Abstractions;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Calvinix.Interface;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Calvinix
{
    public class AutoLogin : ContentPage
    {
        /// <summary>
        /// Set by IdsAvailable to the user id it receives; this is separate from constant.id, which
        /// Entrar loads from the stored login row.
        /// </summary>
        public static string id;
        public static bool push;
        /// <summary>
        /// Holds the stored login row's IsLogin text. Entrar compares it case-sensitively to
        /// "False", so any other value, including "false", takes the token-check path.
        /// </summary>
        public static string validacion;
        public AutoLogin()
        {

            this.BackgroundColor = Color.Black;

            // The push client is built and stored in the shared LocalNotify.notifi first, because
            // the opened and received handlers below are attached to that stored instance.
            LocalNotify.notifi = Com.OneSignal.OneSignal.Current
            .StartInit("YOUR_ONESIGNAL_APP_ID");
            LocalNotify.notifi.InFocusDisplaying(OSInFocusDisplayOption.Notification)
            .EndInit();
            LocalNotify.vibrate = Plugin.Vibrate.CrossVibrate.Current;
            var connect = CrossConnectivity.Current;
            // Connectivity is sampled once here and then kept current by
            // Connect_ConnectivityChanged; the branch at the end of the constructor uses only this
            // first sample.
            constant.isConnect = connect.IsConnected;
            constant.initLogin = false;
            connect.ConnectivityChanged += Connect_ConnectivityChanged;
            // Opening a notification only raises constant.open_notif, while receiving one starts a
            // server fetch in addMessage.
            LocalNotify.notifi.HandleNotificationOpened(new NotificationOpened((OSNotificationOpenedResult notificacion) => {
                OpenNotifi(notificacion);
            }));
            LocalNotify.notifi.HandleNotificationReceived(new NotificationReceived((OSNotification notification) =>
            {
                addMessage(notification);

            }));

            // Entrar is async void, so the constructor returns before its database and network
            // work finishes. When connectivity later returns, Connect_ConnectivityChanged only
            // updates the flag and does not call Entrar.
            if (constant.isConnect)
            {
                Entrar();
            }
            else
            {
                DisplayAlert("Alerta", "Verifique su connecion a internet", "OK");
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
        /// Reads the login table and the config table at index 0, so each must hold at least one
        /// row; an empty list makes the indexer throw ArgumentOutOfRangeException. newViewState
        /// runs first, so the notification categories are rebuilt before the session decision. The
        /// outcome is a page change: Menu when the server still knows the token, or Login after a
        /// local wipe when the row says IsLogin "False" or the token is not found.
        /// </summary>
        public async void Entrar()
        {
            using (LocalCrudCnn data = new LocalCrudCnn())
            {
                newViewState();
                // Strips the dots from the platform version string before parsing, so a string
                // such as "1.2.3" becomes 123; any part that is not a digit makes int.Parse throw.
                int versionInt = int.Parse(DependencyService.Get<IgetVersion>().GetVersion().Replace(".", ""));
                List<LoginDataTable> query = data.QueryLoginData();

                // Copies the stored credentials into the static constant fields that the server
                // calls below and other pages read.
                constant.id = query[0].ID;
                constant.userID = query[0].UserID;
                constant.accountID = query[0].Account;
                constant.mail = query[0].Mail;
                constant.pass = query[0].Pass;
                constant.token = query[0].Token;
                constant.IsUserLoggdIn = true;
                constant.mapCharged = false;

                constant.PositionVisible = false;

                

                // Captured here so the decision after the using blocks can still use it once the
                // connection is disposed.
                validacion = query[0].IsLogin;

                using (LocalCrudCnn datas = new LocalCrudCnn())
                {
                    List<ConfigTable> queryConfig = datas.QueryConfigTable();

                    // When the saved last-selection text is shorter than 4 characters, it is reset
                    // to "grupo" for this account; a value of "abc" (length 3) would be replaced,
                    // while "grupo" (length 5) is kept.
                    if (queryConfig[0].Last.Length < 4)
                    {
                        data.SetVehicleQueryConfigTable("grupo",query[0].Account);
                    }
                    
                }
            }
            
            // The comparison is exact text, matching the "False" that FingerPrintView.Entrar
            // writes when the server does not find the token.
            if (validacion.Equals("False"))
            {
                await DisplayAlert("ERROR", "Tiene que aceptar el cambio de alertas", "OK");
                // Runs the same delete calls as the token-failure path below; the result of the
                // leading QueryLoginData call is not used.
                using (LocalCrudCnn data = new LocalCrudCnn())
                {
                    data.QueryLoginData();
                    data.DelLoginDataTable();
                    data.DelConfigTable();
                    data.DelMessageAll();
                    data.delTableNotifi();
                    data.delTableNotifiTN();
                    data.DeleteNotesRenovacion();
                    data.DelReleaseDataTable();
                    
                    

                }
                // The logout requests and the page swap run on the UI thread. constant.id and
                // constant.token still hold the values loaded above, so the server is asked to
                // drop this session's key and token after the local rows are already gone.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    constant.IsUserLoggdIn = false;

                    var restClient = new RestClient();

                    delKey keyReply = await restClient.delKey<delKey>(constant.id);

                    delKey tokenReply = await restClient.delToken<delKey>(constant.token);

                    // With this page at the bottom of the stack, inserting Login before it makes
                    // Login the root, so PopToRootAsync leaves only Login and back navigation
                    // cannot return here.
                    Navigation.InsertPageBefore(new Login(), this);
                    await Navigation.PopToRootAsync(false);
                });
            }
            else
            {
                var restClient = new RestClient();

                // The server's reply for the stored token decides the path: msg "found" opens
                // Menu, any other msg logs out, and a null reply matches neither branch, so this
                // page stays shown.
                tkValue tokenCheck = await restClient.tokenValue<tkValue>(constant.token);

                if (tokenCheck!=null)
                {
                    if (tokenCheck.msg == "found")
                    {
                        // Navigation is sent to the UI thread because Entrar resumes after awaits;
                        // PopToRootAsync is not awaited inside this lambda.
                        Device.BeginInvokeOnMainThread(() => {
                            Navigation.InsertPageBefore(new Menu(), this);
                            Navigation.PopToRootAsync(true);
                        });
                    }
                    else
                    {
                        await DisplayAlert("ERROR", "No tiene un Token Registrado, o se ha cambiado la contraseña.", "OK");
                        using (LocalCrudCnn data = new LocalCrudCnn())
                        {
                            data.QueryLoginData();
                            data.DelLoginDataTable();
                            data.DelConfigTable();
                            data.DelMessageAll();
                            data.delTableNotifi();
                            data.delTableNotifiTN();
                            data.DeleteNotesRenovacion();
                            data.DelReleaseDataTable();
                        }
                        // Same logout sequence as the IsLogin "False" branch: drop the key and
                        // token on the server, then make Login the root.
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
        /// <summary>
        /// Asks the server for the password of the stored account and user and compares it with the
        /// saved Pass. A different value clears the local session tables and opens Login, an equal
        /// value runs Entrar, and a null reply does nothing. Requires a stored login row at index
        /// 0.
        /// </summary>
        public async void func_value_password()
        {
            var restClient = new RestClient();

            using (LocalCrudCnn data = new LocalCrudCnn())
            {
                List<LoginDataTable> datos = data.QueryLoginData();
                var valor = await restClient.value_password<string>(datos[0].Account, datos[0].UserID);
                if (valor != null) {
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
        /// Records in the shared flag that a notification was opened; the result passed in is not
        /// read.
        /// </summary>
        private void OpenNotifi(OSNotificationOpenedResult notificacion)
        {
            constant.open_notif = true;
        }

        /// <summary>
        /// Runs on a thread-pool task so the push callback returns at once. The incoming
        /// notification's own content is not read; instead, every message the server holds for this
        /// account and user since ConfigTableModel.lastTimeNotifi is fetched and merged into local
        /// storage.
        /// </summary>
        private void addMessage(OSNotification notification)
        {

            Task.Run(async () =>
                    {
                        long timeLast = 0;

                        var restClient = new RestClient();

                        // The saved last time is sent as a Unix timestamp string. After the loop,
                        // the newest creationTime received becomes the next starting point.
                        notif notificacion = await restClient.getNewNotificationsForTime<notif>(constant.accountID, constant.userID, timeTools.ConvertToUnixTimestamp(ConfigTableModel.lastTimeNotifi).ToString());

                        int notifi = 0;

                        if (notificacion != null)
                        {
                            List<Message> messages = notificacion.message;

                            if (messages != null)
                            {


                                using (LocalCrudCnn data = new LocalCrudCnn())
                                {
                                    // Stored messages are read once before the loop, so the
                                    // duplicate test compares only against rows that existed
                                    // before this fetch.
                                    List<ListMessageTable> messageList = data.getListMessage();

                                    // Walks the reply from last to first while tracking the
                                    // largest creationTime; for example, times "100", "250" and
                                    // "180" leave timeLast at 250 whatever their order.
                                    for (int i = messages.Count - 1; i >= 0; i--)
                                    {
                                        if (long.Parse(messages[i].creationTime) > timeLast)
                                        {
                                            timeLast = long.Parse(messages[i].creationTime);
                                        }
                                        bool agregar = true;
                                        for (int j = 0; j < messageList.Count; j++)
                                        {
                                            // A message counts as already stored when its body
                                            // text equals any stored MessageText; vehicle and time
                                            // are not compared.
                                            if (messages[i].body.Equals(messageList[j].MessageText))
                                            {
                                                agregar = false;
                                            }
                                        }
                                        if (agregar)
                                        {
                                            // viewState "0" marks an unread message: it adds to
                                            // notifi, is stored with IsIncoming true, and adds one
                                            // to the badge of its event type.
                                            if (messages[i].viewState.Equals("0"))
                                            {
                                                notifi++;
                                            }
                                            // Badges are updated per device description and phone
                                            // number before the row is inserted.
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
                                            if (messages[i].viewState.Equals("0"))
                                            {
                                                new RefreshList().addBadgesTN(notify.Type, 1);
                                            }

                                            data.InsertMessageListNotify(notify);
                                            // Only messages for the vehicle whose chat is open
                                            // (constant.MessageView) go into the visible list.
                                            // Each is inserted at index 0 so the newest appears on
                                            // top, on the UI thread because this code runs on the
                                            // task.
                                            if (messages[i].vehiculo.Equals(constant.MessageView))
                                            {
                                                MessageViewModel item = new MessageViewModel() {
                                                    Title = constant.getDeviceDescription(messages[i].vehiculo),
                                                    IsIncoming = (messages[i].viewState == "0" ? true : false),
                                                    Text = messages[i].body,
                                                    NumberNotifi = messages[i].phoneNumber,
                                                };
                                                Device.BeginInvokeOnMainThread(() => MessageListNotify.MessageList.Insert(0, item));
                                            }
                                            // The menu colour is refreshed after each new message
                                            // using the unread count so far. Once any unread
                                            // message has been added, later ones in the same fetch
                                            // keep the colour Red.
                                            if(notifi > 0)
                                            {
                                                new ListMenuItem().refreshList("Red");
                                            }
                                            else
                                            {
                                                new ListMenuItem().refreshList("White");
                                            }
                                            
                                        }
                                    }
                                    // When the reply holds no messages, timeLast stays 0 and the
                                    // saved time is kept.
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
        /// Rebuilds the stored messages and their category list. It reads all messages, deletes
        /// them, and reinserts each one with Type recomputed from its text by getTypeEvent. The
        /// read must come before DelMessageAll, or nothing would be left to reinsert. The category
        /// table is cleared first and then refilled with one fixed entry for each event type 0 to 9
        /// that occurs; types outside that range get no entry.
        /// </summary>
        public void newViewState()
        {
            using (LocalCrudCnn data = new LocalCrudCnn())
            {
                data.delTableNotifiTN();
                List<ListMessageTable> messageList = data.getListMessage();
                data.DelMessageAll();
                if (messageList.Count > 0)
                {
                    for (int i = 0; i < messageList.Count; i++)
                    {
                        ListMessageTable listMessage = new ListMessageTable();
                        listMessage.IdNotifi = messageList[i].IdNotifi;
                        listMessage.IsIncoming = messageList[i].IsIncoming;
                        listMessage.MessageText = messageList[i].MessageText;
                        listMessage.Origin = messageList[i].Origin;
                        listMessage.TimeMessage = messageList[i].TimeMessage;
                        listMessage.Type = new RefreshList().getTypeEvent(messageList[i].MessageText);
                        listMessage.NumberNotifi = messageList[i].NumberNotifi;
                        listMessage.UniqueId = messageList[i].UniqueId;
                        data.InsertMessageListNotify(listMessage);

                        // Each type adds a category row with Badges "false" and Count 0.
                        // addNewItemListTN skips titles already present, so many messages of one
                        // type yield a single row.
                        if (listMessage.Type == 0)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Encendido/Apago de Vehiculo",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Eventos de ignicion de sus vehiculos",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 1)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Bloqueo/Desbloqueo de Motor",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Eventos de bloqueo o desbloqueo de ignicion",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 2)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Cerradura/Apertura de Puertas",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Eventos de Comandos para aperturar o cerrar puerta",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 3)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Llegada/Salida de Geozona",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Evento de llegada o salida de una Zona especifica ya marcada",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 4)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Boton Panico",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Eventos de alerta emergente",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 5)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Exceso de velocidad",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Evento cuando un vehiculo sobre pasa la velocidad maxima permitida",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 6)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Bateria Baja",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Evento cuando el dispositivo tiene un nivel de bateria bajo",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 7)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Poder Cortado",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Evento generado cuando se desconecta el dispositivo o la bateria del vehiculo",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 8)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Notificar",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Evento que retorna el dispositivo con su ubicacion al llamar al dispositivo",
                            };
                            addNewItemListTN(notiTN);
                        }
                        if (listMessage.Type == 9)
                        {
                            ListNotiTNTable notiTN = new ListNotiTNTable()
                            {
                                TitleChat = "Avisos Generales",
                                Badges = "false",
                                Count = 0,
                                PhoneNumber = "Avisos generales o alertas por inicio de sesion",
                            };
                            addNewItemListTN(notiTN);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Inserts the category only when no stored row has the same TitleChat, matched exactly and
        /// case-sensitively. For example, a second type-4 message finds "Boton Panico" already
        /// present and adds nothing. It opens its own connection, separate from the one
        /// newViewState holds.
        /// </summary>
        public void addNewItemListTN(ListNotiTNTable model)
        {
            using (LocalCrudCnn data = new LocalCrudCnn())
            {
                List<ListNotiTNTable> dataN = data.QueryNotifiTN();

                bool agregar = true;

                for (int o = 0; o < dataN.Count; o++)
                {
                    if (dataN[o].TitleChat.Equals(model.TitleChat))
                    {
                        agregar = false;
                    }
                }

                if (agregar)
                {
                    data.addNewItemListTN(model);
                }
            }
        }
    }
}
