/*
 * The process-wide Android application starts the Shiny host with the shared Startup and
 * configures RevenueCat's Purchases when it is created, before any activity runs.
 */
using System;
using Android.App;
using Android.Runtime;
using Com.Revenuecat.Purchases;
using Shiny;

namespace AirPodBatteryMobile.Droid
{
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            AndroidShinyHost.Init(this, new AirPodBattery.Startup());
            Purchases.Configure(this, "{Your RevenueCat API key here}");
        }
    }
}
