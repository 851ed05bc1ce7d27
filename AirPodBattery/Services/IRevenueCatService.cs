/*
 * Identifies the user to the purchase service, then buys or restores, each answering a bool.
 */
using System.Threading.Tasks;

namespace AirPodBattery.Services
{
    public interface IRevenueCatService
    {
        Task<bool> IdentifyUser(string uid);
        Task<bool> MakePurchase();
        Task<bool> RestorePurchase();
    }
}
