/*
 * Shows modal dialogs through Acr.UserDialogs. One method shows a single-button message, and the
 * other shows a two-button confirmation and reports which button was tapped.
 */
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;

namespace AirPodBattery.Services
{
    public class AlertService : IAlertService
    {
        public async Task ShowMessage(string header, string message)
        {
            var alertConfig = new AlertConfig();
            alertConfig.Title = header;
            alertConfig.Message = message;
            alertConfig.OkText = "OK";
            await UserDialogs.Instance.AlertAsync(alertConfig);
        }


        /// <summary>
        /// Returns true when the user taps the OK button ("Yep") and false for "Nope".
        /// </summary>
        public async Task<bool> ShowAlertCancel(string header, string message)
        {
            var confirmConfig = new ConfirmConfig();
            confirmConfig.Title = header;
            confirmConfig.Message = message;
            confirmConfig.OkText = "Yep";
            confirmConfig.CancelText = "Nope";
            return await UserDialogs.Instance.ConfirmAsync(confirmConfig);
        }
    }
}
