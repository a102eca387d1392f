using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using TrackingServer;
using Xamarin.Forms;
using Xamarin.Forms.Host;
using Xunit;

namespace Calvinix.Tests
{
    public class MapNotifyTests : IDisposable
    {
        static ConnectivityImplementation Net => (ConnectivityImplementation)CrossConnectivity.Current;
        static Store Store => Harness.Server.Store;
        static MapShow map;

        public void Dispose()
        {
            Host.OnMain(() => Net.IsConnected = true);
            Harness.Stop();
        }

        // Signs in as admin and waits for the menu with the map as its detail.
        static async Task ToMenu(Action beforeSignIn = null)
        {
            Harness.Start();
            beforeSignIn?.Invoke();
            await StartTests.ToMenu();
            map = (MapShow)ListMenuItem.MenuList[0].Page;
        }

        static List<T> Db<T>(string sql, params object[] args) where T : new() => Harness.Db(db => db.Query<T>(sql, args));

        static List<ListMessageTable> Stored(string where = "1") => Db<ListMessageTable>("SELECT * FROM ListMessageTable WHERE " + where);

        // A thread's badge count, per vehicle (ListNotiTable) or per type (ListNotiTNTable).
        static int Badge(string table, string title) => Db<ListNotiTable>("SELECT Count FROM " + table + " WHERE TitleChat = ?", title).Single().Count;

        static Event Last(string device) => Store.EventsOf(device).Last();

        // A vehicle reports an event now.
        static void Report(string device, string status, double lat, double lon, double speed)
        {
            lock (Store) Store.events.Add(new Event { device = "86000000000000" + device, status = status, address = "", lat = lat, lon = lon, speed = speed, When = DateTime.Now });
        }

        [Fact]
        public async Task Map_shows_each_vehicle_refreshes_goes_offline_and_shows_release_notes_once()
        {
            await ToMenu();
            var web = Host.Find<WebView>(map, "webView");
            string Markers() => Host.Eval(web, "markers.map(function (m) { return m.device + '@' + m.lat + ',' + m.lon; }).join('|')");
            string Expected() { lock (Store) return string.Join("|", Store.devices.Select(d => d.description + "@" + Last(d.deviceID).lat + "," + Last(d.deviceID).lon)); }
            Assert.True(await Host.WaitFor(() => Markers() == Expected()), Markers());
            Assert.Equal(3, constant.DeviceList.Count);

            // A vehicle moves; Actualizar puts it at its new place.
            Report("2", "En movimiento", -2.25, -79.88, 40);
            Host.Click(Host.Find<Button>(map, "Actualizar"));
            Assert.True(await Host.WaitFor(() => Markers() == Expected() && Markers().Contains("Camioneta 02@-2.25,-79.88")), Markers());

            // Offline the message takes the map's place, until back online.
            Host.OnMain(() => Net.IsConnected = false);
            Assert.True(await Host.WaitFor(() => Host.Find<Label>(map, "MessageAlert").IsVisible && !web.IsVisible));
            Assert.False(Host.Find<Button>(map, "Actualizar").IsEnabled);
            Host.OnMain(() => Net.IsConnected = true);
            Assert.True(await Host.WaitFor(() => !Host.Find<Label>(map, "MessageAlert").IsVisible && web.IsVisible));

            // Release notes: none on the first run; once after an update, until dismissed.
            var release = Db<NotesReleaseTable>("SELECT * FROM NotesReleaseTable").Single();
            Assert.Equal(("2.0.40", "False"), (release.Version, release.View_release));
            Assert.False(Host.Find<Xamarin.Forms.View>(map, "notes_release_version").IsVisible);
            StartTests.Sql("UPDATE NotesReleaseTable SET Version = '2.0.39'");
            var notes = await NotesAfterRestart();
            Assert.True(notes.IsVisible);
            Host.Click(((StackLayout)((Frame)notes).Content).Children.OfType<Button>().Single());
            Assert.False(notes.IsVisible);
            release = Db<NotesReleaseTable>("SELECT * FROM NotesReleaseTable").Single();
            Assert.Equal(("2.0.40", "True"), (release.Version, release.View_release));
            Assert.False((await NotesAfterRestart()).IsVisible);
        }

        // The server's messages for the signed-in admin, newest first.
        static List<Msg> Messages() { lock (Store) return Store.MessagesOf(Store.users[0]).ToList(); }

        // The map page's sync has stored every message and put its indicator away.
        static Task<bool> Synced() => Host.WaitFor(() => !Host.Find<ActivityIndicator>(map, "await_notify").IsVisible
            && Stored().Count == Messages().Count, 30000);

        [Fact]
        public async Task Fresh_login_stores_messages_and_badges_and_a_push_brings_only_newer_ones()
        {
            await ToMenu();
            Assert.True(await Synced());
            var stored = Stored();
            foreach (Msg m in Messages())
            {
                var row = stored.Single(r => r.UniqueId == m.id);
                Assert.Equal((Store.TypeOf(m.body), m.viewState == "0", constant.getDeviceDescription(m.vehiculo)), (row.Type, row.IsIncoming, row.IdNotifi));
            }
            // One row a type counting its unread messages; per vehicle too.
            Assert.Equal(11, Db<ListNotiTNTable>("SELECT * FROM ListNotiTNTable").Count);
            foreach (int type in Enumerable.Range(0, 10))
                Assert.Equal(stored.Count(r => r.Type == type && r.IsIncoming), Badge("ListNotiTNTable", new RefreshList().GetStringType(type)));
            Assert.Equal(3, Badge("ListNotiTable", "Auto 03"));
            Assert.Equal("Red", ListMenuItem.MenuList[2].color);

            // A new message and its push: only it is fetched and stored. (The push goes to the builder
            // the map page took at its first use: on a phone each run starts with fresh statics.)
            await Host.WaitFor(() => Store.Now() > Messages()[0].creationTime);
            lock (Store) Store.AddMessage("860000000000001", "Camion 01: Motor encendido en Puerto");
            MapShow.OneSignal.RaiseNotificationReceived(new Com.OneSignal.Abstractions.OSNotification());
            Assert.True(await Synced());
            Assert.Equal(stored.Count + 1, Stored().Select(r => r.UniqueId).Distinct().Count());
            Assert.Equal(stored.Count(r => r.Type == 0 && r.IsIncoming) + 1, Badge("ListNotiTNTable", "Encendido/Apago de Vehiculo"));
        }

        [Fact]
        public async Task Inbox_opens_a_thread_marks_it_read_offers_its_link_and_deletes_it()
        {
            await ToMenu();
            Assert.True(await Synced());
            var inbox = await StartTests.Open("Notificaciones");
            var threads = Host.Find<ListView>(inbox, "CarNotify");
            Assert.True(threads.IsVisible);
            Host.OnMain(() => threads.SelectedItem = ListaChat.chatlist.First(c => c.TitleChat == "Auto 03"));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is ShowNotify));
            var thread = (ShowNotify)Host.CurrentPage;
            var auto = Messages().Where(m => m.vehiculo == "860000000000003").ToList();
            Assert.Equal(auto.Select(m => m.body), MessageListNotify.MessageList.Select(m => m.Text));
            Assert.Empty(Stored("IdNotifi = 'Auto 03' AND IsIncoming"));
            Assert.True(await Host.WaitFor(() => auto.All(m => m.viewState == "1")));
            Assert.Equal(0, Badge("ListNotiTable", "Auto 03"));
            Assert.Equal("Red", ListMenuItem.MenuList[2].color);   // Avisos Generales are still unread

            // A message of the open thread shows in it as it arrives.
            await Host.WaitFor(() => Store.Now() > Messages()[0].creationTime);
            lock (Store) Store.AddMessage("860000000000003", "Notificar: Auto 03 se ubica en https://maps.google.com/?q=-2.2,-79.9");
            MapShow.OneSignal.RaiseNotificationReceived(new Com.OneSignal.Abstractions.OSNotification());
            Assert.True(await Host.WaitFor(() => MessageListNotify.MessageList.Count == auto.Count + 1));

            // A message with a link offers to open it.
            var list = Host.Find<ListView>(thread, "MessagesListView");
            Host.Answer("Abrir GoogleMaps");
            Host.OnMain(() => list.NotifyRowTapped(0, null));
            Assert.True(await Host.WaitFor(() => Xamarin.Essentials.Browser.Opened.Contains("https://maps.google.com/?q=-2.2,-79.9")));

            // Delete removes the thread and its messages.
            Host.Answer("Si");
            Host.OnMain(() => ((IMenuItemController)thread.ToolbarItems.Single()).Activate());
            Assert.True(await Host.WaitFor(() => Host.CurrentPage == inbox));
            Assert.Empty(Stored("IdNotifi = 'Auto 03'"));
            Assert.DoesNotContain(ListaChat.chatlist, c => c.TitleChat == "Auto 03");

            // Threads per type: the speeding thread, read here and on the server, then deleted.
            StartTests.Sql("UPDATE ConfigTable SET OrderMode = 1");
            await StartTests.Open("Mapa");
            await StartTests.Open("Notificaciones");
            threads = Host.Find<ListView>(Host.CurrentPage, "CarNotifyTN");
            Assert.True(threads.IsVisible);
            Host.OnMain(() => threads.SelectedItem = ListaChatTN.chatlist.First(c => c.TitleChat == "Exceso de velocidad"));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is ShowNotify));
            var speeding = Messages().Where(m => Store.TypeOf(m.body) == 5).ToList();
            Assert.Equal(speeding.Select(m => m.body), MessageListNotify.MessageList.Select(m => m.Text));
            Assert.True(await Host.WaitFor(() => speeding.All(m => m.viewState == "1")));
            Assert.Equal(0, Badge("ListNotiTNTable", "Exceso de velocidad"));
            Host.Answer("Si");
            Host.OnMain(() => ((IMenuItemController)((Page)Host.CurrentPage).ToolbarItems.Single()).Activate());
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is Notificaciones));
            Assert.Empty(Stored("Type = 5"));
        }

        // Each vehicle's last event, as the map loads them for the events page; then that page.
        static async Task<Page> OpenEvents()
        {
            await ToMenu(() =>
            {
                Report("1", "Bonton Panico", -2.19, -79.88, 60);
                Report("2", "Llegada", -2.25, -79.87, 6);
                Report("3", "Bloqueo", -2.14, -79.86, 0);
            });
            Assert.True(await Host.WaitFor(() => EventDetails.EDM.Count == 3 && EventDetails.EDM[0].StatusCode_desc == "Bonton Panico"));
            return await StartTests.Open("Eventos");
        }

        [Fact]
        public async Task Events_page_lists_sorts_filters_and_opens_an_event_and_its_place()
        {
            var page = await OpenEvents();
            Assert.Equal("TODOS", page.Title);
            var list = Host.Find<ListView>(page, "ListViewEvents");
            string Shown() => string.Join(",", ((IEnumerable<EventDetailsModel>)list.ItemsSource).Select(e => e.Device));
            Assert.Equal("Camion 01,Camioneta 02,Auto 03", Shown());

            // Sorts, each from the top: by state, by speed, by event.
            Host.Tap(Host.Find<Label>(page, "estado"));
            Assert.Equal("Camioneta 02,Camion 01,Auto 03", Shown());
            Host.Tap(Host.Find<Label>(page, "Speed"));
            Assert.Equal("Camion 01,Camioneta 02,Auto 03", Shown());
            Host.Tap(Host.Find<Label>(page, "Event"));
            Assert.Equal("Auto 03,Camioneta 02,Camion 01", Shown());

            var picker = Host.Find<Picker>(page, "pickerFilter");
            // Filters: over 50 km/h, engine, arrival/departure, panic, notify, lock.
            string[] expected = { "Camion 01", "", "Camioneta 02", "Camion 01", "", "Auto 03" };
            for (int i = 0; i < expected.Length; i++)
            {
                Host.OnMain(() => picker.SelectedIndex = i);
                Host.Click(Host.Find<Button>(page, "setFilter"));
                Assert.Equal(expected[i], Shown());
            }

            // The event shown opens its details, and from there its place on a map.
            Host.OnMain(() => list.NotifyRowTapped(0, null));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is ShowEventDetailView));
            var detail = (EventDetailsModel)Host.CurrentPage.BindingContext;
            Assert.Equal(("Auto 03", "Bloqueo", "-2.14", "-79.86"), (detail.Device, detail.StatusCode_desc, detail.GPSPoint_lat, detail.GPSPoint_lon));
            Host.Click(Host.Find<Button>(Host.CurrentPage, "VerMapa"));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is ViewMapDetailEvent));
            var pin = Host.Find<Xamarin.Forms.GoogleMaps.Map>(Host.CurrentPage, "map").Pins.Single();
            Assert.Equal((-2.14, -79.86), (pin.Position.Latitude, pin.Position.Longitude));
        }

        [Fact]
        public async Task Events_filter_keeps_the_list_without_a_type_reads_any_speed_limit_and_dot_decimals_on_a_comma_phone()
        {
            var page = await OpenEvents();
            var list = Host.Find<ListView>(page, "ListViewEvents");
            string Shown() => string.Join(",", ((IEnumerable<EventDetailsModel>)list.ItemsSource).Select(e => e.Device));
            var picker = Host.Find<Picker>(page, "pickerFilter");
            var filter = Host.Find<Button>(page, "setFilter");

            // Filtrar again with no type chosen keeps what the last filter showed.
            Host.OnMain(() => picker.SelectedIndex = 2);
            Host.Click(filter);
            Host.Click(filter);
            Assert.Equal("Camioneta 02", Shown());

            // A speed limit that is no number counts as none (50 km/h); a comma is a decimal point.
            foreach (var (typed, expected) in new[] { ("abc", "Camion 01"), ("59,5", "Camion 01"), ("60,5", "") })
            {
                Host.OnMain(() => { picker.SelectedIndex = 0; Host.Find<Entry>(page, "VelMax").Text = typed; });
                Host.Click(filter);
                Assert.Equal(expected, Shown());
            }

            // On a phone that writes decimals with a comma, the server's dot decimals keep their value.
            var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            void OnCommaPhone(Action act) => Host.OnMain(() =>
            {
                var was = System.Globalization.CultureInfo.CurrentCulture;
                System.Globalization.CultureInfo.CurrentCulture = comma;
                try { act(); } finally { System.Globalization.CultureInfo.CurrentCulture = was; }
            });
            OnCommaPhone(() => { picker.SelectedIndex = 0; Host.Find<Entry>(page, "VelMax").Text = ""; Host.Click(filter); });
            Assert.Equal("Camion 01", Shown());
            Host.OnMain(() => list.NotifyRowTapped(0, null));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is ShowEventDetailView));
            OnCommaPhone(() => Host.Click(Host.Find<Button>(Host.CurrentPage, "VerMapa")));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is ViewMapDetailEvent));
            var pin = Host.Find<Xamarin.Forms.GoogleMaps.Map>(Host.CurrentPage, "map").Pins.Single();
            Assert.Equal((-2.19, -79.88), (pin.Position.Latitude, pin.Position.Longitude));
        }

        static List<double> Since() { lock (Store) return Store.Since.ToList(); }

        static void Push() => MapShow.OneSignal.RaiseNotificationReceived(new Com.OneSignal.Abstractions.OSNotification());

        [Fact]
        public async Task Map_sync_ends_with_no_vehicles_and_after_an_unanswered_notification_request()
        {
            // An account with no vehicle.
            await ToMenu(() => { lock (Store) Store.devices.Clear(); });
            Assert.Empty(constant.DeviceList);

            // The first request for the vehicles' notifications gets no answer, the second does.
            await ToMenu(() => { lock (Store) Store.Unanswered = 1; });
        }

        [Fact]
        public async Task A_push_or_a_start_with_nothing_new_asks_again_from_the_last_message()
        {
            await ToMenu();
            Assert.True(await Synced());
            double last = Messages()[0].creationTime;
            int asked = Since().Count;
            // Nothing new: the map page's fetch on each push asks from the newest message.
            Push();
            Assert.True(await Host.WaitFor(() => Since().Count >= asked + 1));
            Push();
            Assert.True(await Host.WaitFor(() => Since().Count >= asked + 2));

            // A push while the automatic sign-in runs, then the map page's first fetch.
            Harness.Start(fresh: false);
            Push();
            Assert.True(await Host.WaitFor(() => Since().Count >= asked + 4, 30000));
            Assert.All(Since().Skip(asked), s => Assert.Equal(last, s));
        }

        [Fact]
        public async Task After_auto_login_alerts_of_a_type_with_no_thread_make_one_thread_counting_them()
        {
            // No engine or panic message yet, so the automatic sign-in keeps no thread for them.
            await ToMenu(() => { lock (Store) Store.messages.RemoveAll(m => Store.TypeOf(m.body) == 0 || Store.TypeOf(m.body) == 4); });
            Assert.True(await Synced());
            Harness.Start(fresh: false);
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is MapShow, 30000));
            map = (MapShow)Host.CurrentPage;
            await Host.WaitFor(() => Store.Now() > Messages()[0].creationTime);
            lock (Store)
            {
                Store.AddMessage("860000000000001", "Camion 01: Motor encendido en Puerto");
                Store.AddMessage("860000000000002", "Camioneta 02: Motor apagado en Bodega");
                Store.AddMessage("860000000000003", "Alerta Boton Panico activado en Auto 03");
                Store.AddMessage("860000000000003", "Alerta Boton Panico activado de nuevo en Auto 03");
            }
            Push();
            Assert.True(await Synced());
            Assert.Equal(2, Badge("ListNotiTNTable", "Encendido/Apago de Vehiculo"));
            Assert.Equal(2, Badge("ListNotiTNTable", "Boton Panico"));
            Assert.Single(ListaChatTN.chatlist, c => c.TitleChat == "Boton Panico");
        }

        // The app started again on the same phone: auto-login leads to the map.
        static async Task<Xamarin.Forms.View> NotesAfterRestart()
        {
            Harness.Start(fresh: false);
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is MapShow, 30000));
            return Host.Find<Xamarin.Forms.View>(Host.CurrentPage, "notes_release_version");
        }
    }
}
