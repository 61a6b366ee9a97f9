// Stand-in for Plugin.DeviceInfo (not served by NuGet): the phone's id, OS version and fixed model words, from the settings.
using System;

namespace Plugin.DeviceInfo
{
    public enum Platform { Android }

    public class DeviceInfo
    {
        public string Id => Environment.GetEnvironmentVariable("ZENLERIO_DEVICE_ID") ?? "android-0001";
        public string Version => Environment.GetEnvironmentVariable("ZENLERIO_OS_VERSION") ?? "9.0";
        public Version VersionNumber => System.Version.Parse(Version.Contains(".") ? Version : Version + ".0");
        public string Model => "Phone";
        public string Manufacturer => "Maker";
        public Platform Platform => Platform.Android;
    }

    public static class CrossDeviceInfo
    {
        public static DeviceInfo Current { get; } = new DeviceInfo();
    }
}
