// Stand-in for the phone's network: every web request of the app goes to ZENLERIO_SERVER, whatever host its URL names.
using System;
using System.Net;

namespace Xamarin.Forms.Platform.Android
{
    class Routing : IWebRequestCreate
    {
        static bool registered;

        public static void Register()
        {
            if (registered)
                return;
            WebRequest.RegisterPrefix("http://", new Routing());
            WebRequest.RegisterPrefix("https://", new Routing());
            registered = true;
        }

        public WebRequest Create(Uri uri)
        {
            var server = new Uri(Environment.GetEnvironmentVariable("ZENLERIO_SERVER") ?? "http://127.0.0.1:5080");
#pragma warning disable SYSLIB0014
            return WebRequest.CreateHttp(new Uri(server, uri.PathAndQuery));
#pragma warning restore SYSLIB0014
        }
    }
}
