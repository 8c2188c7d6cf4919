/*
 * Authenticates against a BPM OData backend and keeps the session data that other services use.
 * The constructor posts service credentials to an auth endpoint so that a static cookie container
 * gets filled. LoginAsync then looks up the customer account, copies it into the shared
 * "Connection" entry of Application.Current.Properties, and stores the ids in CrossSettings.
 * UpdateLoginDateAsync and SendPushNotificationTokenAsync read the stored user id and the BPMCSRF
 * cookie from the Connection's cookie container, so they only work after login and auth have run.
 * Every public async method catches all exceptions and reports failure as false, or reports
 * nothing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Services.Rest;
using Xamarin.Forms;

namespace beltenix.Services
{
    public class AuthorizationService
    {
        private readonly RestService restService;

        public bool IsConnected;
        /// <summary>
        /// Static, so all instances share it, and each constructor call or lazy getter call
        /// replaces it with a fresh container.
        /// </summary>
        static CookieContainer AuthCookie;

        public AuthorizationService()
        {
            CreateAuthCookie();
            restService = new RestService();
        }

        /// <summary>
        /// Creates the cookie lazily if it is still null, which also sends the blocking auth
        /// request.
        /// </summary>
        public CookieContainer GetCookie
        {
             get
            {
                if(AuthCookie == null)
                    CreateAuthCookie();
                return AuthCookie;
            }
            
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside an OData string literal, for example
        /// O'Neil becomes O''Neil; null stays null.
        /// </summary>
        private static string EscapeODataLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        public async Task<bool> LoginAsync(string login, string password)
        {
            try
            {
                // Strips formatting characters, so "+38 (050) 123-45-67" becomes "380501234567".
                var normalizedLogin = login.Replace(" ", "").Replace("-", "").Replace("+", "").Replace("_", "").Replace("(", "").Replace(")", "");
                // A local number like "0501234567" gets the "38" prefix and becomes
                // "380501234567"; because the result then starts with "3", the next rule never
                // fires on it.
                if (normalizedLogin.StartsWith("0"))
                    normalizedLogin = "38" + normalizedLogin;
                // Covers numbers like "80501234567", which become "380501234567".
                if (normalizedLogin.StartsWith("8"))
                    normalizedLogin = "3" + normalizedLogin;
                // Matches the normalized login against Code or the raw input against Phone, and
                // also requires the password and a non-empty Code.
                var query = $"AccountCollection?$filter=(Code eq '{EscapeODataLiteral(normalizedLogin)}' or Phone eq '{EscapeODataLiteral(login)}') and SxTrackPass eq '{EscapeODataLiteral(password)}' and Code ne ''";
                var users = (await restService.GetAsync<BpmDataContainer<System.Collections.Generic.List<User>>>(query)).Data;
                if (users.Result.Count == 0)
                    return false;
                var userId = "";
                var ownerId = "";
                var contactId = "";
                // If several accounts match, the last one wins both in Connection and in the
                // stored settings.
                foreach (var user in users.Result)
                {
                    userId = user.Id.ToString();
                    ownerId = user.OwnerId.ToString();
                    contactId = user.ContactId.ToString();
                    (((Application.Current.Properties)["Connection"] as Connection)).UserId = user.Id.ToString();
                    (((Application.Current.Properties)["Connection"] as Connection)).OwnerId = user.OwnerId.ToString();
                    (((Application.Current.Properties)["Connection"] as Connection)).User = user;
                    (Application.Current.Properties)["balance"] = user.SxBalance;
                    (Application.Current.Properties)["bonus"] = user.BonusAmount.ToString();
                }
                // Other services read these "User" and "Owner" keys to scope their queries.
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("User", userId);
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Owner", ownerId);
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Contact", contactId);
                var connectionJson = Newtonsoft.Json.JsonConvert.SerializeObject(((Application.Current.Properties)["Connection"] as Connection));
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Connection", connectionJson);
                return true;
            }
            catch (Exception)
            {
                // Any error gives false, including a missing "Connection" property or a null
                // response.
                return false;
            }
        }
        /// <summary>
        /// Runs synchronously. The handler routes response cookies into AuthCookie, and IsConnected
        /// is set only on a success status. Failures are ignored and leave it unchanged.
        /// </summary>
        public void CreateAuthCookie()
        {
            AuthCookie = new CookieContainer();
            var handler = new HttpClientHandler { CookieContainer = AuthCookie };
            using (var client = new HttpClient(handler))
            {
                try
                {
                    HttpContent content = new StringContent("{\"UserName\":\"" + Constants.bpmuser + "\",\"UserPassword\":\"" + Constants.bpmpassword + "\"}", Encoding.UTF8, "application/json");
                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.authServiceUri)
                    {
                        Content = content
                    };
                    // Blocks the calling thread until the response arrives.
                    var response = client.SendAsync(request).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        IsConnected = true;
                        ((Application.Current.Properties)["Connection"] as Connection).IsConnected = true;
                    }
                }
                catch (Exception)
                {

                }
            }

        }

        public async Task<bool> UpdateLoginDateAsync()
        {
            try
            {
                var userId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("User", string.Empty);
                // Throws if the BPMCSRF cookie is absent; the catch then turns that into false.
                var bpmCsrf = ((((Application.Current.Properties)["Connection"] as Connection)).Cookie).GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;
                var headers = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"BPMCSRF",  bpmCsrf },
                    { "Accept", "application/json;odata=verbose" },
                    { "MaxDataServiceVersion", "2.0" }
                };
                // Writes the current local time into SxLastFailedLoginDate.
                var param = new
                {
                    SxLastFailedLoginDate = DateTime.Now,
                };
                await restService.PutAsync($"AccountCollection(guid'{userId}')", param, headers);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Callers cannot tell whether the post succeeded, because every error is swallowed.
        /// </summary>
        public async Task SendPushNotificationTokenAsync(PushNotificationToken notificationToken)
        {
            try
            {
                var bpmCsrf = ((((Application.Current.Properties)["Connection"] as Connection)).Cookie).GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;
                var headers = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"BPMCSRF",  bpmCsrf },
                    { "Accept", "application/json;odata=verbose" },
                    { "MaxDataServiceVersion", "2.0" }
                };
                var param = new
                {
                    SxToken = notificationToken.NotificationToken,
                    SxServices = notificationToken.ServiceId,
                    SxAccount = notificationToken.UserId
                };
                await restService.PostAsync($"PushNotificationTokenCollection", param, headers);
            }
            catch (Exception)
            {
            }

        }
    }
}
