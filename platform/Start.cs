// The start, standing in for the Android head project that the first commit lacks: it installs
// the platform (the Xamarin.Forms host stand-in), registers the app's platform classes, points
// the app's HTTP client at the tracking server replacement, and starts the app.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Host;

namespace Calvinix.Platform
{
    public static class Start
    {
        public static App Launch(string dataFolder, string server)
        {
            Host.Init();
            Directory.CreateDirectory(dataFolder);
            DependencyService.RegisterSingleton<Calvinix.Interface.ILocalDB>(new LocalDB(dataFolder));
            DependencyService.RegisterSingleton<Calvinix.Interface.IgetVersion>(new AppVersion());
            DependencyService.RegisterSingleton<Calvinix.IMessage>(new Toast());
            DependencyService.RegisterSingleton<Calvinix.Interface.IBaseUrl>(new BaseUrl());
            Plugin.Settings.CrossSettings.Folder = dataFolder;
            if (!string.IsNullOrEmpty(server))
                RestClient.client = new HttpClient(new ToServer(server));
            return Host.OnMain(() =>
            {
                var app = new App();
                Host.Run(app);
                return app;
            });
        }
    }

    // Sends every request to the server replacement, keeping its path and query.
    class ToServer : DelegatingHandler
    {
        readonly Uri server;

        public ToServer(string server) : base(new HttpClientHandler())
        {
            this.server = new Uri(server.TrimEnd('/') + "/");
        }

        // As over a phone's network, a reply comes in a later turn of the main thread than its
        // request, never within the step that sent it.
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await Task.Yield();
            request.RequestUri = new Uri(server, request.RequestUri.PathAndQuery.TrimStart('/'));
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
