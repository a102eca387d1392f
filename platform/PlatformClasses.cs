// The start, standing in for the Android head project that the first commit lacks: the app's
// platform classes that the shared code asks DependencyService for.
using System;
using System.Collections.Generic;

namespace Calvinix.Platform
{
    // The folder holding the SQLite file.
    public class LocalDB : Calvinix.Interface.ILocalDB
    {
        public LocalDB(string folder) { directorio = folder; }
        public string directorio { get; }
    }

    // The installed app's version, as the package manifest would give it.
    public class AppVersion : Calvinix.Interface.IgetVersion
    {
        public string GetVersion() => "2.0.40";
        public int GetBuild() => 40;
    }

    // A toast: printed and kept, so tests can read it.
    public class Toast : Calvinix.IMessage
    {
        public static readonly List<string> Shown = new List<string>();

        public void LongAlert(string message) => Show(message);
        public void ShortAlert(string message) => Show(message);

        static void Show(string message)
        {
            Console.WriteLine("[toast] " + message);
            lock (Shown) Shown.Add(message);
        }
    }

    // Where a page's relative links point: the app's folder (the phone's file:///android_asset/).
    public class BaseUrl : Calvinix.Interface.IBaseUrl
    {
        public string Get() => new Uri(AppContext.BaseDirectory).AbsoluteUri;
    }
}
