// Stand-in for Xamarin.Essentials: the served package throws on every device call off a phone.
// Device facts come from this machine; the dialer and the browser are not opened: each call
// prints what it would open and records it in Opened so a test can check it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;
        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    public static class PhoneDialer
    {
        public static List<string> Opened { get; } = new List<string>();

        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Opened.Add(number);
            Console.WriteLine("[PhoneDialer] dial " + number);
        }
    }

    public static class Browser
    {
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(Uri uri)
        {
            Opened.Add(uri.AbsoluteUri);
            Console.WriteLine("[Browser] open " + uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
