/*
 * Lists, creates and updates the current account's recipients in SxReceiverCollection.
 * GetRecipientsAsync loads all of the account's recipients in one request, fills in display text
 * on each, and can narrow the result to one id in memory. Create and update build the same
 * RecipientRequest, choosing address fields from the Door flag and the isPickup argument. They
 * send it with a CSRF token read from the Connection stored in Xamarin.Forms application
 * properties. Each method catches all exceptions and reports failure as an empty list or false.
 */
namespace beltenix.Services
{
    #region Using Directives
    using Plugin.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using beltenix.Models;
    using beltenix.Models.Requests;
    using beltenix.Services.Rest;
    using Xamarin.Forms;
    using static beltenix.Constants;
    #endregion

    public class RecipientsService
    {
        #region Fields

        private readonly RestService restService;

        #endregion

        #region Constructors
        public RecipientsService()
        {
            restService = new RestService();
        }
        #endregion

        #region Methods
        public async Task<List<Recipient>> GetRecipientsAsync(string id = null)
        {
            try
            {
                var userGuid = CrossSettings.Current.GetValueOrDefault("User", string.Empty);
                var requestUri = string.Format($"SxReceiverCollection?$filter=SxAccount/Id eq guid'{userGuid}'&$expand=SxMeestBranch,SxMeestCity,SxMeestStreet");
                var response = await restService.GetAsync<BpmDataContainer<List<Recipient>>>(requestUri);

                foreach (var item in response.Data.Result)
                {
                    // Pickup recipients get only the short Pickup label and skip the delivery
                    // text. RecipientLongInfo is not set for them here.
                    if (item.SxType == Constants.PickupSxType)
                    {
                        item.IsPickup = true;
                        item.RecipientShortInfo = Strings.Pickup;
                        continue;
                    }

                    // Every non-pickup recipient is flagged IsMeestExpress just before the
                    // conditional, so the first entry is always MeestDelivery. A door recipient
                    // then reads as MeestDelivery and DoorDelivery, joined by a comma.
                    item.IsMeestExpress = true;
                    item.RecipientShortInfo = string.Join(", ", new string[]
                    {
                        item.IsMeestExpress ? Strings.MeestDelivery : Strings.NewPostDelivery,
                        item.Door ? Strings.DoorDelivery : Strings.UnitDelivery,
                    });

                    // string.Join treats a null City, Street or House as an empty entry, so a
                    // missing part leaves a doubled space instead of being dropped.
                    item.RecipientLongInfo = string.Join(" ", new string[]
                    {
                        item.RecipientShortInfo,
                        item.City?.Name,
                        item.Street?.Name,
                        item.House
                    });
                }

                // The id filter runs only after the full list is fetched. It compares against
                // Guid.ToString(), which is lower case with hyphens, so an upper-case id string
                // matches nothing.
                return id == null ? response.Data.Result : response.Data.Result.Where(x => x.Id.ToString() == id).ToList();
            }
            catch (Exception)
            {
                return new List<Recipient>();
            }
        }

        public async Task<bool> CreateRecipientAsync(Recipient recipient, Guid sxTypeIdGuid, bool isPickup)
        {
            try
            {
                // The as cast gives null if the property holds another type, and the indexer
                // throws if the Connection key is missing. Either way the exception ends in the
                // catch and the method returns false.
                var connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
                var csrfToken = connection.Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;

                // The headers carry the BPMCSRF cookie value under a header of the same name and
                // ask for verbose JSON at OData protocol version 2.0.
                var headers =
                               new Dictionary<string, string> { { "BPMCSRF", csrfToken }, { "Accept", "application/json;odata=verbose" }, { "MaxDataServiceVersion", "2.0" } };

                var userGuid = CrossSettings.Current.GetValueOrDefault("User", string.Empty);

                var requestRecipient = new RecipientRequest
                {
                    SxName = recipient.Name,
                    SxPhone = recipient.Phone,
                    SxDoor = recipient.Door,
                    SxAccountId = userGuid,
                    SxTypeId = sxTypeIdGuid
                };

                // Guid.Empty stands for no chosen city, so the city field is set only for a real
                // id.
                if (recipient.MeestCityId != Guid.Empty)
                {
                    requestRecipient.SxMeestCityId = recipient.MeestCityId;
                }

                // A door recipient sends street, house and flat. Otherwise the branch is sent
                // unless isPickup is true, in which case the only address field sent is the city.
                if (recipient.Door)
                {
                    requestRecipient.SxMeestStreetId = recipient.MeestStreetId;
                    requestRecipient.SxHouse = recipient.House;
                    requestRecipient.SxFlat = recipient.Flat;
                }
                else
                {
                    if (!isPickup)
                    {
                        requestRecipient.SxMeestBranchId = recipient.MeestBranchId;
                    }
                }

                await restService.PostAsync("SxReceiverCollection", requestRecipient, headers);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> UpdateRecipientAsync(Recipient recipient, Guid sxTypeIdGuid, bool isPickup)
        {
            try
            {
                var connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
                var csrfToken = connection.Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;

                var headers =
                    new Dictionary<string, string> { { "BPMCSRF", csrfToken }, { "Accept", "application/json;odata=verbose" }, { "MaxDataServiceVersion", "2.0" } };


                // Unlike creation, this request does not set SxAccountId, so the update body
                // carries no account link.
                var requestRecipient = new RecipientRequest
                {
                    SxName = recipient.Name,
                    SxPhone = recipient.Phone,
                    SxDoor = recipient.Door,
                    SxTypeId = sxTypeIdGuid
                };

                if (recipient.MeestCityId != Guid.Empty)
                {
                    requestRecipient.SxMeestCityId = recipient.MeestCityId;
                }

                if (recipient.Door)
                {
                    requestRecipient.SxMeestStreetId = recipient.MeestStreetId;
                    requestRecipient.SxHouse = recipient.House;
                    requestRecipient.SxFlat = recipient.Flat;
                }
                else
                {
                    if (!isPickup)
                    {
                        requestRecipient.SxMeestBranchId = recipient.MeestBranchId;
                    }
                }

                // The record is addressed by recipient.Id in the URI, so the Id must be that of an
                // existing server record.
                await restService.PutAsync($"SxReceiverCollection(guid'{recipient.Id.ToString()}')", requestRecipient, headers);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
