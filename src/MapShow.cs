/*
 * Shows the account's vehicles on an embedded HTML map and keeps the notification badges, stored
 * messages and chat lists in step with the server. The constructor loads the stored chat lists and
 * starts requests for permissions and vehicles without waiting for them. When online, it then
 * loads the map and fetches notifications: the full set when constant.initLogin is set, otherwise
 * only those after ConfigTableModel.lastTimeNotifi. When the vehicle list arrives, loadmapconsult
 * clears and redraws the markers through JavaScript calls and refills the list used by the events
 * page. Results are kept in static fields and in constant, so other pages read what this page
 * fetched. Connectivity changes and received OneSignal notifications re-run these loaders.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Rg.Plugins.Popup.Services;
using Calvinix.Interface;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lottie.Forms;

using Com.OneSignal.Abstractions;
using Com.OneSignal;
using System.Net.Http.Headers;
using System.Net.Http;
using Plugin.Connectivity.Abstractions;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapShow : ContentPage
    {
        public Xamarin.Forms.Color BackColor { get; set; }
        public static string device;
        public static string StatusCode_desc;
        public static string Speed;
        public static string Altitude;
        public static string Odometer;
        public static string Address;
        public static DateTime lastFech;
        public static string rf;
        public static string rt;
        /// <summary>
        /// lat and lon are overwritten for each vehicle drawn in loadmapconsult, so after its loop
        /// they hold the last drawn vehicle's coordinates, which centerMap then uses.
        /// </summary>
        public static string lat;
        public static string lon;
        public static string lastlat;
        public static string lastlon;
        public static string userID;
        public static string accoundID;
        public static string pass;
        public static string imei;
        public static string descipcion;
        public static string fetch;
        public static string hour;
        public static string gps;
        public static string Heading_Desc;
        /// <summary>
        /// Set per marker in loadmapconsult; an empty Heading becomes "0" so the JavaScript call
        /// always gets a numeric argument.
        /// </summary>
        public static string heading;
        public static int count;
        /// <summary>
        /// Holds the most recent group-event response from loadmapconsult; being static, it
        /// outlives this page instance.
        /// </summary>
        public static List<DeviceListEvent> consultEvent;
        /// <summary>
        /// Assigned only when postVehicle gets a non-null list; Connect_ConnectivityChanged fetches
        /// vehicles again only while this is still null.
        /// </summary>
        public static List<DeviceList> DeviceList;
        public static List<EventData> consultData;
        public DeviceList name_vehicle;
        public static string imei_vehicle;
        public static string nameVehicleText;
        /// <summary>
        /// Filled by getPermissions; it keeps its previous value, null at first, when the response
        /// or its Acl is null.
        /// </summary>
        public static List<Acl> AclList;
        public static string typeDevice;
        public static string radius;
        public static string lat1, lon1, geozoneID,idkey;
        public static bool isRefresh;
        /// <summary>
        /// Initialized from LocalNotify.notifi when the type is first used; every constructed page
        /// registers its own received handler on it.
        /// </summary>
        public static XamarinBuilder OneSignal = LocalNotify.notifi;
        public static string control_km { get; set; }
        public static string control_manteminiento { get; set; }
        public static string vehiculos_notificacion { get; set; }
        public static string vehiculos_7 { get; set; }
        public static string vehiculos_30 { get; set; }
        public static string valida_opt { get; set; }
        /// <summary>
        /// The Connectivity plugin's shared instance; every constructed page adds its own handler
        /// to its ConnectivityChanged event.
        /// </summary>
        public static IConnectivity connect = Plugin.Connectivity.CrossConnectivity.Current;
        public IEnumerable<ConnectionType> ConnectionTypes { get; set; }

        /// <summary>
        /// state is stored in constant.mapCharged, which OnAppearing reads to decide whether this
        /// first appearance reloads the map. The static connect and OneSignal fields are
        /// assigned where they are declared, because both are dereferenced here.
        /// </summary>
        public MapShow(bool state)
        {
            InitializeComponent();

            // Labels are added in ascending order, 30 minutes first and then 1 to 12 hours, so
            // index 0 is the shortest period and index 12 the longest.
            TimePickerTemporal.Items.Add("30 Minutos");
            TimePickerTemporal.Items.Add("1 Hora");
            TimePickerTemporal.Items.Add("2 Horas");
            TimePickerTemporal.Items.Add("3 Horas");
            TimePickerTemporal.Items.Add("4 Horas");
            TimePickerTemporal.Items.Add("5 Horas");
            TimePickerTemporal.Items.Add("6 Horas");
            TimePickerTemporal.Items.Add("7 Horas");
            TimePickerTemporal.Items.Add("8 Horas");
            TimePickerTemporal.Items.Add("9 Horas");
            TimePickerTemporal.Items.Add("10 Horas");
            TimePickerTemporal.Items.Add("11 Horas");
            TimePickerTemporal.Items.Add("12 Horas");
            // Rebuilds the static chat lists from the local tables before anything on this page
            // adds badges to them.
            chargedDataNotifi();
            constant.mapCharged = state;

            int id = 0;

            // getPermissions is async void and is not awaited, so AclList may still be unset when
            // the constructor returns.
            getPermissions();
            chargedDataNotifi();
            // Runs synchronously against the local database and may make the release notes panel
            // visible before the page is shown.
            module_release();

            // The refresh button stays disabled while offline; only the connected branch below or
            // a later reconnect enables it.
            Actualizar.IsEnabled = false;
            if (id != 0)
                Navigation.PushAsync(new Notificaciones());

            if (constant.isConnect)
            {
                // Sets the map's HTML source first; postVehicle then fetches the vehicles and,
                // once they arrive, loadmapconsult draws the markers through webView.Eval.
                LoadMapAsync();

                postVehicle();

                // constant.initLogin chooses the full fetch, which stores every returned message,
                // over the fetch of only the messages newer than ConfigTableModel.lastTimeNotifi.
                if (constant.initLogin)
                {
                    getMessage(true);
                }
                else
                {
                    getMessageFromTime();
                }
                Actualizar.IsEnabled = true;
            }
            else
            {
                // The alert is not awaited, so the map is hidden and the offline message shown
                // immediately.
                DisplayAlert("Alerta", "No Tiene conexion a internet verifique.!", "Ok");
                webView.IsVisible = false;
                MessageAlert.IsVisible = true;
            }

            connect.ConnectivityChanged += Connect_ConnectivityChanged;

            // Each notification received through OneSignal triggers the time-based fetch, so only
            // messages after the stored last time are requested.
            OneSignal.HandleNotificationReceived(notification =>
            {
                getMessageFromTime();
            });
        }

        private void module_release()
        {
            // The version string has its dots removed and is parsed as one integer; for example
            // "1.2.3" becomes 123.
            string version = DependencyService.Get<IgetVersion>().GetVersion();
            int sum_version = int.Parse(version.Replace(".", ""));

            // When the computed number equals the fixed value, the release table is neither read
            // nor written.
            if (sum_version != 2038)
            {
                NotesReleaseTable inser = new NotesReleaseTable { Version = version, View_release = "False", AccountID = constant.accountID };
                using (LocalCrudCnn cnn = new LocalCrudCnn())
                {
                    // Only the first stored row is compared; a null result leaves everything
                    // unchanged.
                    List<NotesReleaseTable> data_release = cnn.QueryReleaseData();

                    if (data_release != null)
                    {
                        if (data_release.Count > 0)
                        {
                            int stored_version = int.Parse(data_release[0].Version.Replace(".", ""));

                            // Example: stored "1.2.3" gives 123 and installed "1.2.4" gives 124;
                            // with View_release still "False", the notes panel is shown.
                            if (sum_version > stored_version && data_release[0].View_release.Equals("False"))
                            {
                                notes_release_version.IsVisible = true;
                            }
                        }
                        else if (data_release.Count == 0)
                        {
                            // An empty table gets one row holding the installed version with
                            // View_release "False", so the notes appear only once a later version
                            // number exceeds it.
                            cnn.DelReleaseDataTable();
                            cnn.InsertReleaseData(inser);
                        }
                    }
                }
            }
        }

        private void View_Release(object sender, EventArgs e)
        {
            notes_release_version.IsVisible = false;
            string version = DependencyService.Get<IgetVersion>().GetVersion();
            using (LocalCrudCnn cnn = new LocalCrudCnn())
            {
                // Marks the stored row as viewed and records the installed version for this
                // account, so module_release shows the notes again only when the version number
                // rises.
                cnn.UpdateReleaseData("True", constant.accountID);
                cnn.UpdateReleaseDataVersion(version, constant.accountID);
            }
        }


        protected override void OnAppearing()
        {
            // After construction with state false, the first appearance only sets the flag,
            // because the constructor has already loaded the map; every later appearance reloads
            // it.
            if (constant.mapCharged)
            {
                if (constant.isConnect)
                {
                    LoadMapAsync();

                    // A one-shot timer: returning false stops it after the first run, so markers
                    // are redrawn once, two seconds after the HTML was reloaded.
                    Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                    {
                        ShowMessage("Actualizando...");
                        loadmapconsult();
                        return false;
                    });

                    using (LocalCrudCnn cnn = new LocalCrudCnn())
                    {
                        // Opens the notifications page only when the notificacionVista flag is set
                        // and the local store reports a message.
                        if (constant.notificacionVista && cnn.isThereMessage() == true)
                        {
                            Navigation.PushAsync(new Notificaciones());
                        }
                    }
                }
            }
            else
            {
                constant.mapCharged = true;
            }
        }

        private void Connect_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            // On reconnect the map HTML is reloaded, but vehicles are fetched, and markers drawn
            // through postVehicle, only if no vehicle list was ever received.
            if (e.IsConnected)
            {
                LoadMapAsync();
                if (DeviceList == null)
                {
                    postVehicle();
                }
                Actualizar.IsEnabled = true;
                constant.isConnect = true;
                webView.IsVisible = true;
                MessageAlert.IsVisible = false;

            }
            else
            {
                // Clears the shared connection flag so OnAppearing skips reloading until
                // connectivity returns.
                constant.isConnect = false;
                iHaveConnect();
                DependencyService.Get<IMessage>().ShortAlert("Error de conexion.");
            }
        }

        void getMessage(bool state)
        {
            try
            {

                // The whole fetch runs as an async lambda on the main thread, so the views it
                // touches can be updated directly between awaits.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Visible from the start of the fetch until the end of the lambda.
                    await_notify.IsVisible = true;
                    string devices = "";
                    string dev_num = "";
                    long timeLast = 0;


                    RestClient client = new RestClient();
                    // The group-event response supplies the device list used to build both the
                    // request list and the vehicle-number string.
                    Consult_event consult = await client.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);
                    if (consult != null)
                    {
                        int size = consult.DeviceList.Count;

                        // Example with devices A ("Car", number "555") and B ("Van", number
                        // "777"): devices becomes "A,B," followed by the fixed trailing id, and
                        // dev_num becomes "Car=555,Van=777," followed by the fixed trailing pair.
                        // A device with an empty number is still listed in devices but left out of
                        // dev_num.
                        if (consult.DeviceList.Count > 1)
                        {
                            for (int i = 0; i < consult.DeviceList.Count; i++)
                            {
                                if (i == consult.DeviceList.Count - 1)
                                {
                                    devices = devices + consult.DeviceList[i].Device + ",999999999999999";
                                    if (consult.DeviceList[i].NumberDev != "")
                                    {
                                        dev_num = dev_num + consult.DeviceList[i].Device_desc + "=" + consult.DeviceList[i].NumberDev + ",999999999999999=0900000000";
                                    }
                                    else
                                    {
                                        dev_num = dev_num + ",999999999999999=0900000000";
                                    }
                                }
                                else
                                {
                                    devices = devices + consult.DeviceList[i].Device + ",";
                                    if (consult.DeviceList[i].NumberDev != "")
                                    {
                                        dev_num = dev_num + consult.DeviceList[i].Device_desc + "=" + consult.DeviceList[i].NumberDev + ",";
                                    }
                                }
                            }
                        }
                        else if (consult.DeviceList.Count == 1)
                        {
                            devices = consult.DeviceList[0].Device + ",999999999999999";
                            if (consult.DeviceList[0].NumberDev != "")
                            {
                                dev_num = consult.DeviceList[0].Device_desc + "=" + consult.DeviceList[0].NumberDev + ",999999999999999=0900000000";
                            }
                        }
                    }


                    notif notification;
                    // Requests notifications for the listed devices; when the group-event call
                    // returned null, devices is still "".
                    notification = await client.getNewNotificationsTime<notif>(constant.accountID, constant.userID, devices);

                    int sum_plus = 0;

                    if (notification != null)
                    {
                        if (notification.message != null)
                        {
                            using (LocalCrudCnn cnn = new LocalCrudCnn())
                            {
                                // Runs before getListMessage, so the duplicate check below
                                // compares against the ids left after this call.
                                cnn.DelMessageAll();
                                List<ListMessageTable> list = cnn.getListMessage();

                                // Walks the messages from last to first; each match is inserted at
                                // index 0 of MessageList, so messages m0, m1, m2 end up as m0, m1,
                                // m2 in server order.
                                for (int i = notification.message.Count - 1; i >= 0; i--)
                                {
                                    // timeLast becomes the largest creationTime over all returned
                                    // messages, including those already stored.
                                    if (long.Parse(notification.message[i].creationTime) > timeLast)
                                    {
                                        timeLast = long.Parse(notification.message[i].creationTime);
                                    }

                                    // A message counts as new only if its id matches no stored
                                    // UniqueId; each message scans the whole stored list.
                                    bool sent = true;
                                    for (int j = 0; j < list.Count; j++)
                                    {
                                        if (notification.message[i].id.Equals(list[j].UniqueId))
                                        {
                                            sent = false;
                                        }
                                    }
                                    if (sent)
                                    {
                                        // viewState "0" marks a message as unread; only these
                                        // raise sum_plus and the per-type badge count.
                                        if (notification.message[i].viewState.Equals("0"))
                                        {
                                            sum_plus++;
                                        }


                                        new RefreshList().addBadges(constant.getDeviceDescription(notification.message[i].vehiculo),
                                            notification.message[i].phoneNumber, notification.message[i].viewState);

                                        ListMessageTable dataList = new ListMessageTable
                                        {
                                            UniqueId = notification.message[i].id,
                                            IdNotifi = constant.getDeviceDescription(notification.message[i].vehiculo),
                                            MessageText = notification.message[i].body,
                                            Type = new RefreshList().getTypeEvent(notification.message[i].body),
                                            IsIncoming = notification.message[i].viewState == "0" ? true : false,
                                            TimeMessage = int.Parse(notification.message[i].creationTime),
                                            Origin = "MapShow.cs",
                                            NumberNotifi = notification.message[i].phoneNumber
                                        };

                                        if (notification.message[i].viewState.Equals("0"))
                                        {
                                            // Raises the badge count of the type derived from the
                                            // message body by one for each new unread message.
                                            new RefreshList().addBadgesTN(dataList.Type, 1);
                                        }

                                        cnn.InsertMessageListNotify(dataList);

                                        // Only messages for the vehicle whose conversation is
                                        // open, constant.MessageView, go into the live message
                                        // list.
                                        if (notification.message[i].vehiculo.Equals(constant.MessageView))
                                        {
                                            MessageListNotify.MessageList.Insert(0, new MessageViewModel
                                            {
                                                Title = constant.getDeviceDescription(notification.message[i].vehiculo),
                                                IsIncoming = notification.message[i].viewState == "0" ? true : false,
                                                Text = notification.message[i].body,
                                                NumberNotifi = notification.message[i].phoneNumber
                                            });
                                        }


                                        // The menu colour is reapplied after each new message from
                                        // the running count, so once one unread message has been
                                        // seen it stays "Red". With no new messages it is left
                                        // unchanged.
                                        if (sum_plus > 0)
                                        {
                                            new ListMenuItem().refreshList("Red");
                                        }
                                        else
                                        {
                                            new ListMenuItem().refreshList("White");
                                        }
                                    }
                                }

                                // Assigned whenever the list is non-null; an empty list leaves
                                // timeLast at 0, and that value is what gets converted.
                                ConfigTableModel.lastTimeNotifi = timeTools.ConvertFromUnixTimestamp(timeLast);
                            }
                        }
                    }

                    // Runs even when either request returned null, in which case dev_num is "".
                    new RefreshList().loadVehiclesNotify(dev_num);
                                        

                    notif lastNotifi;
                    // The second response is only checked for null; the loop below walks the first
                    // response again and passes every message, stored or new, to addBadges.
                    lastNotifi = await client.getNewNotificationsTime<notif>(constant.accountID, constant.userID, devices);

                    if (lastNotifi != null && notification != null && notification.message != null)
                    {
                        if (notification.message != null)
                        {
                            using (LocalCrudCnn cnn = new LocalCrudCnn())
                            {

                                for (int i = notification.message.Count - 1; i >= 0; i--)
                                {   
                                    new RefreshList().addBadges(constant.getDeviceDescription(notification.message[i].vehiculo),
                                            notification.message[i].phoneNumber, notification.message[i].viewState);
                                }
                            }

                        }
                    }


                    await_notify.IsVisible = false;

                });
            }
            catch (OperationCanceledException er)
            {
                // Shows the exception text in a short alert.
                DependencyService.Get<IMessage>().ShortAlert("Error en los datos. " + er);
            }
        }

        void getMessageFromTime()
        {

            try
            {

                // Follows the same steps as getMessage, without the progress view and without
                // clearing stored messages, and asks only for messages after the stored last time.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    string devices = "";
                    string dev_num = "";
                    RestClient client = new RestClient();
                    Consult_event consult = await client.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);
                    if (consult != null)
                    {
                        // Only dev_num is built here, with the same format as in getMessage,
                        // because this request is made by time rather than by device list.
                        if (consult.DeviceList.Count > 1)
                        {
                            for (int i = 0; i < consult.DeviceList.Count; i++)
                            {
                                if (i == consult.DeviceList.Count - 1)
                                {                                    
                                    if (consult.DeviceList[i].NumberDev != "")
                                    {
                                        dev_num = dev_num + consult.DeviceList[i].Device_desc + "=" + consult.DeviceList[i].NumberDev + ",999999999999999=0900000000";
                                    }
                                    else
                                    {
                                        dev_num = dev_num + ",999999999999999=0900000000";
                                    }
                                }
                                else
                                {                                    
                                    if (consult.DeviceList[i].NumberDev != "")
                                    {
                                        dev_num = dev_num + consult.DeviceList[i].Device_desc + "=" + consult.DeviceList[i].NumberDev + ",";
                                    }
                                }
                            }
                        }
                        else if (consult.DeviceList.Count == 1)
                        {                            
                            if (consult.DeviceList[0].NumberDev != "")
                            {
                                dev_num = consult.DeviceList[0].Device_desc + "=" + consult.DeviceList[0].NumberDev + ",999999999999999=0900000000";
                            }
                        }
                    }

                    // timeLast starts at 0. If the server returns an empty list, lastTimeNotifi is
                    // kept, so the next call asks from the same time.
                    long timeLast = 0;

                    notif notification;
                    // ConfigTableModel.lastTimeNotifi is converted to a Unix timestamp and sent as
                    // a string.
                    notification = await client.getNewNotificationsForTime<notif>(constant.accountID, constant.userID, 
                        timeTools.ConvertToUnixTimestamp(ConfigTableModel.lastTimeNotifi).ToString());


                    int sum_plus = 0;

                    if (notification != null)
                    {
                        if (notification.message != null)
                        {
                            using (LocalCrudCnn cnn = new LocalCrudCnn())
                            {
                                // Incoming ids are compared against every stored message, so one
                                // returned again by the server is not stored or counted twice.
                                List<ListMessageTable> list = cnn.getListMessage();

                                for (int i = notification.message.Count - 1; i >= 0; i--)
                                {
                                    if (long.Parse(notification.message[i].creationTime)> timeLast)
                                    {
                                        timeLast = long.Parse(notification.message[i].creationTime);
                                        
                                    }

                                    bool sent = true;
                                    for (int j = 0; j < list.Count; j++)
                                    {
                                        if (notification.message[i].id.Equals(list[j].UniqueId))
                                        {
                                            sent = false;
                                        }
                                    }
                                    if (sent)
                                    {
                                        if (notification.message[i].viewState.Equals("0"))
                                        {
                                            sum_plus++;
                                        }


                                        new RefreshList().addBadges(constant.getDeviceDescription(notification.message[i].vehiculo),
                                            notification.message[i].phoneNumber, notification.message[i].viewState);

                                        ListMessageTable dataList = new ListMessageTable
                                        {
                                            UniqueId = notification.message[i].id,
                                            IdNotifi = constant.getDeviceDescription(notification.message[i].vehiculo),
                                            MessageText = notification.message[i].body,
                                            Type = new RefreshList().getTypeEvent(notification.message[i].body),
                                            IsIncoming = notification.message[i].viewState == "0" ? true : false,
                                            TimeMessage = int.Parse(notification.message[i].creationTime),
                                            Origin = "MapShow.cs",
                                            NumberNotifi = notification.message[i].phoneNumber
                                        };

                                        if (notification.message[i].viewState.Equals("0"))
                                        {
                                            new RefreshList().addBadgesTN(dataList.Type, 1);
                                        }

                                        cnn.InsertMessageListNotify(dataList);

                                        
                                        // The vehicle's description, not its raw value, is
                                        // compared with constant.MessageView before the message is
                                        // added to the open conversation.
                                        if (constant.getDeviceDescription(notification.message[i].vehiculo).Equals(constant.MessageView))
                                        {
                                            MessageListNotify.MessageList.Insert(0, new MessageViewModel
                                            {
                                                Title = constant.getDeviceDescription(notification.message[i].vehiculo),
                                                IsIncoming = notification.message[i].viewState == "0" ? true : false,
                                                Text = notification.message[i].body,
                                                NumberNotifi = notification.message[i].phoneNumber
                                            });
                                        }


                                        // sum_plus only grows within one call, so a single unread
                                        // message makes the menu "Red" for the rest of the loop.
                                        if (sum_plus > 0)
                                        {
                                            new ListMenuItem().refreshList("Red");
                                        }
                                        else
                                        {
                                            new ListMenuItem().refreshList("White");
                                        }
                                    }
                                }

                                if (timeLast > 0)
                                {
                                    // Example: new messages at 100 and 250 move the stored time to
                                    // 250, and the next call asks the server from 250.
                                    ConfigTableModel.lastTimeNotifi = timeTools.ConvertFromUnixTimestamp(timeLast);
                                }
                            }
                        }
                    }

                    // Updates the vehicle-number list from dev_num on each call, even when no new
                    // messages arrived.
                    new RefreshList().loadVehiclesNotify(dev_num);

                });
            }
            catch (OperationCanceledException er)
            {
                DependencyService.Get<IMessage>().ShortAlert("Error en los datos. " + er);
            }

        }

        void chargedDataNotifi()
        {
            // Rebuilds the two static chat lists, general and per type, from their local tables.
            using (LocalCrudCnn cnn = new LocalCrudCnn())
            {

                List<ListNotiTable> list_noti = cnn.QueryListNotifi();

                List<ListNotiTNTable> list_noti_tn = cnn.QueryNotifiTN();

                // Both lists are cleared before they are filled, so repeated calls replace their
                // contents instead of appending duplicates; a null or empty query leaves the list
                // empty.
                ListaChat.chatlist.Clear();
                ListaChatTN.chatlist.Clear();

                if (list_noti != null)
                {
                    if (list_noti.Count > 0)
                    {
                        for (int i = 0; i < list_noti.Count; i++)
                        {
                            // Count is stored as a number and shown as text; Badges is stored as
                            // text and must parse as "True" or "False", or bool.Parse throws
                            // FormatException.
                            ListaChat.chatlist.Add(new ChatList
                            {
                                TitleChat = list_noti[i].TitleChat,
                                NumberPhone = list_noti[i].PhoneNumber,
                                Count = list_noti[i].Count.ToString(),
                                badges = bool.Parse(list_noti[i].Badges)
                            });
                        }
                    }
                }

                if (list_noti_tn != null)
                {
                    if (list_noti_tn.Count > 0)
                    { 
                        for (int i = 0; i < list_noti_tn.Count; i++)
                        {
                            // Same mapping as the general list, for the per-type table.
                            ListaChatTN.chatlist.Add(new ChatList
                            {
                                TitleChat = list_noti_tn[i].TitleChat,
                                NumberPhone = list_noti_tn[i].PhoneNumber,
                                Count = list_noti_tn[i].Count.ToString(),
                                badges = bool.Parse(list_noti_tn[i].Badges)
                            });
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Loads the web map into webView, as ReportView does.
        /// </summary>
        private void LoadMapAsync()
        {
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            // The platform-specific base URL lets relative references inside the embedded HTML
            // resolve.
            htmlSource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            // The resource name must match the embedded file exactly; otherwise the stream is null
            // and the StreamReader constructor throws ArgumentNullException.
            System.IO.Stream stream = typeof(MapShow).Assembly.GetManifestResourceStream("Calvinix.webview.html");
            using (var reader = new System.IO.StreamReader(stream))
            {
                htmlSource.Html = reader.ReadToEnd();
            }
            // Replacing the source discards any markers already drawn until loadmapconsult runs
            // again.
            webView.Source = htmlSource;
        }

        /// <summary>
        /// The account's vehicles, which the settings, reports and geozone pickers read.
        /// </summary>
        private async void postVehicle()
        {
            RestClient client = new RestClient();
            RootObject vehicles = await client.postVehicle<RootObject>(constant.userID, constant.accountID, constant.pass, constant.token);
            // A null response or device list leaves both stored lists unchanged and draws nothing.
            if (vehicles != null && vehicles.DeviceList != null)
            {
                // The same list is stored in this page's static field and in constant.DeviceList,
                // for other pages to read.
                DeviceList = vehicles.DeviceList;
                constant.DeviceList = vehicles.DeviceList;
                loadmapconsult();
            }
        }

        /// <summary>
        /// Puts each vehicle's last event on the map and hands the same events to the events page.
        /// </summary>
        private async void loadmapconsult()
        {
            RestClient client = new RestClient();
            Consult_event consult = await client.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);
            // On a failed request the current markers and the events list are left as they were.
            if (consult == null || consult.DeviceList == null)
            {
                return;
            }
            consultEvent = consult.DeviceList;
            List<EventDetailsModel> events = new List<EventDetailsModel>();
            // Existing markers are removed before the redraw, so each run shows exactly one marker
            // per vehicle that has events.
            webView.Eval("delMarker()");
            for (int i = 0; i < consult.DeviceList.Count; i++)
            {
                // Vehicles with no events get no marker and do not consume a marker number.
                if (consult.DeviceList[i].EventData == null || consult.DeviceList[i].EventData.Count == 0)
                {
                    continue;
                }
                // The last entry of EventData is taken as the vehicle's current position.
                EventData last = consult.DeviceList[i].EventData[consult.DeviceList[i].EventData.Count - 1];
                lat = View.Reportes.ReportView.JsValue(last.GPSPoint_lat);
                lon = View.Reportes.ReportView.JsValue(last.GPSPoint_lon);
                heading = string.IsNullOrEmpty(last.Heading) ? "0" : View.Reportes.ReportView.JsValue(last.Heading);
                // lat and lon are passed twice, in the first and third argument pairs. The last
                // argument is a 1-based marker number: for vehicles A with no events, B and C, B
                // gets 1 and C gets 2, matching the Index stored for each event below.
                webView.Eval(string.Format("addmarker({0},{1},{0},{1},{2},{3},{4},{5},{6},{7},{8},{9})", lat, lon,
                    View.Reportes.ReportView.JsString(consult.DeviceList[i].Device_desc), View.Reportes.ReportView.JsValue(last.Speed),
                    View.Reportes.ReportView.JsString(last.StatusCode_desc), View.Reportes.ReportView.JsString(last.Address),
                    View.Reportes.ReportView.JsString(last.Timestamp_date + " " + last.Timestamp_time), View.Reportes.ReportView.JsString(last.GPSPoint),
                    heading, events.Count + 1));
                events.Add(new EventDetailsModel
                {
                    Device = consult.DeviceList[i].Device_desc,
                    StatusCode_desc = last.StatusCode_desc,
                    Timestamp_date = last.Timestamp_date,
                    Timestamp_time = last.Timestamp_time,
                    GPSPoint = last.GPSPoint,
                    GPSPoint_lat = last.GPSPoint_lat,
                    GPSPoint_lon = last.GPSPoint_lon,
                    Speed = last.Speed,
                    Heading = last.Heading,
                    Heading_desc = last.Heading_desc,
                    Altitude = last.Altitude,
                    Odometer = last.Odometer,
                    Address = last.Address,
                    VehicleBatteryVolts = last.VehicleBatteryVolts,
                    Index = (events.Count + 1).ToString()
                });
            }
            // Only when at least one marker was drawn is the map centred, on the last vehicle
            // drawn, and shown.
            if (events.Count > 0)
            {
                webView.Eval(string.Format("centerMap({0},{1})", lat, lon));
                webView.Eval("show()");
            }
            // Filled in place: the events page bound this same list when it was built.
            EventDetails.EDM.Clear();
            EventDetails.EDM.AddRange(events);
            // Resets the title to the all-vehicles label, because the list now holds every
            // vehicle's latest event.
            constant.Title_Vehicle = "TODOS";
        }

        private void Actualizar_Clicked(object sender, EventArgs e)
        {
            // Redraws markers from a fresh group-event request without fetching the vehicle list
            // again.
            ShowMessage("Actualizando...");
            loadmapconsult();
        }

        private void ShowMessage(string message)
        {
            DependencyService.Get<IMessage>().ShortAlert(message);
        }

        /// <summary>
        /// Offline: the map gives way to the message.
        /// </summary>
        private void iHaveConnect()
        {
            Actualizar.IsEnabled = false;
            webView.IsVisible = false;
            MessageAlert.IsVisible = true;
        }

        /// <summary>
        /// The user's ACL, as config.getPermissions reads it.
        /// </summary>
        private async void getPermissions()
        {
            RestClient client = new RestClient();
            AclUser respose = await client.getAclUser<AclUser>(constant.accountID, constant.userID);
            // Only a response with a non-null Acl replaces the stored list.
            if (respose != null && respose.Acl != null)
            {
                AclList = respose.Acl;
            }
        }
    }
}
