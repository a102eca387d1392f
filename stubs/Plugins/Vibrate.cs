// Stand-in for the Xam.Plugins.Vibrate package, which no registry here serves: the device's
// vibrator. The app only keeps a reference to it and never makes it vibrate.
using Plugin.Vibrate.Abstractions;

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
    }
}

namespace Plugin.Vibrate
{
    public class VibrateImplementation : IVibrate
    {
    }

    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new VibrateImplementation();
    }
}
