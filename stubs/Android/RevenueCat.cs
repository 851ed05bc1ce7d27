// Billing stand-in for RevenueCat's Android binding. It answers unpaid: a purchase or restore makes an entitlement
// active only where a test's own call to Grant gave it to that user.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Com.Revenuecat.Purchases;

namespace Com.Revenuecat.Purchases
{
    public class Purchases
    {
        readonly Dictionary<string, EntitlementInfos> entitlements = new Dictionary<string, EntitlementInfos>();
        string appUserId = "$anonymous";

        public static Purchases SharedInstance { get; private set; }

        /// <summary>
        /// Context and key are ignored here, while the real Configure uses the key to set up the
        /// SDK against RevenueCat's servers.
        /// </summary>
        public static Purchases Configure(Context context, string apiKey) => SharedInstance = new Purchases();

        public void Identify(string appUserId) => this.appUserId = appUserId;

        /// <summary>For tests only: what a paid purchase would have given to that user.</summary>
        public void Grant(string appUserId, string entitlement) => EntitlementsOf(appUserId).Active[entitlement] = new EntitlementInfo();

        internal PurchaserInfo CurrentPurchaserInfo => new PurchaserInfo { Entitlements = EntitlementsOf(appUserId) };

        EntitlementInfos EntitlementsOf(string user) =>
            entitlements.TryGetValue(user, out var infos) ? infos : entitlements[user] = new EntitlementInfos();
    }

    public class Offerings
    {
        public Offering Current { get; } = new Offering();
    }

    public class Offering
    {
        public Package Lifetime { get; } = new Package();
    }

    public class Package { }

    public class PurchaseSuccessInfo
    {
        public PurchaserInfo PurchaserInfo { get; set; }
    }

    public class PurchaserInfo
    {
        public EntitlementInfos Entitlements { get; set; }
    }

    public class EntitlementInfos
    {
        public Dictionary<string, EntitlementInfo> Active { get; } = new Dictionary<string, EntitlementInfo>();
    }

    public class EntitlementInfo { }
}

namespace Xamarin.RevenueCat.Android.Extensions
{
    public static class PurchasesExtensions
    {
        /// <summary>
        /// Always a fresh Offerings with a Lifetime package here, while the real call fetches
        /// offerings from RevenueCat and Current can be null.
        /// </summary>
        public static Task<Offerings> GetOfferingsAsync(this Purchases purchases) => Task.FromResult(new Offerings());

        public static Task<PurchaseSuccessInfo> PurchasePackageAsync(this Purchases purchases, Activity activity, Package package) =>
            Task.FromResult(new PurchaseSuccessInfo { PurchaserInfo = purchases.CurrentPurchaserInfo });

        public static Task<PurchaserInfo> RestorePurchasesAsync(this Purchases purchases) => Task.FromResult(purchases.CurrentPurchaserInfo);
    }
}
