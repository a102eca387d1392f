// The start, standing in for the Android head project that the first commit lacks: runs the app
// with the data folder CALVINIX_DATA and the server TRACKING_SERVER until standard input closes,
// printing the page on screen after each line read.
using System;
using System.IO;
using Xamarin.Forms.Host;

namespace Calvinix.Platform
{
    public static class Program
    {
        public static void Main()
        {
            string data = Environment.GetEnvironmentVariable("CALVINIX_DATA");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Calvinix");
            Start.Launch(data, Environment.GetEnvironmentVariable("TRACKING_SERVER"));
            while (Console.ReadLine() != null)
                Console.WriteLine("[current] " + Host.CurrentPage?.GetType().FullName);
        }
    }
}
