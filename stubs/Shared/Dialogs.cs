// Stand-ins for Acr.UserDialogs (dialogs written to the host's screen, the console) and Microsoft.AppCenter (does nothing).
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
    }

    public class ConfirmConfig : AlertConfig
    {
        public string CancelText { get; set; }
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public static void Init(object activity) { }

        public Task AlertAsync(AlertConfig config)
        {
            Console.WriteLine($"Alert: {config.Title}: {config.Message} [{config.OkText}]");
            return Task.CompletedTask;
        }

        /// <summary>No one can answer on the text host, so a confirmation is shown and cancelled.</summary>
        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            Console.WriteLine($"Confirm: {config.Title}: {config.Message} [{config.OkText}/{config.CancelText}] -> {config.CancelText}");
            return Task.FromResult(false);
        }
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes { }
}
