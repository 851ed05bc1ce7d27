/*
 * Shows a XAML-built settings page and binds it to a new settings view model each time the page
 * appears.
 */
using AirPodBattery.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AirPodBattery.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AirPodSettingsPage : ContentPage
    {
        AirPodSettingsViewModel viewModel;
        public AirPodSettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each appearance replaces the binding context, so view-model state from an earlier
            // visit isn't carried over.
            this.BindingContext = viewModel = new AirPodSettingsViewModel();
        }
    }
}
