// Stands in for LiqPay.SDK: builds the signed LiqPay checkout form (API v3) that the payment page submits.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LiqPay.SDK.Dto;
using Newtonsoft.Json;

namespace LiqPay.SDK.Dto.Enums
{
    /// <summary>
    /// Builds a POST form for LiqPay checkout. The request fields and public key go in as Base64
    /// JSON in data, with result_url only when it is non-empty. The signature is Base64 SHA-1 of
    /// private key, data and private key. A submit button is added only when WithRenderPayButton is
    /// set.
    /// </summary>
    public enum LiqPayRequestAction
    {
        Pay
    }

    public enum LiqPayRequestLanguage
    {
        Ru
    }
}

namespace LiqPay.SDK.Dto
{
    using LiqPay.SDK.Dto.Enums;

    public class LiqPayRequest
    {
        public double Amount { get; set; }
        public string Currency { get; set; }
        public string OrderId { get; set; }
        public string Description { get; set; }
        public string ResultUrl { get; set; }
        public LiqPayRequestAction Action { get; set; }
        public LiqPayRequestLanguage Language { get; set; }
    }
}

namespace LiqPay.SDK
{
    public class LiqPayClient
    {
        private const string CheckoutUrl = "https://www.liqpay.ua/api/3/checkout";
        private readonly string publicKey;
        private readonly string privateKey;

        public LiqPayClient(string publicKey, string privateKey)
        {
            this.publicKey = publicKey;
            this.privateKey = privateKey;
        }

        public bool WithRenderPayButton { get; set; }

        public string CNBForm(LiqPayRequest request)
        {
            var fields = new Dictionary<string, object>
            {
                ["version"] = 3,
                ["public_key"] = publicKey,
                ["action"] = request.Action.ToString().ToLowerInvariant(),
                ["amount"] = request.Amount,
                ["currency"] = request.Currency,
                ["description"] = request.Description,
                ["order_id"] = request.OrderId,
                ["language"] = request.Language.ToString().ToLowerInvariant()
            };
            if (!string.IsNullOrEmpty(request.ResultUrl))
                fields["result_url"] = request.ResultUrl;
            var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(fields)));
            string signature;
            using (var sha1 = SHA1.Create())
                signature = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(privateKey + data + privateKey)));
            return $"<form method=\"POST\" action=\"{CheckoutUrl}\" accept-charset=\"utf-8\">"
                + $"<input type=\"hidden\" name=\"data\" value=\"{data}\" />"
                + $"<input type=\"hidden\" name=\"signature\" value=\"{signature}\" />"
                + (WithRenderPayButton ? "<input type=\"submit\" value=\"Pay\" />" : "")
                + "</form>";
        }
    }
}
