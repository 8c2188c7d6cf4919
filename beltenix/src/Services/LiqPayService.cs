/*
 * Builds a LiqPay checkout HTML form for an order. The amount is divided by a multiplier read from
 * app settings, so the payer is charged the grossed-up sum.
 */
using System;
using System.Threading.Tasks;
using LiqPay.SDK;
using beltenix.Models;
using Xamarin.Forms;

namespace beltenix.Services
{
    public class LiqPayService
    {
        private readonly AppSettingsService appSettings;

        public LiqPayService()
        {
            appSettings = new AppSettingsService();
        }

        public async Task<string> LiqPayRequest(string publicKey, string privateKey, double amount, string orderId, string description = "")
        {
            LiqPayClient liqPayClient = new LiqPayClient(publicKey, privateKey) { WithRenderPayButton = false };
            var multiplier = await appSettings.GetFeatureSettings(SettingsReference.LiqpayMoneyMultiplierId);
            // Default divisor; for example, an amount of 100 becomes about 102.83.
            var multiplierValue = 0.9725;
            if(multiplier != null)
            {                 
                // A failed parse leaves 0, and any magnitude of 0.001 or less falls back to the
                // default.
                double.TryParse(multiplier.Description?.Replace('.', Constants.separator), out var parsedMultiplier);
                multiplierValue = Math.Abs(parsedMultiplier) > 0.001 ? parsedMultiplier : 0.9725;
            }
            var request = new LiqPay.SDK.Dto.LiqPayRequest()
            {
                Amount = amount / multiplierValue,
                Currency = "UAH",
                OrderId = $"{orderId}_{Guid.NewGuid().ToString()}",
                Action = LiqPay.SDK.Dto.Enums.LiqPayRequestAction.Pay,
                Language = LiqPay.SDK.Dto.Enums.LiqPayRequestLanguage.Ru,
                Description = description ?? "",
                ResultUrl = "",
            };
            string htmlForm = liqPayClient.CNBForm(request);
            // Returns an empty string when the SDK produces a null or empty form.
            if (!String.IsNullOrEmpty(htmlForm))
            {
                return htmlForm;
            }
            return string.Empty;
        }
    }
}
