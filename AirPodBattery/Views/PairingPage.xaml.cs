/*
 * Code-behind for the pairing page: it binds a new PairingViewModel, turns on the iOS safe area,
 * calls the view model's StopBt each time the page disappears, and forwards the button click to
 * RemoveWatchUidFromPhone.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Microsoft.AppCenter.Crashes;
using AirPodBattery.ViewModels;
using AirPodBattery.Models;

namespace AirPodBattery.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PairingPage : ContentPage
    {
        PairingViewModel viewModel;

        public PairingPage()
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
            BindingContext = viewModel = new PairingViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Runs on every disappearance, including navigating away from the page.
            viewModel.StopBt();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            viewModel.RemoveWatchUidFromPhone();
        }
    }
}
