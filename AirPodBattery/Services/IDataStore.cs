/*
 * Backend calls that log in or register a user, link or unlink a watch by its user id, and record
 * subscription.
 */
using System.Threading.Tasks;

namespace AirPodBattery.Services
{
    public interface IDataStore<T>
    {
        Task LoginUser(string userId);
        Task RegisterUser(string userId);
        Task ConnectPhoneToWatch(string watchUserId);
        Task DisconnectPhoneToWatch(string watchUserId);
        Task SetSubscribed(bool isSubscribed);
    }
}
