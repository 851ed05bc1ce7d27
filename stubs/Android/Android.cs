// Stand-in for the Mono.Android types and the Android parts of Xamarin.Essentials and Shiny that the head calls.
using System;
using Android.App;
using Android.OS;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content
{
    public class Context { }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application : Content.Context
    {
        public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }

        public virtual void OnCreate() { }
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        /// <summary>
        /// In this stub Init only records the activity and ignores the bundle, while
        /// Xamarin.Essentials' Init also registers lifecycle callbacks so CurrentActivity follows
        /// later activities.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;
    }
}

namespace Shiny
{
    public static class AndroidShinyHost
    {
        public static void Init(Application application, ShinyStartup startup) => ShinyHost.Init(startup);
    }
}
