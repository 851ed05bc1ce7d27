/*
 * Implements IRevenueCatService over the shared RevenueCat Purchases instance: identifying a user,
 * buying the lifetime package of the current offering, and restoring purchases. Purchase and
 * restore report success only when the "premium" entitlement is active; purchasing runs against
 * Platform.CurrentActivity.
 */
using System;
using System.Threading.Tasks;
using AirPodBattery.Services;
using Android.Content;
using Com.Revenuecat.Purchases;
using Xamarin.Essentials;
using Xamarin.RevenueCat.Android.Extensions;

using Purchases = Com.Revenuecat.Purchases.Purchases;

namespace AirPodBatteryMobile.Droid
{
    class RevenueCatService : IRevenueCatService
    {
        public async Task<bool> IdentifyUser(String uid)
        {
            // Identify is not awaited, so this method returns true no matter what the call does.
            Purchases.SharedInstance.Identify((string)uid);
            return true;
        }

        public async Task<bool> MakePurchase()
        {
            // Any exception, including a null current offering or package, is turned into false.
            try
            {
                Offerings offerings = await Purchases.SharedInstance.GetOfferingsAsync();

                var package = offerings.Current.Lifetime;

                PurchaseSuccessInfo purchase = await Purchases.SharedInstance.PurchasePackageAsync(Platform.CurrentActivity, package);
                var activeSubscriptions = purchase.PurchaserInfo.Entitlements.Active;

                if (activeSubscriptions.ContainsKey("premium"))
                {
                    return true;
                }
                return false;
            }
            catch(Exception Ex)
            {
                return false;
            }
        }
        public async Task<bool> RestorePurchase()
        {
            // Unlike MakePurchase, exceptions here propagate to the caller.
            var restore = await Purchases.SharedInstance.RestorePurchasesAsync();
            var activeSubscriptions = restore.Entitlements.Active;
            if (activeSubscriptions.ContainsKey("premium"))
            {
                return true;
            }
            return false;
        }
    }
}
