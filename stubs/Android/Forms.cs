// Stand-in for Xamarin.Forms' Android platform: Forms.Init puts the host's platform services into Forms, and
// FormsAppCompatActivity loads the application that the text host (Stubs.Launcher) shows.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Stubs;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Device.PlatformServices = new HostPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
        }
    }

    class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class HostPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != MainLoop.Instance.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Instance.Post(_ => action(), null);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every named size is 14 here, while Android's Forms gives each NamedSize its own size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        /// <summary>
        /// Timers, tickers, hashing, web streams, storage, opening URIs and quitting all throw
        /// here, where Android's Forms carries them out.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        /// <summary>
        /// Only sets the current application here, while the Android platform also builds renderers
        /// and shows the main page.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            this.application = application;
        }

        protected override void OnStart() => application?.SendStart();
    }
}
