/*
 * Works with the signed-in user's account and contact records: lookups by phone for sign-in and
 * password reset, password and bonus updates, the profile and the birth date. Most calls go
 * through RestService. SaveUserBirthDate instead builds its own HttpClient with the session
 * cookies and sends Atom XML. The account id is read from the "User" setting and the owner contact
 * from "Owner". The birthday record's id is kept in "Anniv": GetUserInformationAsync fills it, and
 * SaveUserBirthDate reads it to choose between creating and updating. Failures are caught and
 * returned as empty, null or false values.
 */
namespace beltenix.Services
{
    #region Using Directives
    using Plugin.Settings;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using beltenix.Models;
    using beltenix.Models.Users;
    using beltenix.Services.Rest;
    using Xamarin.Forms;
    using static beltenix.Constants;
    #endregion

    public class UserProfileService : BaseOdataService
    {
        #region Fields

        private readonly RestService restService;

        #endregion

        #region Constructors
        public UserProfileService()
        {
            restService = new RestService();
        }
        #endregion

        #region Methods
        public async Task<string> GetUserCodeByPhoneAsync(string phone)
        {
            try
            {
                // FirstOrDefault gives null when no account has this phone, and reading Code on
                // null throws. So no match and a failed request both return an empty string.
                var requestUri = string.Format($"AccountCollection?$filter=Phone eq '{phone?.Replace("'", "''")}'");
                var response = await restService.GetAsync<BpmDataContainer<List<User>>>(requestUri);
                return response.Data.Result.FirstOrDefault().Code;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public async Task<Guid> GetUserIdByPhoneAsync(string phone, string smsKey)
        {
            try
            {
                // Both the phone and the smsKey must match. When nothing matches, the null result
                // throws and the method returns Guid.Empty.
                var requestUri = string.Format($"AccountCollection?$filter=Phone eq '{phone?.Replace("'", "''")}' and SxKey eq '{smsKey?.Replace("'", "''")}'");
                var response = await restService.GetAsync<BpmDataContainer<List<User>>>(requestUri);
                return response.Data.Result.FirstOrDefault().Id;
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }

        public async Task<bool> ResetPasswordRequestAsync(string phone, string code)
        {
            try
            {
                // The URI is the code and then an &Phone= parameter appended to
                // restorePasswordUri. The response body is ignored; only whether the GET succeeds
                // matters.
                var requestUri = string.Format(Constants.restorePasswordUri + code + "&Phone=" + phone);
                await restService.GetAsync(requestUri);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> UpdateUserPasswordAsync(Guid userGuid, string newPassword)
        {
            try
            {
                var requestUri = $"AccountCollection(guid'{userGuid.ToString()}')";
                var connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
                var csrfToken = connection.Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;

                var headers =
                    new Dictionary<string, string> { { "BPMCSRF", csrfToken }, { "Accept", "application/json;odata=verbose" }, { "MaxDataServiceVersion", "2.0" } };

                // The body carries only SxTrackPass.
                var request = new { SxTrackPass = newPassword };

                await restService.PutAsync(requestUri, request, headers);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<User> GetUserInformationAsync()
        {
            try
            {
                var userGuid = CrossSettings.Current.GetValueOrDefault("User", string.Empty);
                var requestUri =
                    string.Format($"AccountCollection?$filter=Id eq guid'{userGuid}'&$expand=SxMeestTarif,SxMeestTarifSea,SxMeestTarifTrain");
                var response = await restService.GetAsync<BpmDataContainer<List<User>>>(requestUri);
                var user = response.Data.Result.FirstOrDefault();
                // If no account matches, user is null and this check throws, so the method returns
                // null.
                if (user.ContactId != Guid.Empty)
                {
                    // The birth date is held in a separate anniversary record of the user's
                    // contact, found by contact id and one fixed anniversary type. The type id is
                    // upper-cased before it goes into the filter.
                    var requestBirth = $"ContactAnniversaryCollection?$filter=Contact / Id eq guid'{user.ContactId}' and AnniversaryType / Id eq guid'{"173d56d2-fdca-df11-9b2a-001d60e938c6".ToUpper()}'";
                    var responseBirth = await restService.GetAsync<BpmDataContainer<List<UserBithday>>>(requestBirth);
                    if (responseBirth.Data.Result.Count > 0)
                    {
                        user.DateBirth = responseBirth.Data.Result.FirstOrDefault().Date;
                        // Storing this record's id lets SaveUserBirthDate update it later instead
                        // of creating another one.
                        CrossSettings.Current.AddOrUpdateValue("Anniv", responseBirth.Data.Result.FirstOrDefault().Id.ToString());
                    }
                }

                return user;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<bool> SaveUserBirthDate(DateTime birthDate, string contactId)
        {

            var connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
            var cookieContainer = connection.Cookie;
            var httpClientHandler = new HttpClientHandler { CookieContainer = cookieContainer };

            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                try
                {
                    // The session cookies come from the handler's cookie container, and the CSRF
                    // token is added as a default header for this client.
                    var csrfToken = (Xamarin.Forms.Application.Current.Properties["Connection"] as Connection).Cookie
                                      .GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;

                    client.DefaultRequestHeaders.Add("BPMCSRF", csrfToken);

                    // The date uses the round-trip O format, which keeps the DateTime kind and the
                    // fractions of a second.
                    XElement content = new XElement(dsmd + "properties", new XElement(ds + "Date", birthDate.ToString("O")));

                    var requestUri = string.Empty;
                    var anniv = CrossSettings.Current.GetValueOrDefault("Anniv", string.Empty);
                    var method = HttpMethod.Put;
                    // With no stored anniversary id, a new record is POSTed with its type and
                    // contact. Otherwise only the date is PUT to the stored record.
                    if (string.IsNullOrEmpty(anniv))
                    {
                        requestUri = Constants.serverUri + "ContactAnniversaryCollection";
                        content.Add(new XElement(ds + "AnniversaryTypeId", "173d56d2-fdca-df11-9b2a-001d60e938c6"));
                        content.Add(new XElement(ds + "ContactId", contactId));
                        method = HttpMethod.Post;
                    }
                    else
                    {
                        requestUri = Constants.serverUri + $"ContactAnniversaryCollection(guid'{anniv}')"; //put
                    }

                    XElement root =
                        new XElement(
                            atom + "entry",
                            new XElement(
                                atom + "content",
                                new XAttribute("type", "application/xml"),
                                content));

                    string requestString = root.ToString();

                    HttpRequestMessage httpRequest = new HttpRequestMessage(method, requestUri)
                    {
                        Content = new StringContent(requestString, Encoding.UTF8, "application/atom+xml")
                    };

                    var response = await client.SendAsync(httpRequest);

                    // Only a successful POST returns a new entry worth reading, so a PUT response
                    // is not parsed.
                    if (response.IsSuccessStatusCode && method == HttpMethod.Post)
                    {
                        XDocument doc;
                        // DTDs are prohibited and no resolver is set, so parsing the response does
                        // not fetch external entities.
                        var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader reader = XmlReader.Create(response.Content.ReadAsStreamAsync().Result, readerSettings))
                        {
                            doc = XDocument.Load(reader);
                        }

                        // Remember the id of the created anniversary record
                        XElement elEntry = doc.Descendants(atom + "entry").FirstOrDefault();
                        CrossSettings.Current.AddOrUpdateValue("Anniv", GetDocumentNodeValue(elEntry, "Id"));
                    }
                    // A failed status returns false and leaves the Anniv setting unchanged.
                    return response.IsSuccessStatusCode;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public async Task<bool> ActivateBonusesAsync()
        {
            try
            {
                // SxBonusesActivatedUntil is set to the current UTC time, the same moment the flag
                // is set.
                var requestModel = new { SxBonusesActivated = true, SxBonusesActivatedUntil = DateTime.UtcNow };
                var connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
                var csrfToken = connection.Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;
                var requestUri = string.Format($"AccountCollection(guid'{CrossSettings.Current.GetValueOrDefault("User", string.Empty)}')");
                var headers =
                               new Dictionary<string, string> { { "BPMCSRF", csrfToken }, { "Accept", "application/json;odata=verbose" }, { "MaxDataServiceVersion", "2.0" } };

                await restService.PutAsync(requestUri, requestModel, headers);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<Owner> LoadOwnerInfoAsync()
        {
            try
            {
                // This reads one contact by key, so the response is a BpmContainer holding a
                // single Owner rather than a list. An empty "Owner" setting puts guid'' into the
                // URI.
                var requestUri = string.Format($"ContactCollection(guid'{CrossSettings.Current.GetValueOrDefault("Owner", string.Empty)}')");
                var response = await restService.GetAsync<BpmContainer<Owner>>(requestUri);

                return response.Data;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
