// Stand-in for the two Xamarin.Essentials classes the app calls (the served package only throws off a phone).
using System;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion => Environment.GetEnvironmentVariable("ZENLERIO_APP_VERSION") ?? "1.0";
    }

    public static class Vibration
    {
        public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

        public static void Vibrate(TimeSpan duration) => Console.WriteLine($"phone vibrated {duration.TotalMilliseconds:0} ms");
    }
}
