/*
 * Exercises the "Herramientas de Control" page (DataControl) for listing, deleting and creating
 * geozones. Each test starts a new harness through Open, optionally changes the server's data
 * first, and then drives the page's buttons, pickers and map WebView through Host. Outcomes are
 * read from the zone list and from Harness.Server.Store.geozones. The page's static fields are
 * reset in Open, and identificador_grupoID is read directly to know when a group or vehicle choice
 * has been taken. The zones are assigned to all vehicles, a group, or one vehicle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Host;
using Xunit;

namespace Calvinix.Tests
{
    public class GeozoneTests : IDisposable
    {
        public void Dispose() => Harness.Stop();

        // Signs in as admin (after setup changes the server's data) and opens "Herramientas de
        // Control" from the menu; waits for the zone list and the assignment picker.
        static async Task<DataControl> Open(int zones = 3, int options = 3, Action<TrackingServer.Store> setup = null)
        {
            // A new app process starts with the page's statics unset.
            DataControl.hasGroup = DataControl.hasVehicle = DataControl.isGroup = false;
            // identificador_grupoID holds the chosen group name or vehicle id; clearing it lets
            // later waits on it see only this run's choice.
            DataControl.identificador_grupoID = null;
            Harness.Start();
            setup?.Invoke(Harness.Server.Store);
            await StartTests.ToMenu();
            var page = (DataControl)await StartTests.Open("Herramientas de Control");
            Assert.True(await Host.WaitFor(() => Zones(page).Count == zones && Find<Picker>(page, "item_options").Items.Count == options));
            return page;
        }

        static T Find<T>(Element root, string name) => Host.Find<T>(root, name);
        static List<Zone> Zones(Page page) => (List<Zone>)Find<ListView>(page, "ListGeozonas").ItemsSource;
        /// <summary>
        /// Walks nested StackLayouts by child index: ("header_content", 3, 1) takes the fourth
        /// child and then that child's second child. A non-StackLayout along the path or a
        /// non-Button at the end throws an InvalidCastException.
        /// </summary>
        static Button Child(Element page, string layout, params int[] path)
        {
            Xamarin.Forms.View view = Find<StackLayout>(page, layout);
            foreach (int i in path) view = ((StackLayout)view).Children[i];
            return (Button)view;
        }

        static async Task Alert(string message, string answer = "OK")
        {
            // The message must match exactly, unlike the substring match in AccountTests, and it
            // also serves as the assert's failure text.
            Assert.True(await Host.WaitFor(() => Host.Dialogs.Any(d => d.IsOpen && d.Message == message)), message);
            Host.Answer(answer);
        }

        // "Creacion de Geozona", the id typed, "Ubicar en Mapa".
        static void Place(Page page, string id)
        {
            Host.Click(Find<Button>(page, "btn_create"));
            Find<Entry>(page, "id_zone").Text = id;
            Host.Click(Child(page, "header_content", 3, 1));
        }

        /// <summary>
        /// IndexOf gives -1 for an option the picker lacks, which leaves no option selected instead
        /// of failing here.
        /// </summary>
        static void Assign(Page page, string option) => Host.OnMain(() =>
            Find<Picker>(page, "item_options").SelectedIndex = Find<Picker>(page, "item_options").Items.IndexOf(option));

        static async Task<TrackingServer.Zone> Create(Page page, string id)
        {
            // Passes only when the success alert comes; the method then waits for the new id in
            // the list and returns the server's copy. Single throws unless exactly one stored zone
            // has that id.
            Host.Click(Find<Button>(page, "crear_geozona"));
            await Alert("Geozona Creada con Exito.");
            Assert.True(await Host.WaitFor(() => Zones(page).Any(z => z.geozoneID == id)));
            return Harness.Server.Store.geozones.Single(z => z.geozoneID == id);
        }

        [Fact]
        public async Task Geozones_are_listed_deleted_added_at_the_border_and_created()
        {
            var page = await Open();
            var store = Harness.Server.Store;

            // Selecting a zone opens an action sheet; "Eliminar" then deletes it, taking the list
            // from 3 to 2.
            Host.OnMain(() => Find<ListView>(page, "ListGeozonas").SelectedItem = Zones(page).First(z => z.geozoneID == "puerto"));
            Assert.True(await Host.WaitFor(() => Host.Dialogs.Any(d => d.IsOpen && d.Kind == "sheet")));
            Host.Answer("Eliminar");
            await Alert("Geozona eliminada.");
            Assert.True(await Host.WaitFor(() => Zones(page).Count == 2));
            Assert.DoesNotContain(store.geozones, z => z.geozoneID == "puerto");

            // The first child of content_adicional starts the border zone, which needs two alerts:
            // a "Si" confirmation and then the success notice.
            Host.Click(Child(page, "content_adicional", 0));
            await Alert("Seguro que quiere crear una Geozona en la Frontera ?", "Si");
            await Alert("Geozona en fronteras fue creada correctamente.");
            Assert.True(await Host.WaitFor(() => Zones(page).Any(z => z.geozoneID == "frontera_norte")));

            Place(page, "patio");
            var web = Find<WebView>(page, "webviewubicacion");
            Assert.True(web.IsVisible);
            Find<Entry>(page, "radio_geozona").Text = "350";
            Host.Click(Child(page, "opciones", 3, 2));
            // The map point is set through script in the WebView, as a tap on the map would; it
            // becomes the zone's first point.
            Host.Eval(web, "setPoint(-2.15, -79.9)");
            Assign(page, "Grupo");
            // Group index 1 must resolve to "Reparto" before the zone is created.
            Host.OnMain(() => Find<Picker>(page, "item_group").SelectedIndex = 1);
            Assert.True(await Host.WaitFor(() => DataControl.identificador_grupoID == "Reparto"));
            var zone = await Create(page, "patio");
            Assert.Equal((350, "Reparto", -2.15, -79.9), (zone.radio, zone.identificador, zone.points[0][0], zone.points[0][1]));
            // No alert box was unticked, so exit, arrival and alert are all stored as "1".
            Assert.Equal(("1", "1", "1"), (zone.salida, zone.llegada, zone.alerta));
        }

        [Fact]
        public async Task Creation_needs_an_id_without_spaces_and_a_point_on_the_map()
        {
            var page = await Open();
            Place(page, "");
            // An empty id and an id with a space are each refused with their own alert, and the
            // map stays hidden after both.
            await Alert("Tiene que ingrese un Id para la geozona!.");
            Place(page, "mi zona");
            await Alert("El Id de la geozona no puede contener espacios!.");
            Assert.False(Find<WebView>(page, "webviewubicacion").IsVisible);

            Place(page, "zona1");
            Assign(page, "Todos");
            Host.Click(Find<Button>(page, "crear_geozona"));
            // With a valid id but no map point, nothing is sent and the store keeps its 3 seed
            // zones.
            await Alert("Tiene que seleccionar una ubicacion en el Mapa.");
            Assert.Equal(3, Harness.Server.Store.geozones.Count);
        }

        [Fact]
        public async Task Zones_go_to_all_vehicles_or_one_vehicle_with_the_chosen_alerts()
        {
            var page = await Open();
            Place(page, "todos");
            Host.Eval(Find<WebView>(page, "webviewubicacion"), "setPoint(-2.2, -79.95)");
            Find<CheckBox>(page, "checked_salida").IsChecked = false;
            Find<CheckBox>(page, "checked_llegada").IsChecked = false;
            Assign(page, "Todos");
            var zone = await Create(page, "todos");
            Assert.Equal((200, "sinGrupo", "0", "0", "1"), (zone.radio, zone.identificador, zone.salida, zone.llegada, zone.alerta));

            Place(page, "camioneta");
            Find<CheckBox>(page, "checked_alerta").IsChecked = false;
            Assign(page, "Vehiculo");
            Assert.True(Find<Picker>(page, "item_vehicle").IsVisible);
            // Vehicle index 1 must resolve to id 860000000000002.
            Host.OnMain(() => Find<Picker>(page, "item_vehicle").SelectedIndex = 1);
            Assert.True(await Host.WaitFor(() => DataControl.identificador_grupoID == "860000000000002"));
            zone = await Create(page, "camioneta");
            Assert.Equal(("860000000000002", "0"), (zone.identificador, zone.alerta));
        }

        [Fact]
        public async Task Without_groups_zones_go_to_all_vehicles_or_one_vehicle()
        {
            var page = await Open(options: 2, setup: s => s.groups.Clear());
            Place(page, "todos");
            Host.Eval(Find<WebView>(page, "webviewubicacion"), "setPoint(-2.2, -79.95)");
            Assign(page, "Todos");
            Assert.Equal("sinGrupo", (await Create(page, "todos")).identificador);

            Place(page, "auto");
            Assign(page, "Vehiculo");
            Assert.True(Find<Picker>(page, "item_vehicle").IsVisible);
            // Here index 2 must give 860000000000003.
            Host.OnMain(() => Find<Picker>(page, "item_vehicle").SelectedIndex = 2);
            Assert.True(await Host.WaitFor(() => DataControl.identificador_grupoID == "860000000000003"));
            Assert.Equal("860000000000003", (await Create(page, "auto")).identificador);
        }

        [Fact]
        public async Task With_one_vehicle_zones_go_to_a_group()
        {
            var page = await Open(options: 1, setup: s =>
            {
                // Removes the second and third devices, so only the first vehicle is left.
                s.devices.RemoveRange(1, 2);
                // The vehicle list answers once this run's page shows the groups.
                var old = Host.OnMain(() => ListMenuItem.MenuList.Select(i => i.Page).ToList());
                // The wait has a 30000 limit; when it gives up, the held answer goes out anyway.
                var shown = Task.Run(() => Host.WaitFor(() => ListMenuItem.MenuList.FirstOrDefault(i => i.MenuTitle == "Herramientas de Control")?.Page is DataControl d
                    && !old.Contains(d) && Find<Picker>(d, "item_options").Items.Contains("Grupo"), 30000));
                // Only the answer to /events/data.json is held back until shown completes; every
                // other path answers at once.
                Harness.Server.Hold = path => path == "/events/data.json" ? shown : Task.CompletedTask;
            });
            Assert.True(await Host.WaitFor(() => Find<Button>(page, "crear_geozona").IsVisible));
            Place(page, "grupo");
            Host.Eval(Find<WebView>(page, "webviewubicacion"), "setPoint(-2.1, -79.9)");
            // The WebView call on the previous line already set the point.
            Host.Click(Find<Button>(page, "crear_geozona")); // no assignment chosen yet: nothing is sent
            Assert.True(Find<Picker>(page, "item_options").IsVisible);
            Assign(page, "Grupo");
            // Group index 0 must resolve to "Flota".
            Host.OnMain(() => Find<Picker>(page, "item_group").SelectedIndex = 0);
            Assert.True(await Host.WaitFor(() => DataControl.identificador_grupoID == "Flota"));
            Assert.Equal("Flota", (await Create(page, "grupo")).identificador);
        }

        [Fact]
        public async Task A_user_bound_to_a_group_creates_zones_for_that_group()
        {
            var page = await Open(options: 2, setup: s => s.users.First(u => u.userID == "admin").group = "Reparto");
            Assert.Equal(new[] { "Todos", "Vehiculo" }, Find<Picker>(page, "item_options").Items);
            Place(page, "reparto");
            Host.Eval(Find<WebView>(page, "webviewubicacion"), "setPoint(-2.1, -79.9)");
            Assign(page, "Todos");
            var zone = await Create(page, "reparto");
            Assert.Equal("Reparto", zone.identificador);

            // Signed out, the default group taken away, signed in again: the new page keeps none of it.
            var menu = (Menu)((NavigationPage)Harness.App.MainPage).CurrentPage;
            // Signs out through the menu's "Salir" item, confirmed with "Si".
            Host.OnMain(() => Find<ListView>(menu.Master, "ListMenu").SelectedItem = ListMenuItem.MenuList.First(i => i.MenuTitle == "Salir"));
            await Alert("Esta seguro que desea salir de la cuenta?", "Si");
            // The group is cleared on the server while signed out, so the next sign-in loads a
            // user without a group.
            Harness.Server.Store.users.First(u => u.userID == "admin").group = "";
            await StartTests.ToMenu();
            page = (DataControl)await StartTests.Open("Herramientas de Control");
            Assert.True(await Host.WaitFor(() => Find<Picker>(page, "item_options").Items.Count == 3));
            Place(page, "todos");
            Host.Eval(Find<WebView>(page, "webviewubicacion"), "setPoint(-2.2, -79.95)");
            Assign(page, "Grupo");
            Host.Click(Find<Button>(page, "crear_geozona")); // no group picked yet: nothing is sent
            Assign(page, "Todos");
            Assert.Equal("sinGrupo", (await Create(page, "todos")).identificador);
        }

        [Fact]
        public async Task At_most_20_zones_are_listed_and_cancel_deletes_none()
        {
            // 20 zones are added to the 3 seed zones, giving 23 stored, but the list must show
            // only 20.
            var page = await Open(zones: 20, setup: s => s.geozones.AddRange(Enumerable.Range(0, 20).Select(i =>
                new TrackingServer.Zone { geozoneID = "z" + i, description = "Z" + i, radio = 100, points = new() { new[] { -2.0, -79.0 } } })));
            Host.OnMain(() => Find<ListView>(page, "ListGeozonas").SelectedItem = Zones(page)[0]);
            Assert.True(await Host.WaitFor(() => Host.Dialogs.Any(d => d.IsOpen && d.Kind == "sheet")));
            Host.Answer("Cancelar");
            // The sheet is answered with "Cancelar", and the test waits until no dialog is open.
            Assert.True(await Host.WaitFor(() => !Host.Dialogs.Any(d => d.IsOpen)));
            // The pause gives any delete request time to reach the server before the count is
            // checked.
            await Task.Delay(500);
            // All 23 zones must still be stored, so cancelling deleted nothing.
            Assert.Equal(23, Harness.Server.Store.geozones.Count);
        }
    }
}
