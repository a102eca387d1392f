/*
 * Holds a OneSignal notification builder and a vibration service as static, process-wide
 * properties.
 */
using Com.OneSignal.Abstractions;
using Plugin.Vibrate.Abstractions;
namespace Calvinix
{
    public class LocalNotify
    {
        public static XamarinBuilder notifi { get; set; }
        public static IVibrate vibrate { get; set; }
    }
}
