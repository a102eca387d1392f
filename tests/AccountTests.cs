/*
 * Drives the signed-in app and its login page against the test server. Each test starts the
 * harness, acts through Host on the account, session, support and password-reset screens, and then
 * checks both the controls shown and what Harness.Server.Store recorded, such as renewals,
 * sessions and mails. xUnit makes a new instance for each test and disposes it afterwards, so
 * Dispose stops the harness after every test. A test that needs two app runs calls Harness.Stop
 * itself before starting the second one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvinix.View;
using Calvinix.View.CuentaUsuario;
using Calvinix.View.Login;
using Xamarin.Forms;
using Xamarin.Forms.Host;
using Xamarin.Forms.OpenWhatsApp;
using Xunit;
using Dialer = Xamarin.Essentials.PhoneDialer;

namespace Calvinix.Tests
{
    public class AccountTests : IDisposable
    {
        public void Dispose() => Harness.Stop();

        // Signs in as admin and opens the menu item with this title.
        static async Task<Page> Open(string title)
        {
            Harness.Start();
            await StartTests.ToMenu();
            return await StartTests.Open(title);
        }

        /// <summary>
        /// First throws when no label in the tree has exactly this text, so a renamed label fails
        /// the test at this point.
        /// </summary>
        static Label LabelOf(Element root, string text) => StartTests.All(root).OfType<Label>().First(l => l.Text == text);

        /// <summary>
        /// The dialog only has to contain the text, not match it, and it is closed by answering
        /// with the given button, OK by default.
        /// </summary>
        static async Task Alert(string contains, string answer = "OK")
        {
            Assert.True(await Host.WaitFor(() => Host.Dialogs.Any(d => d.IsOpen && d.Message.Contains(contains))));
            Host.Answer(answer);
        }

        [Fact]
        public async Task Account_lists_vehicles_opens_renew_or_extend_sends_the_request_and_dials()
        {
            var page = await Open("Cuenta");
            var list = Host.Find<ListView>(page, "ListTapped");
            List<ListAccountData> rows = null;
            // ItemsSource is read inside the wait because the list is filled only after the page's
            // load finishes; until then the cast gives null.
            Assert.True(await Host.WaitFor(() => (rows = (list.ItemsSource as List<ListAccountData>)) != null));
            // The three rows are checked in order: red, green and red expiry colours, with the
            // third row showing "Not Valid" in place of a date.
            Assert.Equal(new[] { Color.Red, Color.Green, Color.Red }, rows.Select(r => r.expiredColor));
            Assert.Equal("F. Vencimiento: Not Valid", rows[2].expired);

            // Row 1 is selected first only to check its button label. Row 0 is selected last, so
            // the request below is for that vehicle, "Camion 01".
            Host.OnMain(() => list.SelectedItem = rows[1]);
            Assert.Equal("Extender", Host.Find<Button>(page, "procesar").Text);
            Host.OnMain(() => list.SelectedItem = rows[0]);
            Assert.True(Host.Find<ContentView>(page, "popupPay").IsVisible);
            Assert.Equal("Renovar", Host.Find<Button>(page, "procesar").Text);
            // Picker index 1 yields the total "$90.00" and the content "Renovar 6 Meses", as the
            // two asserts below show.
            Host.OnMain(() => Host.Find<Picker>(page, "TimePicker").SelectedIndex = 1);
            Assert.Equal("Valor final: $90.00", Host.Find<Label>(page, "total").Text);

            Host.Click(Host.Find<Button>(page, "procesar"));
            await Alert("solicitud fue enviada");
            // Single also proves that the click sent exactly one renewal request.
            var renewal = Harness.Server.Store.Renewals.Single();
            Assert.Equal(("calvinix", "admin", "Camion 01"), (renewal.Account, renewal.User, renewal.Vehiculos));
            Assert.Equal("Renovar 6 Meses, Valor final: $90.00", renewal.Contenido);

            // Cleared so that the assert below counts only this button's call.
            Dialer.Opened.Clear();
            Host.Click(Host.Find<Button>(page, "btn_marcar"));
            Assert.Equal(new[] { "0991110001" }, Dialer.Opened);
        }

        [Fact]
        public async Task Sessions_are_listed_and_a_deleted_one_leaves_server_and_list()
        {
            var account = await Open("Cuenta");
            // The Cuenta page has exactly one toolbar item, and activating it must lead to the
            // Sesiones page.
            Host.OnMain(() => ((IMenuItemController)account.ToolbarItems.Single()).Activate());
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is Sesiones));
            var list = Host.Find<ListView>(Host.CurrentPage, "ListSession");
            List<Sesion> rows = null;
            Assert.True(await Host.WaitFor(() => (rows = list.ItemsSource as List<Sesion>)?.Count == 2));
            var old = rows.Single(r => r.ModeloCelular == "Pixel 7");
            // The expected text is built the way the row shows it: Unix seconds from the server
            // turned into local time and formatted with the default DateTime ToString.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                .AddSeconds(Harness.Server.Store.sessions.Single(s => s.token == old.Token).timestamp).ToLocalTime().ToString(), old.Timestamp);

            Host.OnMain(() => list.SelectedItem = old);
            await Alert("eliminar esta sesion", "SI");
            Assert.True(await Host.WaitFor(() => (list.ItemsSource as List<Sesion>).Count == 1));
            Assert.DoesNotContain(Harness.Server.Store.sessions, s => s.token == old.Token);
            // The one row left must be the session of the current sign-in.
            Assert.Equal(constant.token, ((List<Sesion>)list.ItemsSource)[0].Token);
        }

        [Fact]
        public async Task Support_opens_whatsapp_only_from_6_to_19_h_and_dials()
        {
            // The hour is read once at the start. From 6:00 to 19:59 the WhatsApp options must
            // show, and at other hours they must be hidden.
            int hour = DateTime.Now.Hour;
            bool open = hour >= 6 && hour <= 19;
            // Both recorders are cleared so that the final asserts see only the taps made in this
            // test.
            Chat.Opened.Clear();
            Dialer.Opened.Clear();

            Harness.Start();
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is Login));
            Host.Tap(LabelOf(Host.CurrentPage, "Soporte / Servicio al cliente"));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is OnSupportModal));
            var popup = Host.CurrentPage;
            Assert.Equal(open, Host.Find<StackLayout>(popup, "whatsapp_soporte").IsVisible);
            if (open) Host.Tap(LabelOf(popup, "Soporte"));
            Host.Tap(LabelOf(popup, "Servicio al Cliente"));
            // The second half runs in a new harness, signed in, on the Consulta page.
            Harness.Stop();

            var page = await Open("Consulta");
            Assert.Equal(open, Host.Find<StackLayout>(page, "whatsapp_ventas").IsVisible);
            Assert.Equal(open, Host.Find<Label>(page, "txt_button").IsVisible);
            if (open) Host.Tap(LabelOf(Host.Find<StackLayout>(page, "whatsapp_ventas"), "Ventas"));
            Host.Tap(LabelOf(page, "Servicio al Cliente"));

            // When the options are open, one chat is expected from the login popup and one from
            // Consulta, in that order; when closed, none. The dialer gets the same number once
            // from each page.
            Assert.Equal(open ? new[] { "+593900000001", "+593900000002" } : new string[0], Chat.Opened.Select(c => c.Phone));
            Assert.Equal(new[] { "0900000003", "0900000003" }, Dialer.Opened);
        }

        [Fact]
        public async Task Password_reset_sends_the_typed_email_or_the_signed_in_one()
        {
            Harness.Start();
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is Login));
            Host.Tap(LabelOf(Host.CurrentPage, "Olvidó su contraseña?"));
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is Pass_reset));
            var popup = Host.CurrentPage;
            var send = StartTests.All(popup).OfType<Button>().First(b => b.Text == "Enviar");
            // Spaces around the address are typed on purpose: the alert below must show the
            // address without them.
            Host.Find<Entry>(popup, "correo_txt_reset").Text = " user@calvinix.test ";
            Host.Click(send);
            await Alert("Se ha enviado a su correo: user@calvinix.test");
            Host.Find<Entry>(popup, "correo_txt_reset").Text = "nadie@calvinix.test";
            Host.Click(send);
            await Alert("no se encuentra registrado");
            // Single shows that the unregistered address sent no mail.
            Assert.Equal("user", Harness.Server.Store.Mails.Single(m => m.Kind == "password_reset").User);
            Harness.Stop();

            // In a new run, signed in, the reset comes from Configuración and goes to the
            // signed-in user's address without any typing.
            var config = await Open("Configuración");
            Host.Tap(LabelOf(config, "Restablecer contrasena"));
            await Alert("Se ha enviado a su correo: admin@calvinix.test");
            // The page's load of the alert tones ends before the server stops with the test.
            Assert.True(await Host.WaitFor(() => Host.Find<CheckBox>(config, "sonido_velocidad").IsChecked));
            // Single counts only the mails in the server store now in use.
            Assert.Equal("admin", Harness.Server.Store.Mails.Single(m => m.Kind == "password_reset").User);
        }
    }
}
