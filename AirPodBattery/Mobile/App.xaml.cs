/*
 * Sets up the Xamarin.Forms application. It registers DataStore with the dependency service so
 * view models can resolve it, shows AppShell as the main page, and starts App Center analytics and
 * crash reporting whenever the app starts.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Xamarin.Forms;

using AirPodBattery.Services;
using AirPodBattery.Views;

namespace AirPodBattery.Mobile
{
    public partial class App : Application
    {

        public App()
        {
            InitializeComponent();

            DependencyService.Register<DataStore>();
            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
            AppCenter.Start("android={Your Android App secret here};" +
                   "uwp={Your UWP App secret here};" +
                   "ios={Your iOS App secret here}",
                   typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
