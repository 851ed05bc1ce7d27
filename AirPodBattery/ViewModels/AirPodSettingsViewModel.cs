/*
 * Backs the settings page: a fixed list of three entries, each with an Id, a label and an icon
 * glyph, and one command that takes the tapped entry's Id and runs the matching action. Entry 0
 * navigates to the pairing route. Entries 1 and 2 identify the stored user with RevenueCat, run a
 * purchase or a restore, and pass the returned flag to the data store's SetSubscribed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using AirPodBattery.Models;
using AirPodBattery.Services;
using AirPodBattery.Views;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace AirPodBattery.ViewModels
{
    class SettingItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Glyph { get; set; }
    }

    class AirPodSettingsViewModel : BaseViewModel
    {
        public ObservableCollection<SettingItem> SettingItems { get; set; }
        public ICommand SelectedItem { get; set; }

        public IDataStore<Item> DataStore => Xamarin.Forms.DependencyService.Get<IDataStore<Item>>();
        IRevenueCatService RevenueCatService = Xamarin.Forms.DependencyService.Get<IRevenueCatService>();

        public AirPodSettingsViewModel()
        {
            SettingItems = new ObservableCollection<SettingItem>();
            SettingItems.Add(new SettingItem { Id = 0, Name = "Pair new Galaxy Watch", Glyph = "\uf0fe" });
            SettingItems.Add(new SettingItem { Id = 1, Name = "Get premium features!", Glyph = "\uf3a5" });
            SettingItems.Add(new SettingItem { Id = 2, Name = "Restore Purchase", Glyph = "\uf359" });

            Title = "Settings";

            // The command's int parameter must equal one of the entry Ids above; any other value
            // falls through the switch and does nothing.
            SelectedItem = new Command<int>(async (itemId) =>
            {
                switch (itemId)
                {
                    case 0:
                        await Shell.Current.GoToAsync($"PairingPage");
                        break;
                    case 1:
                        // Identifying first ties the purchase to the id saved by
                        // MainViewModel.DoUser; when no id has been saved, the string "0" is sent
                        // instead.
                        await RevenueCatService.IdentifyUser(Preferences.Get("userId", "0"));
                        var madePurchase = await RevenueCatService.MakePurchase();
                        await DataStore.SetSubscribed(madePurchase);
                        break;
                    case 2:
                        await RevenueCatService.IdentifyUser(Preferences.Get("userId", "0"));
                        var restoredPurchase = await RevenueCatService.RestorePurchase();
                        await DataStore.SetSubscribed(restoredPurchase);
                        break;
                }
            });
        }
    }
}
