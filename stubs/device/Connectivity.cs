// Stand-in for Plugin.Connectivity (not served by NuGet): the phone is online unless ZENLERIO_OFFLINE=1.
using System;

namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected => Environment.GetEnvironmentVariable("ZENLERIO_OFFLINE") != "1";
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
