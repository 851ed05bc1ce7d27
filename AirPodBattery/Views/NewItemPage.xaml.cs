/*
 * A compiled XAML page whose bindings read a fresh NewItemViewModel made for each page instance.
 */
using AirPodBattery.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AirPodBattery.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewItemPage : ContentPage
    {
        public NewItemPage()
        {
            InitializeComponent();
            BindingContext = new NewItemViewModel();
        }
    }
}
