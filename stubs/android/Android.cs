// Stand-in for the Android host (Mono.Android): the few types that Resource.designer.cs and MainActivity use.
using System;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Android fills the resource ids here; the stand-in has no resources to fill.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    /// <summary>The saved state of an activity; a launch from the launcher has none.</summary>
    public class Bundle
    {
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>What Android does when it starts the activity.</summary>
        internal void Create(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}
