using System;
using System.IO;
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

        public static void Sql(string sql)
        {
            using (var db = new SQLite.SQLiteConnection(Path.Combine(Harness.DataFolder, "CalviNixDB.db3")))
                db.Execute(sql);
        }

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
