// Test harness: starts the tracking server replacement and the app (through the platform start)
// on a data folder of its own, as a person would open the app on a phone.
using System;
using System.IO;
using Xamarin.Forms.Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Calvinix.Tests
{
    public static class Harness
    {
        // The running server replacement (its Store holds the accounts, vehicles, events).
        public static TrackingServer.Server Server { get; private set; }

        // The app's data folder (SQLite file, settings) of the last start.
        public static string DataFolder { get; private set; }

        public static App App { get; private set; }

        // fresh: a new data folder and a new server on a free loopback port. Not fresh: the app
        // starts again on the previous data folder against the same running server, as a second
        // run of the app on the same phone.
        public static App Start(bool fresh = true)
        {
            Host.Init();
            Host.Reset();
            lock (Calvinix.Platform.Toast.Shown) Calvinix.Platform.Toast.Shown.Clear();
            if (fresh || DataFolder == null)
            {
                Server?.Stop();
                Server = null;
                DataFolder = Path.Combine(Path.GetTempPath(), "calvinix-tests", Guid.NewGuid().ToString("N"));
            }
            if (Server == null)
                Server = TrackingServer.Server.Start("http://127.0.0.1:0");
            App = Calvinix.Platform.Start.Launch(DataFolder, Server.Url);
            return App;
        }

        // Runs f on the app's SQLite database of the last start.
        public static T Db<T>(Func<SQLite.SQLiteConnection, T> f)
        {
            using (var db = new SQLite.SQLiteConnection(Path.Combine(DataFolder, "CalviNixDB.db3")))
                return f(db);
        }

        // Stops the server and closes what the app left open (dialogs, popups, timers).
        public static void Stop()
        {
            Host.Reset();
            Server?.Stop();
            Server = null;
        }
    }
}
