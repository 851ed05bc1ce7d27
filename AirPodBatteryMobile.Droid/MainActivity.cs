/*
 * The Android launcher activity sets up Essentials, Forms and the dialog library against itself.
 * It then registers the Android purchase and alert services behind their shared interfaces, and
 * only after that loads the shared App.
 */
using Acr.UserDialogs;
using AirPodBattery.Mobile;
using AirPodBattery.Services;
using Android.App;
using Android.OS;
using Xamarin.Forms;

namespace AirPodBatteryMobile.Droid
{
    [Activity(Label = "AirPodBattery", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            UserDialogs.Init(this);

            // Registered ahead of LoadApplication so they are in place before the shared App is
            // built.
            DependencyService.Register<IRevenueCatService, RevenueCatService>();
            DependencyService.Register<IAlertService, AlertService>();

            LoadApplication(new App());
        }
    }
}
