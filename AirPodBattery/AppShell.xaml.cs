/*
 * Builds the Shell from its XAML, then registers two pages as named navigation routes.
 */
using AirPodBattery.Views;
using Xamarin.Forms;

namespace AirPodBattery {
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();

            // Route names come from nameof, so renaming a page class also renames its route
            // string.
            Routing.RegisterRoute (nameof(NewItemPage), typeof(NewItemPage));
            Routing.RegisterRoute (nameof(PairingPage), typeof(PairingPage));
        }

    }
}
