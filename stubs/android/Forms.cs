// Stand-in for Xamarin.Forms' Android platform: Forms.Init, FormsAppCompatActivity and the platform services
// that Device needs, running on the text screen's UI thread.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// The activity and bundle are ignored here; Xamarin.Forms uses the activity as its Android
        /// context.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices(Platform.Android.Screen.Current.Ui);
            Device.Info = new Platform.Android.ScreenInfo();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => Screen.Current.Load(application);
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class ScreenInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed 1080x1920 at scale 3; Xamarin.Forms reads the device's real display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class NoTicker : Ticker
    {
        protected override void DisableTimer() { }
        protected override void EnableTimer() { }
    }

    class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;

        public PlatformServices(UiThread ui) => this.ui = ui;

        public bool IsInvokeRequired => !ui.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here; Android reports the system's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Run(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => ui.StartTimer(interval, callback);
        /// <summary>
        /// Only prints the URI; on Android Xamarin.Forms opens it through an intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("opened " + uri);
        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        public void QuitApplication() => Screen.Current.Close();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                default: return 18;
            }
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("no streams on the text screen");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no storage on the text screen");
    }
}
