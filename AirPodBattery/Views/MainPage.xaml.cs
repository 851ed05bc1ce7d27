using AirPodBattery.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AirPodBattery.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        MainViewModel viewModel;

        /// <summary>
        /// Shell makes this page once a start, so the user is registered or logged in once a start.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new MainViewModel();
            viewModel.DoUser();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.DoBluetooth();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.StopBluetooth();
        }
    }
}
