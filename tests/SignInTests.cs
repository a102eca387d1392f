/*
 * Tests the sign-in flow: the Login page, the AlertaView acceptance step, restarts through
 * AutoLogin, PINLogin or fingerprint, and the Menu with its logout. Each test starts the harness.
 * Harness.Start(fresh: false) then builds the app again on the same storage, and the stored
 * LoginDataTable and ConfigTable rows together with the server's sessions decide which page comes
 * first. Rows reads local tables, Top gives the page on top of the navigation stack, and Alert
 * matches open dialogs by part of their text. Tests that change static ConfigTableModel flags or
 * plugin switches reset them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalviNix.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Host;
using Xunit;

namespace Calvinix.Tests
{
    /// <summary>
    /// Dispose runs after each test, so every test begins from its own Harness.Start.
    /// </summary>
    public class SignInTests : IDisposable
    {
        public void Dispose() => Harness.Stop();

        /// <summary>
        /// CreateTable is called first so that reading a table the app has not written yet gives an
        /// empty list, which the Assert.Empty checks rely on.
        /// </summary>
        static List<T> Rows<T>() where T : new() =>
            Harness.Db(db => db.CreateTable<T>() >= 0 ? db.Table<T>().ToList() : null);

        // The page on top of the app's navigation stack (the Menu, not its detail).
        static Page Top => ((NavigationPage)Harness.App.MainPage).CurrentPage;

        /// <summary>
        /// Matches part of the text of any open dialog, and a null message counts as empty.
        /// </summary>
        static bool Alert(string text) => Host.Dialogs.Any(d => d.IsOpen && (d.Message ?? "").Contains(text));

        /// <summary>
        /// First throws if no label has exactly this text.
        /// </summary>
        static Xamarin.Forms.View Tappable(Page page, string text) =>
            StartTests.All(page).OfType<Label>().First(l => l.Text == text);

        /// <summary>
        /// The menu entries live in the "ListMenu" ListView on the Master page.
        /// </summary>
        static ListView MenuList(Menu menu) => Host.Find<ListView>(menu.Master, "ListMenu");

        /// <summary>
        /// The titles are read from ItemsSource in order, so IndexOf gives the row to tap.
        /// </summary>
        static List<string> Titles(Menu menu) => ((IEnumerable<MenuItem>)MenuList(menu).ItemsSource).Select(i => i.MenuTitle).ToList();

        [Fact]
        public async Task Login_stores_the_session_and_refuses_empty_or_wrong_credentials()
        {
            Harness.Start();
            var login = (Login)Top;
            var password = Host.Find<Entry>(login, "password_txt");

            // The eye shows the password; the two links open their popups.
            Host.Tap(StartTests.All(login).OfType<Image>().First(i => i.GestureRecognizers.Count > 0));
            // The eye is the first image that has a gesture recognizer, and tapping it turns
            // IsPassword off.
            Assert.False(password.IsPassword);
            Host.Tap(Tappable(login, "Olvidó su contraseña?"));
            // Each link pushes a popup, and the newest one is last on PopupStack.
            Assert.True(await Host.WaitFor(() => PopupNavigation.PopupStack.LastOrDefault() is Calvinix.View.Login.Pass_reset));
            Host.Tap(Tappable(login, "Soporte / Servicio al cliente"));
            Assert.True(await Host.WaitFor(() => PopupNavigation.PopupStack.LastOrDefault() is Calvinix.View.OnSupportModal));
            Host.Reset();

            await StartTests.SignIn("admin@calvinix.test", "");
            // An empty password is refused before any credentials are checked.
            Assert.True(await Host.WaitFor(() => Alert("completar los datos")));
            Host.Answer("Aceptar");

            await StartTests.SignIn("admin@calvinix.test", "wrong");
            Assert.True(await Host.WaitFor(() => Alert("invalida")));
            Host.Answer("Aceptar");
            // A wrong password clears the mail field and writes no login row.
            Assert.True(await Host.WaitFor(() => Host.Find<Entry>(login, "correo_txt").Text == ""));
            Assert.Empty(Rows<LoginDataTable>());

            await StartTests.SignIn("admin@calvinix.test", "admin123");
            Assert.True(await Host.WaitFor(() => Top is AlertaView));
            // Before the alert is accepted, the row holds IsLogin "False" and the token of the
            // newest server session.
            var row = Assert.Single(Rows<LoginDataTable>());
            var session = Harness.Server.Store.sessions.Last();
            Assert.Equal(("calvinix", "admin", "False", session.token), (row.Account, row.UserID, row.IsLogin, row.Token));
            var config = Assert.Single(Rows<ConfigTable>());
            // A first sign-in stores AutoLogin "True", LoginPin "False" and Pin 1234, the PIN
            // typed later at 484.
            Assert.Equal(("True", "False", 1234), (config.AutoLogin, config.LoginPin, config.Pin));
            // Eleven notification categories are seeded on a successful sign-in.
            Assert.Equal(11, Rows<ListNotiTNTable>().Count);
            Assert.Contains(Harness.Server.Store.Mails, m => m.Kind == "session" && m.User == "admin");
            Assert.Contains(Harness.Server.Store.Mails, m => m.Kind == "login_alert" && m.User == "admin");
        }

        [Fact]
        public async Task Alert_lists_the_vehicle_numbers_cancel_clears_and_accept_opens_the_menu()
        {
            Harness.Start();
            // The plain user is bound to a group: its vehicles come one by one (getNumber, getDataNumber).
            await StartTests.SignIn("user@calvinix.test", "user123");
            Assert.True(await Host.WaitFor(() => Top is AlertaView));
            var list = Host.Find<ListView>(Top, "list_number");
            Assert.True(await Host.WaitFor(() => list.ItemsSource != null));
            var rows = ((IEnumerable<dataNumberShow>)list.ItemsSource).ToList();
            // The user's three vehicles are fetched one by one; the admin's at 354 come in one
            // call.
            Assert.Equal(3, rows.Count);
            // Number joins the vehicle's phone numbers, each followed by " / ".
            Assert.Contains(rows, r => r.Descript == "Camion 01" && r.Number == "0991234567 / 0987654321 / ");

            // Cancel at the alert step signs out completely, leaving all three local tables empty.
            Host.Click(Host.Find<Button>(Top, "Cancelar"));
            Assert.True(await Host.WaitFor(() => Top is Login));
            Assert.Empty(Rows<LoginDataTable>());
            Assert.Empty(Rows<ConfigTable>());
            Assert.Empty(Rows<ListNotiTNTable>());

            // The admin has no group: all the account's vehicles come at once (getVehicleAll).
            await StartTests.SignIn("admin@calvinix.test", "admin123");
            Assert.True(await Host.WaitFor(() => Top is AlertaView));
            list = Host.Find<ListView>(Top, "list_number");
            Assert.True(await Host.WaitFor(() => list.ItemsSource != null));
            Assert.Equal(3, ((IEnumerable<dataNumberShow>)list.ItemsSource).Count());

            Host.Click(Host.Find<Button>(Top, "Aceptar"));
            Assert.True(await Host.WaitFor(() => Top is Menu));
            // Only Aceptar sets IsLogin to "True" and records the account as accepted on the
            // server.
            Assert.Equal("True", Assert.Single(Rows<LoginDataTable>()).IsLogin);
            Assert.True(await Host.WaitFor(() => Harness.Server.Store.AlertsAccepted.Contains("calvinix")));
        }

        [Fact]
        public async Task AutoLogin_enters_with_a_valid_token_and_clears_an_unaccepted_or_deleted_one()
        {
            Harness.Start();
            // Signed in but the alert change never accepted: wiped, token deleted, back to Login.
            await StartTests.SignIn("admin@calvinix.test", "admin123");
            Assert.True(await Host.WaitFor(() => Top is AlertaView));
            // The token is read before the restart because the restart deletes it.
            string token = Rows<LoginDataTable>()[0].Token;
            Harness.Start(fresh: false);
            Assert.IsType<AutoLogin>(Top);
            // AutoLogin sees IsLogin still "False", asks for the change to be accepted, then wipes
            // the row and deletes the session on the server.
            Assert.True(await Host.WaitFor(() => Alert("aceptar el cambio")));
            Host.Answer("OK");
            Assert.True(await Host.WaitFor(() => Top is Login));
            Assert.Empty(Rows<LoginDataTable>());
            Assert.DoesNotContain(Harness.Server.Store.sessions, s => s.token == token);

            await StartTests.ToMenu();
            token = Rows<LoginDataTable>()[0].Token;
            Harness.Start(fresh: false);
            // With an accepted session and a token that is still valid, a restart goes straight to
            // the Menu.
            Assert.True(await Host.WaitFor(() => Top is Menu));

            // Deleting the session on the server makes the stored token unknown to it on the next
            // start.
            Harness.Server.Store.sessions.RemoveAll(s => s.token == token);
            Harness.Start(fresh: false);
            Assert.True(await Host.WaitFor(() => Alert("No tiene un Token")));
            Host.Answer("OK");
            Assert.True(await Host.WaitFor(() => Top is Login));
            Assert.Empty(Rows<LoginDataTable>());
            // An unknown token wipes both the login row and the config row.
            Assert.Empty(Rows<ConfigTable>());
        }

        [Fact]
        public async Task Pin_and_fingerprint_open_the_menu_and_a_wrong_pin_or_finger_is_refused()
        {
            Harness.Start();
            await StartTests.ToMenu();
            // Written straight to the table, so the next start asks for PIN 2468.
            StartTests.Sql("UPDATE ConfigTable SET LoginPin = 'True', Pin = 2468");
            Harness.Start(fresh: false);
            var pin = Assert.IsType<PINLogin>(Top);
            // Keys are buttons named by the Spanish digit words, so this types 2466.
            foreach (var key in new[] { "Dos", "Cuatro", "Seis", "Seis" })
                Host.Click(Host.Find<Button>(pin, key));
            Assert.True(await Host.WaitFor(() => Alert("PIN no valido")));
            Host.Answer("Aceptar");
            // A wrong PIN clears the PINCode entry for another try.
            Assert.True(await Host.WaitFor(() => Host.Find<Entry>(pin, "PINCode").Text == ""));
            foreach (var key in new[] { "Dos", "Cuatro", "Seis", "Ocho" })
                Host.Click(Host.Find<Button>(pin, key));
            Assert.True(await Host.WaitFor(() => Top is Menu));

            ConfigTableModel.SwitchFinger = true;
            ConfigTableModel.PinDefined = true;
            // With SwitchFinger and PinDefined set, the start goes through the fingerprint check
            // and the sensor accepts by default.
            Harness.Start(fresh: false);
            Assert.True(await Host.WaitFor(() => Top is Menu));

            var sensor = (Plugin.Fingerprint.FingerprintImplementation)Plugin.Fingerprint.CrossFingerprint.Current;
            sensor.Authenticates = false;
            try
            {
                Harness.Start(fresh: false);
                // A refused finger raises an error, and after it the app falls back to PINLogin.
                Assert.True(await Host.WaitFor(() => Alert("Error autenticando")));
                Host.Answer("Ok");
                Assert.True(await Host.WaitFor(() => Top is PINLogin));
            }
            finally { sensor.Authenticates = true; ConfigTableModel.SwitchFinger = false; }
        }

        [Fact]
        public async Task Menu_shows_control_tools_to_the_admin_only_opens_items_and_logs_out()
        {
            Harness.Start();
            // The plain user's menu has no "Herramientas de Control". The test waits for "Salir"
            // because the menu list fills in after the page appears.
            var menu = await StartTests.ToMenu("user@calvinix.test", "user123");
            Assert.True(await Host.WaitFor(() => Titles(menu).Contains("Salir")));
            Assert.DoesNotContain("Herramientas de Control", Titles(menu));

            // A second Harness.Start begins again from a new app, so the admin signs in from
            // Login.
            Harness.Start();
            menu = await StartTests.ToMenu();
            Assert.True(await Host.WaitFor(() => Titles(menu).Contains("Salir")));
            Assert.Contains("Herramientas de Control", Titles(menu));

            // 8 unread messages: the notifications item is red.
            var list = MenuList(menu);
            // Row 2 is the notifications item, coloured "Red" while there are unread messages.
            Assert.Equal("Red", ListMenuItem.MenuList[2].color);

            // A tap on a row (as the platform sends it) opens its page and clears the selection.
            Host.OnMain(() => list.NotifyRowTapped(Titles(menu).IndexOf("Eventos"), null));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is EventDetailView));
            Assert.Null(list.SelectedItem);

            // The token is kept so the test can check that the logout deleted its session.
            string token = Rows<LoginDataTable>()[0].Token;
            Host.OnMain(() => list.NotifyRowTapped(Titles(menu).IndexOf("Salir"), null));
            Assert.True(await Host.WaitFor(() => Alert("desea salir")));
            Host.Answer("Si");
            Assert.True(await Host.WaitFor(() => Top is Login));
            var row = Assert.Single(Rows<LoginDataTable>());
            // Logout keeps the row with the mail but sets IsLogin to "False" and clears the token,
            // and it turns AutoLogin off.
            Assert.Equal(("admin@calvinix.test", "False", null), (row.Mail, row.IsLogin, row.Token));
            Assert.Equal("False", Assert.Single(Rows<ConfigTable>()).AutoLogin);
            Assert.DoesNotContain(Harness.Server.Store.sessions, s => s.token == token);

            // Another user signs in over the kept row: it is replaced, the categories seeded again.
            await StartTests.SignIn("user@calvinix.test", "user123");
            Assert.True(await Host.WaitFor(() => Top is AlertaView));
            // Signing in as another user replaces the kept row instead of adding a second one.
            Assert.Equal("user", Assert.Single(Rows<LoginDataTable>()).UserID);
            Assert.Equal(11, Rows<ListNotiTNTable>().Count);
        }

        [Fact]
        public async Task No_fingerprint_sensor_leads_to_the_pin_and_an_offline_logout_to_login_with_today_stored()
        {
            Harness.Start();
            await StartTests.ToMenu();
            // LastFecha is stored as today's date in the format "yyyy/MM/dd".
            string today = DateTime.Now.ToString("yyyy/MM/dd");
            Assert.Equal(today, Assert.Single(Rows<ConfigTable>()).LastFecha);

            ConfigTableModel.SwitchFinger = true;
            ConfigTableModel.PinDefined = true;
            var sensor = (Plugin.Fingerprint.FingerprintImplementation)Plugin.Fingerprint.CrossFingerprint.Current;
            var net = (Plugin.Connectivity.ConnectivityImplementation)Plugin.Connectivity.CrossConnectivity.Current;
            // With no sensor available, the fingerprint start shows an alert and goes on to
            // PINLogin.
            sensor.Available = false;
            try
            {
                Harness.Start(fresh: false);
                Assert.True(await Host.WaitFor(() => Alert("no tiene acceso a la huella")));
                Host.Answer("Ok");
                Assert.True(await Host.WaitFor(() => Top is PINLogin));
                // Types 1234, the default PIN stored at the first sign-in.
                foreach (var key in new[] { "Uno", "Dos", "Tres", "Cuatro" })
                    Host.Click(Host.Find<Button>(Top, key));
                Assert.True(await Host.WaitFor(() => Top is Menu && Titles((Menu)Top).Contains("Salir")));

                // Offline the token can't be deleted on the server; the logout still ends on Login.
                Host.OnMain(() => net.IsConnected = false);
                var menu = (Menu)Top;
                // The row is tapped while offline, so the token cannot be deleted on the server.
                Host.OnMain(() => MenuList(menu).NotifyRowTapped(Titles(menu).IndexOf("Salir"), null));
                Assert.True(await Host.WaitFor(() => Alert("desea salir")));
                Host.Answer("Si");
                Assert.True(await Host.WaitFor(() => Top is Login));
                // The offline logout still reaches Login and leaves LastFecha at today.
                Assert.Equal(today, Assert.Single(Rows<ConfigTable>()).LastFecha);
            }
            finally { sensor.Available = true; ConfigTableModel.SwitchFinger = false; Host.OnMain(() => net.IsConnected = true); }
        }
    }
}
