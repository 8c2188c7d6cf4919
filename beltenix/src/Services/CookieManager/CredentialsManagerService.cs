/*
 * Stores login credentials and session cookies in the settings store from CrossSettings.Current
 * and hands them back as a CookieContainer or NetworkCredential. Cookies are kept twice, as a JSON
 * list of Cookie objects and as a serialized container, and reading rebuilds the container from
 * both. Cookies whose stored authorization time is over an hour old are first renewed by posting
 * the stored login and password to Constants.authServiceUri, so SaveCredentials(login, password)
 * must run before renewal can work. Most failures are logged or swallowed and turned into default,
 * false or an empty container instead of being thrown.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;
using System;
using Xamarin.Forms.Internals;
using System.Net;
using System.Net.Http;
using System.Text;

namespace beltenix.Services.CookieManager
{
    public class CredentialsManagerService : ICredentialsManagerService
    {
        /// <summary>
        /// These are the settings keys. The cookie list and the container are written by
        /// SaveCredentials(CookieContainer), and the time by ReauthCookies.
        /// </summary>
        const string CookiesListKey = "CookiesListKey";
        const string CookieInformationKey = "CookieInformationKey";
        const string CookiesAuthorizationTimeKey = "CookiesAuthorizationTimeKey";
        const string LoginCredential = "LoginCredentialKey";
        const string PasswordCredential = "PasswordCredentialKey";
        readonly ISettings settings;

        public CredentialsManagerService()
        {
            settings = CrossSettings.Current;
        }

        /// <summary>
        /// Gets  credentials by type.
        /// </summary>
        /// <returns>The credentials.</returns>
        public T GetCredentials<T>()
        {

            var type = typeof(T);             
            try
            {
                // Any T other than CookieContainer or NetworkCredential gets default(T), as does
                // any exception, which is only written to the console.
                if (type.Equals(typeof(CookieContainer)))
                {
                    return (T)Convert.ChangeType(GetCookieCredentials(), typeof(CookieContainer));
                }

                if (type.Equals(typeof(NetworkCredential)))
                {
                    // Missing settings come back as empty strings, so a NetworkCredential is
                    // returned even when nothing was saved.
                    var login = settings.GetValueOrDefault(LoginCredential, string.Empty);
                    var password = settings.GetValueOrDefault(PasswordCredential, string.Empty);
                    return (T)Convert.ChangeType(new NetworkCredential(login, password), typeof(NetworkCredential));
                }

                return default(T);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Indicates if a credential is present
        /// </summary>
        /// <returns><c>true</c>, if credentials, <c>false</c> otherwise.</returns>
        /// <param name="cookieCredentials">If set to <c>true</c> is cookie credential.</param>
        public bool HasCredentials(bool cookieCredentials = false)
        {
            var hasCookieCredentials = settings.GetValueOrDefault(CookiesListKey, string.Empty) != string.Empty;
            var hasCustomCredentials = settings.GetValueOrDefault(PasswordCredential, string.Empty) != string.Empty;

            // With cookieCredentials true, only a non-empty cookie list counts; with false, only a
            // non-empty password counts, so a stored login alone gives false.
            return (hasCookieCredentials && cookieCredentials) || (!cookieCredentials && hasCustomCredentials);
        }

        /// <summary>
        /// Resets the credentials.
        /// </summary>
        public void ResetCredentials()
        {
            try
            {
                // The authorization time is left in place; only the two cookie entries and the
                // login and password are removed.
                settings.Remove(CookiesListKey);
                settings.Remove(CookieInformationKey);
                settings.Remove(LoginCredential);
                settings.Remove(PasswordCredential);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Saves any cookies
        /// </summary>
        /// <returns>The credentials.</returns>
        /// <param name="container">Container.</param>
        public bool SaveCredentials(CookieContainer container)
        {
            try
            {
                // Sizes the array by the total cookie count, then copies the cookies GetCookies
                // returns for Constants.authServiceUri. Both the list and the whole container are
                // stored as JSON, and any exception yields false.
                Cookie[] cookies = new Cookie[container.Count];
                container.GetCookies(new Uri(Constants.authServiceUri)).CopyTo(cookies, 0);
                var cookiesJson = JsonConvert.SerializeObject(cookies);
                settings.AddOrUpdateValue(CookiesListKey, cookiesJson);
                settings.AddOrUpdateValue(CookieInformationKey, JsonConvert.SerializeObject(container));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the given login and password.
        /// </summary>
        /// <returns>The credentials.</returns>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        public bool SaveCredentials(string login, string password)
        {
            try
            {
                // Stores the values as given, with no check for null or empty.
                settings.AddOrUpdateValue(LoginCredential, login);
                settings.AddOrUpdateValue(PasswordCredential, password);
                return true;

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets cookie credentials.
        /// Refreshes cookies if needed
        /// </summary>
        /// <returns>The cookie credentials.</returns>
        private CookieContainer GetCookieCredentials()
        {
            // Without a saved cookie list, an empty container is returned and no renewal is
            // attempted.
            if (settings.Contains(CookiesListKey))
            {
                try
                {
                    // A missing time defaults to DateTime.MinValue, so cookies never stamped by
                    // ReauthCookies are always renewed. A time stamped 90 minutes ago exceeds the
                    // one-hour limit and triggers renewal; one stamped 30 minutes ago does not.
                    var cookiesTime = settings.GetValueOrDefault(CookiesAuthorizationTimeKey, DateTime.MinValue);
                    var currentDate = DateTime.Now;

                    if ((currentDate.ToUniversalTime() - cookiesTime.ToUniversalTime()) > TimeSpan.FromHours(1))
                    {

                        var login = settings.GetValueOrDefault(LoginCredential, string.Empty);
                        var password = settings.GetValueOrDefault(PasswordCredential, string.Empty);

                        // Wait blocks the calling thread until the login request finishes.
                        // ReauthCookies catches its own exceptions, so a failed renewal falls
                        // through to reading the old cookies.
                        ReauthCookies(login, password).Wait();
                    }

                    // The container is rebuilt from its serialized form, then every cookie from
                    // the list is added under Constants.authServiceUri. Any exception here turns
                    // into an empty container.
                    var deserializedContainer = JsonConvert.DeserializeObject<CookieContainer>(settings.GetValueOrDefault(CookieInformationKey, string.Empty));

                    JsonConvert.DeserializeObject<System.Net.Cookie[]>(settings.GetValueOrDefault(CookiesListKey, string.Empty)).ForEach(x =>
                        deserializedContainer.Add(new Uri(Constants.authServiceUri), x));
                    return deserializedContainer;
                }
                catch (Exception)
                {
                    return new CookieContainer();
                }
            }
            else
            {
                return new CookieContainer();
            }
        }

        /// <summary>
        /// Reauthenticates the cookies, then saves them with the time of the login.
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User password.</param>
        async System.Threading.Tasks.Task ReauthCookies(string login, string password)
        {
            // The handler fills this container with the cookies the server sets, and
            // SaveCredentials stores them afterwards.
            var container = new CookieContainer();

            var handler = new HttpClientHandler
            {
                CookieContainer = container
            };

            using (HttpClient client = new HttpClient(handler))
            {
                try
                {
                    // JsonConvert.ToString quotes and escapes each value, so quotes or backslashes
                    // in the login or password still give valid JSON.
                    HttpContent content = new StringContent("{\"UserName\":" + JsonConvert.ToString(login) + ",\"UserPassword\":" + JsonConvert.ToString(password) + "}", Encoding.UTF8, "application/json");
                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.authServiceUri) { Content = content };
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    // Only a success status saves cookies and stamps the time. Otherwise nothing
                    // changes, so the next read finds the old time and tries again.
                    if (response.IsSuccessStatusCode)
                    {
                        var contents = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        SaveCredentials(container);
                        settings.AddOrUpdateValue(CookiesAuthorizationTimeKey, DateTime.Now);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }
    }
}
