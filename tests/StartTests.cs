using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Host;
using Xunit;

namespace Calvinix.Tests
{
    public class StartTests : IDisposable
    {
        public void Dispose() => Harness.Stop();

        // Signs in through the Login page as a user would.
        public static async Task SignIn(string email, string password)
        {
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is Login));
            var page = Host.CurrentPage;
            Host.Find<Entry>(page, "correo_txt").Text = email;
            Host.Find<Entry>(page, "password_txt").Text = password;
            Host.Click(Host.Find<Button>(page, "login_button"));
        }

        // Signs in, presses Aceptar on the alert page and waits for the Menu: all its items listed
        // and the map's first sync of notifications (which repaints the menu) done.
        public static async Task<Menu> ToMenu(string email = "admin@calvinix.test", string password = "admin123")
        {
            await SignIn(email, password);
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is AlertaView));
            Host.Click(Host.Find<Button>(Host.CurrentPage, "Aceptar"));
            Menu menu = null;
            Assert.True(await Host.WaitFor(() => (menu = ((NavigationPage)Harness.App.MainPage).CurrentPage as Menu) != null
                && ListMenuItem.MenuList.Any(i => i.MenuTitle == "Salir")
                && !Host.Find<ActivityIndicator>(ListMenuItem.MenuList[0].Page, "await_notify").IsVisible, 30000));
            return menu;
        }

        // Selects the Menu's item with this title, as a tap does, and waits for its page.
        public static async Task<Page> Open(string title)
        {
            var item = Host.OnMain(() => ListMenuItem.MenuList.First(i => i.MenuTitle == title));
            var menu = (Menu)((NavigationPage)Harness.App.MainPage).CurrentPage;
            Host.OnMain(() => Host.Find<ListView>(menu.Master, "ListMenu").SelectedItem = item);
            Assert.True(await Host.WaitFor(() => Host.CurrentPage == item.Page));
            return item.Page;
        }

        // The element and everything under it (logical tree).
        public static IEnumerable<Element> All(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        public static void Sql(string sql) => Harness.Db(db => db.Execute(sql));

        // The page that App.OnStart chose, before that page moves on by itself.
        static Page Route(bool fresh = false)
        {
            var app = Harness.Start(fresh);
            return ((NavigationPage)app.MainPage).RootPage;
        }

        [Fact]
        public async Task Start_routes_to_login_pin_fingerprint_and_autologin()
        {
            Assert.IsType<Login>(Route(fresh: true));
            await SignIn("admin@calvinix.test", "admin123");
            Assert.True(await Host.WaitFor(() => Host.CurrentPage is AlertaView));

            // A PIN wins over the auto-login that the sign-in stored.
            Sql("UPDATE ConfigTable SET LoginPin = 'True'");
            Assert.IsType<PINLogin>(Route());

            // The fingerprint needs its switch and a defined PIN, and wins over both.
            ConfigTableModel.SwitchFinger = true;
            Assert.IsType<PINLogin>(Route());
            ConfigTableModel.PinDefined = true;
            Assert.IsType<FingerPrintView>(Route());

            ConfigTableModel.SwitchFinger = false;
            Sql("UPDATE ConfigTable SET LoginPin = 'False'");
            Assert.IsType<AutoLogin>(Route());
        }
    }
}
