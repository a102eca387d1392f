/*
 * Drives the settings page end to end on a hosted app, checking that each control writes to the
 * local ConfigTable or to the harness's server store and is shown again when read back. Each test
 * signs in through StartTests, waits for the map to finish loading, and opens "Configuración" from
 * the menu. Restart calls Harness.Start(fresh: false), which builds the app again over the stored
 * data, so the start page it chooses reflects what the test saved. Assertions read the page's
 * named controls, the ConfigTable row, the server store and the static flags on ConfigTableModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalviNix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Host;
using Xunit;

namespace Calvinix.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so Harness.Stop runs
    /// once per test whatever the outcome.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        public void Dispose() => Harness.Stop();

        /// <summary>
        /// Device key under which the server store holds the rules and tones of the vehicle listed
        /// as "Camion 01"; the assertions look that vehicle up by this key.
        /// </summary>
        const string Camion = "860000000000001";

        // Signs in, accepts the alert page and opens the settings.
        static async Task<config> OpenSettings()
        {
            // The harness has to be running before ToMenu can sign in, and Select then waits for
            // the map page that the sign-in leads to.
            Harness.Start();
            await StartTests.ToMenu();
            return await Select();
        }

        // Selects "Configuración" once the map is on screen and done loading (as a user waits for its
        // indicator).
        static async Task<config> Select()
        {
            // The wait is passed a limit of 30000 because the map load is slower than the other
            // waits. The page must be MapShow and its "await_notify" indicator hidden before the
            // menu item is opened.
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is MapShow map && !Get<ActivityIndicator>(map, "await_notify").IsVisible, 30000));
            // The cast to config throws if Open lands on any other page type.
            var page = (config)await StartTests.Open("Configuración");
            // Shown confirms both that the page is current and that the server's tones have
            // arrived, so later reads of the checkboxes see loaded values rather than defaults.
            Assert.True(await Shown(page));
            return page;
        }

        // The page is on screen and its tones (the admin's include "encendido") have come from the
        // server, as they do each time it appears.
        static Task<bool> Shown(config page) =>
            Host.WaitFor(() => Host.CurrentPage == page && Get<CheckBox>(page, "sonido_on").IsChecked);

        /// <summary>
        /// Every named control is fetched through this, so a misspelt name fails in Host.Find
        /// rather than in an assertion.
        /// </summary>
        static T Get<T>(Element page, string name) => Host.Find<T>(page, name);

        // The app again on the same phone: the page its start chose.
        static Page Restart() => ((NavigationPage)Harness.Start(fresh: false).MainPage).RootPage;

        /// <summary>
        /// Reads the first ConfigTable row on each evaluation, so a WaitFor that polls Conf sees
        /// new writes. First throws if the table is empty.
        /// </summary>
        static ConfigTable Conf => Harness.Db(db => db.Table<ConfigTable>().First());

        // Views with the given text (rows and buttons that carry no name).
        static List<T> WithText<T>(Element e, string text) where T : Xamarin.Forms.View =>
            StartTests.All(e).OfType<T>().Where(v => ((v as Label)?.Text ?? (v as Button)?.Text) == text).ToList();

        // Answers the sheet that tapping the picker label opens.
        static void Pick(config page, string label, string answer)
        {
            // The answer is queued before the tap so that the sheet the tap opens is answered with
            // it.
            Host.Answer(answer);
            Host.Tap(Get<Label>(page, label));
        }

        static async Task Alert(string message)
        {
            // The message must match exactly and is also the failure text. The first button of the
            // first open dialog is then pressed to close it.
            Assert.True(await Host.WaitFor(() => Host.Dialogs.Any(d => d.IsOpen && d.Message == message)), message);
            Host.Answer(Host.Dialogs.First(d => d.IsOpen).Buttons[0]);
        }

        /// <summary>
        /// Five pickers are set, and their stored forms are checked through the table and again on
        /// a new page after a restart.
        /// </summary>
        [Fact]
        public async Task Preferences_are_stored_and_shown_again()
        {
            var page = await OpenSettings();
            Pick(page, "picker_ascedesce", "Descendente");
            Pick(page, "selected_opt", "300");
            Pick(page, "selected_opt_time", "105 Segundos");
            Pick(page, "groupPicker", "Tipo de notificacion");
            Pick(page, "pickerOrderEvent", "Desde el evento mas antiguo");
            // Waits on the values of the last two picks: "Desde el evento mas antiguo" shows up as
            // orderEventDetail 0 and "Tipo de notificacion" as OrderMode 1.
            Assert.True(await Host.WaitFor(() => Conf.OrderMode == 1 && ConfigTableModel.orderEventDetail == 0));
            // "Descendente" is stored as AsceDesce 1, "300" as CantEvent 300, and "105 Segundos"
            // as SecondsRefresh 105.
            Assert.Equal((1, 300, 105), (Conf.AsceDesce, Conf.CantEvent, Conf.SecondsRefresh));

            // The next start (auto-login) builds a new settings page from what was stored.
            Assert.IsType<AutoLogin>(Restart());
            // The page from this Select is a new instance, so its labels can only come from the
            // stored row.
            page = await Select();
            // The refresh label shows "105", not the "105 Segundos" that was picked, because it is
            // built from the stored number.
            Assert.Equal(new[] { "Descendente", "300", "105", "Tipo de notificacion", "Desde el evento mas antiguo" },
                new[] { "picker_ascedesce", "selected_opt", "selected_opt_time", "groupPicker", "pickerOrderEvent" }.Select(n => Get<Label>(page, n).Text));
        }

        /// <summary>
        /// Walks one install through session, PIN and fingerprint settings, restarting after each
        /// change to see which start page is chosen.
        /// </summary>
        [Fact]
        public async Task Session_pin_and_fingerprint_switches_choose_the_next_start()
        {
            var page = await OpenSettings();
            // The session switch writes AutoLogin at once as the string "False" or "True", so no
            // wait is needed before reading Conf.
            Host.OnMain(() => Get<Switch>(page, "SwitchSession").IsToggled = false);
            Assert.Equal("False", Conf.AutoLogin);
            Host.OnMain(() => Get<Switch>(page, "SwitchSession").IsToggled = true);
            Assert.Equal("True", Conf.AutoLogin);

            // PIN switch: the form takes two equal 4-digit entries.
            Host.OnMain(() => Get<Switch>(page, "SwitchPIN").IsToggled = true);
            // Turning the PIN switch on shows the inline view_setpin form.
            Assert.True(Get<StackLayout>(page, "view_setpin").IsVisible);
            Host.OnMain(() => Get<Entry>(page, "EntryPIN").Text = "0852");
            Host.OnMain(() => Get<Entry>(page, "RepitPIN").Text = "0853");
            // The entries "0852" and "0853" differ, so agregar stays disabled until they match.
            Assert.False(Get<Button>(page, "agregar").IsEnabled);
            Host.OnMain(() => Get<Entry>(page, "RepitPIN").Text = "0852");
            Host.Click(Get<Button>(page, "agregar"));
            // Pin is stored as a number, so "0852" becomes 852 and loses its leading zero.
            Assert.Equal(852, Conf.Pin);

            // A PIN that starts with 0 opens the app.
            Assert.IsType<PINLogin>(Restart());
            // Typing "0852" on PINLogin still opens the app even though 852 was stored.
            Host.OnMain(() => Get<Entry>(Host.CurrentPage, "PINCode").Text = "0852");
            page = await Select();
            Host.OnMain(() => Get<Switch>(page, "SwitchFinger").IsToggled = true);
            // SwitchFinger is a static flag on ConfigTableModel, so it is polled there rather than
            // in the table.
            Assert.True(await Host.WaitFor(() => ConfigTableModel.SwitchFinger));

            // Fingerprint first; the stand-in sensor accepts the finger and the menu follows.
            Assert.IsType<FingerPrintView>(Restart());
            // After FingerPrintView the app reaches the map again, and both switches show as on.
            page = await Select();
            Assert.True(Get<Switch>(page, "SwitchPIN").IsToggled && Get<Switch>(page, "SwitchFinger").IsToggled);
            // Turning fingerprint off means the later restart at 127 goes back to PINLogin.
            Host.OnMain(() => Get<Switch>(page, "SwitchFinger").IsToggled = false);

            // The "Cambiar PIN" row opens SetPIN, which replaces the PIN.
            Host.Tap(WithText<Label>(page, "Cambiar PIN").Single());
            // The "Cambiar PIN" row pushes a separate SetPIN page that uses the same entry and
            // button names as the inline form.
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is SetPIN));
            var set = Host.CurrentPage;
            Host.OnMain(() => Get<Entry>(set, "EntryPIN").Text = "0678");
            Host.OnMain(() => Get<Entry>(set, "RepitPIN").Text = "0678");
            Host.Click(Get<Button>(set, "agregar"));
            // Saving in SetPIN returns to the same settings page, and Shown waits for it to be
            // current with its tones reloaded.
            Assert.True(await Shown(page));
            // "0678" is stored as 678.
            Assert.Equal(678, Conf.Pin);

            Assert.IsType<PINLogin>(Restart());
            Host.OnMain(() => Get<Entry>(Host.CurrentPage, "PINCode").Text = "0678");
            page = await Select();
            // With both PIN and session turned off, the next start falls through to Login.
            Host.OnMain(() => Get<Switch>(page, "SwitchPIN").IsToggled = false);
            Host.OnMain(() => Get<Switch>(page, "SwitchSession").IsToggled = false);
            Assert.IsType<Login>(Restart());
        }

        /// <summary>
        /// Rules are per vehicle on the server. This test loads them, edits and saves, then
        /// switches vehicles and back to prove that the saved rules are reloaded.
        /// </summary>
        [Fact]
        public async Task Alert_rules_load_from_and_save_to_the_server()
        {
            var page = await OpenSettings();
            // The array order fixes the order of names in the ticked string.
            string[] boxes = { "Bloqueo_Desbloqueo", "Grua", "Batt", "Geozone", "power_cout", "Notifi", "panico", "EncendidoChange", "velocidad", "off", "cmd_frontera" };
            // ticked joins the names of the checked boxes in array order, for example
            // "Grua,Batt,power_cout".
            Func<string> ticked = () => string.Join(",", boxes.Where(b => Get<CheckBox>(page, b).IsChecked));
            Pick(page, "pickerVehicle", "Camion 01");
            Assert.True(await Host.WaitFor(() => ticked() == "Bloqueo_Desbloqueo,panico,EncendidoChange,velocidad,off"));
            // The speed entry is filled from the server's rule for Camion 01 together with the
            // boxes.
            Assert.Equal("90", Get<Entry>(page, "SpeedKM").Text);

            Host.OnMain(() => Get<CheckBox>(page, "panico").IsChecked = false);
            Host.OnMain(() => Get<CheckBox>(page, "Grua").IsChecked = true);
            // Queued before ticking cmd_frontera, which raises a question that "Si" answers.
            Host.Answer("Si");
            Host.OnMain(() => Get<CheckBox>(page, "cmd_frontera").IsChecked = true);
            // Leaving the speed empty while velocidad is ticked makes the save refuse with the
            // speed alert below.
            Host.OnMain(() => Get<Entry>(page, "SpeedKM").Text = "");
            Host.Click(Get<Button>(page, "SaveNotifi"));
            await Alert("Por favor tiene que agregar la velocidad para control.");
            Host.OnMain(() => Get<Entry>(page, "SpeedKM").Text = "80");
            Host.Click(Get<Button>(page, "SaveNotifi"));
            await Alert("Alertas Guardadas.");
            // The saved rule string carries the new limit as overSpeed(80) and includes grua and
            // cmdfrontera.
            Assert.Equal("bloqueo(noSMS),grua,engineon(noSMS),overSpeed(80),engineoff(noSMS),cmdfrontera,alarmavibrar,equipovelocidad",
                Harness.Server.Store.Rules(Camion));

            Pick(page, "pickerVehicle", "Camioneta 02");
            // Camioneta 02 has its own set of rules, which replaces the boxes.
            Assert.True(await Host.WaitFor(() => ticked() == "Grua,Batt,power_cout"));
            Pick(page, "pickerVehicle", "Camion 01");
            // Going back to Camion 01 shows panico cleared and Grua and cmd_frontera ticked, so
            // the state was fetched from the server and not left over on the page.
            Assert.True(await Host.WaitFor(() => ticked() == "Bloqueo_Desbloqueo,Grua,EncendidoChange,velocidad,off,cmd_frontera"), ticked());
            Assert.Equal("80", Get<Entry>(page, "SpeedKM").Text);
        }

        /// <summary>
        /// Tones are stored on the server either under "all" or under one device key. The test
        /// saves both kinds, checks which one each vehicle shows, and plays every preview.
        /// </summary>
        [Fact]
        public async Task Alert_tones_load_save_and_play()
        {
            var page = await OpenSettings();
            // The box names carry a "sonido_" prefix that ticked adds back.
            string[] boxes = { "on", "off", "grua", "llegada", "salida", "boton", "velocidad", "poder" };
            Func<string> ticked = () => string.Join(",", boxes.Where(b => Get<CheckBox>(page, "sonido_" + b).IsChecked));
            // At first all_vehicles is ticked and every tone except grua is on.
            Assert.True(await Host.WaitFor(() => Get<CheckBox>(page, "all_vehicles").IsChecked && ticked() == "on,off,llegada,salida,boton,velocidad,poder"));

            Host.OnMain(() => Get<CheckBox>(page, "sonido_boton").IsChecked = false);
            Host.OnMain(() => Get<CheckBox>(page, "sonido_grua").IsChecked = true);
            Host.Click(WithText<Button>(page, "Guardar tonos").Single());
            await Alert("Tonos Modificados");
            // tones is the server store's list, read again after each save.
            var tones = Harness.Server.Store.tones;
            // Comparing the boxes with the stored names shows on saved as encendido, off as
            // apagado and poder as cortado. The unticked boton has no entry.
            Assert.Equal("encendido,apagado,grua,llegada,salida,velocidad,cortado", tones.Single(t => t.deviceID == "all").string_tonos);

            // One vehicle: its own tones.
            Host.OnMain(() => Get<CheckBox>(page, "vehicle_specific").IsChecked = true);
            // Ticking vehicle_specific clears all_vehicles, so the two boxes act as a pair.
            Assert.False(Get<CheckBox>(page, "all_vehicles").IsChecked);
            Pick(page, "pickerVehicle1", "Camion 01");
            // Camion 01 has no tones of its own yet, so it shows the "all" set just saved, which
            // includes grua and leaves out boton.
            Assert.True(await Host.WaitFor(() => ticked() == "on,off,grua,llegada,salida,velocidad,poder"), ticked());
            Host.OnMain(() => Get<CheckBox>(page, "sonido_on").IsChecked = false);
            Host.Click(WithText<Button>(page, "Guardar tonos").Single());
            await Alert("Tonos Modificados");
            // The save goes under the Camion key, without encendido.
            Assert.Equal("apagado,grua,llegada,salida,velocidad,cortado", tones.Single(t => t.deviceID == Camion).string_tonos);
            Pick(page, "pickerVehicle1", "Camioneta 02"); // follows the "all" tones
            // Camioneta 02 still shows encendido ticked, so the Camion save did not change the
            // "all" record.
            Assert.True(await Host.WaitFor(() => Get<CheckBox>(page, "sonido_on").IsChecked));
            Pick(page, "pickerVehicle1", "Camion 01");
            Assert.True(await Host.WaitFor(() => ticked() == "off,grua,llegada,salida,velocidad,poder"), ticked());

            // Each preview plays its sound.
            var player = (Plugin.SimpleAudioPlayer.SimpleAudioPlayerImplementation)Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
            // The player's PlayCount is read before the clicks so that only these clicks are
            // counted.
            int played = player.PlayCount;
            foreach (var b in WithText<Button>(page, "Escuchar")) Host.Click(b);
            // There are eight Escuchar buttons, and each click plays once.
            Assert.Equal(played + 8, player.PlayCount);
            Assert.True(player.LoadedLength > 0);
            Assert.DoesNotContain(Host.Dialogs, d => d.Message == "ALGO SALIO MAL CON LOS SONIDOS");
        }

        /// <summary>
        /// A device added to the server store after the first load has to appear in the picker when
        /// settings are opened again.
        /// </summary>
        [Fact]
        public async Task A_vehicle_added_on_the_server_is_offered_by_the_settings()
        {
            Harness.Start();
            await StartTests.ToMenu();
            // Waits until the initial three vehicles have loaded, so the fourth is added only
            // after that first fetch.
            Assert.True(await Host.WaitFor(() => constant.DeviceList?.Count == 3));
            var store = Harness.Server.Store;
            // The store is locked because the server can read it while the test is changing it.
            lock (store)
            {
                store.devices.Add(new TrackingServer.Device { deviceID = "860000000000004", description = "Moto 04", numberDev = "0991110004" });
                // The new device gets a single grua rule, which is then checked by its box.
                store.SetRules("860000000000004", "grua");
            }
            var page = await Select();
            Pick(page, "pickerVehicle", "Moto 04");
            Assert.True(await Host.WaitFor(() => Get<CheckBox>(page, "Grua").IsChecked));
        }

        [Fact]
        public async Task Offline_the_tones_show_every_sound()
        {
            Harness.Start();
            await StartTests.ToMenu();
            // The connectivity plugin is cast to its concrete class so the test can set
            // IsConnected.
            var net = (Plugin.Connectivity.ConnectivityImplementation)Plugin.Connectivity.CrossConnectivity.Current;
            Host.OnMain(() => net.IsConnected = false);
            // The finally block restores the connection even if an assertion fails, so the tests
            // after this one run online.
            try
            {
                // The admin's saved tones have no tow-truck sound; with no reply every sound is on.
                var page = await Select();
                // With no reply from the server, the tone boxes show grua ticked, which the
                // admin's saved tones leave off.
                Assert.True(await Host.WaitFor(() => Get<CheckBox>(page, "sonido_grua").IsChecked && Get<CheckBox>(page, "all_vehicles").IsChecked));
            }
            finally
            {
                Host.OnMain(() => net.IsConnected = true);
            }
        }

        /// <summary>
        /// A wrong current password is refused with an alert. The right one updates the password
        /// both on the server and in the stored login row.
        /// </summary>
        [Fact]
        public async Task New_password_row_changes_it_on_the_server_and_in_the_stored_login()
        {
            var page = await OpenSettings();
            Host.Tap(WithText<Label>(page, "Nueva contrasena").Single());
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is newPasswordView));
            var view = Host.CurrentPage;
            Host.OnMain(() => Get<Entry>(view, "OldPassword").Text = "wrong");
            Host.OnMain(() => Get<Entry>(view, "NewPassword").Text = "nueva456");
            Host.Click(Get<Button>(view, "cambiar"));
            // "wrong" does not match the admin's current password, so the view stays open with
            // this alert.
            await Alert("La Contraseña actual no concuerda porfavor verificar.");

            Host.OnMain(() => Get<Entry>(view, "OldPassword").Text = "admin123");
            Host.OnMain(() => Get<Entry>(view, "NewPassword").Text = "nueva456");
            Host.Click(Get<Button>(view, "cambiar"));
            // A successful change returns to the settings page that opened the view.
            Assert.True(await Shown(page));
            Assert.Equal("nueva456", Harness.Server.Store.users.Single(u => u.userID == "admin").password);
            // The local LoginDataTable keeps the new password as well, so the stored login matches
            // the server.
            Assert.Equal("nueva456", Harness.Db(db => db.Table<LoginDataTable>().First()).Pass);
        }
    }
}
