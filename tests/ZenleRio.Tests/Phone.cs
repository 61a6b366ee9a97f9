using System;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenleRio.Server;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleRio.Tests
{
    /// <summary>
    /// The server stand-in in-process on a free loopback port with fresh seed state, and the app launched on it
    /// as the launcher does (MainActivity on the Android stand-in).
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public const string Registered = "android-0001";
        readonly WebApplication web;

        public Factory Server { get; }
        public Screen Screen { get; private set; }

        public Phone(string device = Registered, Action<Factory> seed = null, bool offline = false)
        {
            web = Api.Build(new[] { "--urls", "http://127.0.0.1:0" });
            web.StartAsync().GetAwaiter().GetResult();
            Server = web.Services.GetRequiredService<Factory>();
            seed?.Invoke(Server);
            Environment.SetEnvironmentVariable("ZENLERIO_SERVER", web.Urls.First());
            Environment.SetEnvironmentVariable("ZENLERIO_DEVICE_ID", device);
            Environment.SetEnvironmentVariable("ZENLERIO_OFFLINE", offline ? "1" : null);
            App.CurrentLanguage = "EN";
            Screen = Screen.Launch(typeof(ZenleRio.Droid.MainActivity).Assembly);
        }

        /// <summary>The seed's phone after its PIN: the member page.</summary>
        public static Phone LoggedIn(Action<Factory> seed = null)
        {
            var phone = new Phone(Registered, seed);
            phone.Pin("1234");
            return phone;
        }

        public string Do(string line) => Screen.Do(line);

        public string Page => Screen.Page?.GetType().Name;

        public string Alert => Screen.Alert;

        public string Show() => Screen.Show();

        public void Pin(string pin)
        {
            for (var i = 0; i < 4; i++)
                Do($"type Opt{i + 1} {pin[i]}");
        }

        /// <summary>Types the OTP that the server last sent to the mobile, or a wrong one.</summary>
        public void Otp(string mobile, bool right = true)
        {
            var otp = Server.Otps[mobile];
            if (!right)
                otp = otp.Substring(0, 4) + (otp[4] == '9' ? '0' : (char)(otp[4] + 1));
            for (var i = 0; i < 5; i++)
                Do($"type Opt{i + 1} {otp[i]}");
        }

        /// <summary>Opens the flyout and picks the menu entry of that row.</summary>
        public string Menu(int row)
        {
            Do("menu");
            return Do($"select ListViewMenu {row}");
        }

        public string WaitForAlert(int seconds)
        {
            for (var i = 0; i < seconds * 10 && Alert == null; i++)
                Thread.Sleep(100);
            return Alert;
        }

        public void Dispose()
        {
            web.StopAsync().GetAwaiter().GetResult();
            web.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
