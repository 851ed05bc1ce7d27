/*
 * Shows the user a message under a header, as an awaitable task.
 */
using System.Threading.Tasks;

namespace AirPodBattery.Services
{
    public interface IAlertService
    {
        Task ShowMessage(string header, string message);
    }
}
