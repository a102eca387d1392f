/*
 * Boots the application. The constructor starts App Center analytics and crash reporting, then
 * reads the first stored login row and the first configuration row from the local database.
 * OnStart registers for OneSignal push notifications and chooses the first page from the settings
 * the constructor loaded, so the constructor must run first. The sleep and resume handlers toggle
 * shared flags on constant. ClenOldMessage deletes every stored message only when the installed
 * version parses to one specific number.
 */
using Calvinix.Interface;
using Com.OneSignal;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    public partial class App : Application
    {

        /// <summary>
        /// These hold text, not booleans, and OnStart compares them with "True". They keep "false"
        /// when no matching row exists.
        /// </summary>
        string autoLogin = "false";
        string loginpin = "false";
        string loginIn = "false";
        public App()
        {
            InitializeComponent();
            AppCenter.Start("ios={IOS_APP_SECRET};android={ANDROID_APP_SECRET}",
                               typeof(Analytics), typeof(Crashes));

            using (LocalCrudCnn conn = new LocalCrudCnn())
            {
                List<LoginDataTable> entry = conn.QueryLoginData();
                List<CalviNix.Model.ConfigTable> configRows = conn.QueryConfigTable();
                // Only the first row of each table is used. Any further rows are ignored.
                if (entry.Count > 0) { loginIn = entry[0].IsLogin; }

                if (configRows != null)
                {
                    if (configRows.Count > 0)
                    {
                        autoLogin = configRows[0].AutoLogin;
                        loginpin = configRows[0].LoginPin;
                    }
                }
            }
        }

        public void ClenOldMessage()
        {
            LoginDataTable _login = new LoginDataTable();
            var versiondevice = DependencyService.Get<IgetVersion>().GetVersion();
            // Strips the dots and parses what is left, so a version of "2.0.3" gives 203. Any
            // other non-digit character makes int.Parse throw.
            int version_instalada = int.Parse(versiondevice.Replace(".", ""));

            if (version_instalada == 2038 && _login._verificacion == false)
            {
                using (LocalCrudCnn conn = new LocalCrudCnn())
                {
                    conn.DelMessageAll();
                }
                _login._verificacion = true;
            }
        }

        protected override void OnStart()
        {
            OneSignal.Current.SetLocationShared(false);
            OneSignal.Current.RegisterForPushNotifications();

            // Pages are tried in this order: fingerprint, which needs both flags set; then PIN;
            // then auto-login; then the plain login page. The string checks are case-sensitive, so
            // a stored "true" does not match.
            if (ConfigTableModel.SwitchFinger && ConfigTableModel.PinDefined)
            {
                MainPage = new NavigationPage(new FingerPrintView())
                { BarBackgroundColor = Color.Black, BarTextColor = Color.White };
            }
            else if (loginpin.Equals("True"))
            {
                MainPage = new NavigationPage(new PINLogin())
                { BarBackgroundColor = Color.Black, BarTextColor = Color.White };
            }
            else if (autoLogin.Equals("True"))
            {
                MainPage = new NavigationPage(new AutoLogin())
                { BarBackgroundColor = Color.Black, BarTextColor = Color.White };
            }
            else
            {
                MainPage = new NavigationPage(new Login())
                { BarBackgroundColor = Color.Black, BarTextColor = Color.White };
            }
        }

        protected override void OnSleep()
        {
            // Sleep sets notificacionVista, but resume does not clear it; resume only restores
            // refreshMap.
            constant.refreshMap = false;
            constant.notificacionVista = true;
        }

        protected override void OnResume()
        {
            constant.refreshMap = true;
        }
    }
}
