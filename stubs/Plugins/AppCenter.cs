// Stand-in for the Microsoft App Center analytics and crash-reporting SDK, which no registry here
// serves. No analytics service is reached: events are printed to the console.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("[AppCenter] started: " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Console.WriteLine("[AppCenter] event: " + name);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    // Only named as a service type at start.
    public static class Crashes
    {
    }
}
