// Stand-in for the Xam.Plugin.Connectivity package, which no registry here serves: it reports
// the network as up; a test sets ConnectivityImplementation.IsConnected to change it, which
// raises ConnectivityChanged.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : IConnectivity
    {
        bool isConnected = true;

        public bool IsConnected
        {
            get => isConnected;
            set
            {
                if (isConnected == value) return;
                isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }
}
