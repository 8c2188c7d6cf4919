/*
 * Fetches the logged-in account's loyalty history, filtered by the "User" id stored at login and
 * expanding the request, operation and type. Any failure yields an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Services.Rest;

namespace beltenix.Services
{
    class BonusHistoryService
    {
        private readonly RestService restService;
        public BonusHistoryService()
        {
            restService = new RestService();
        }

        public async Task<List<Bonus>> GetBonuses()
        {
            try
            {
                // With no stored login this is an empty string, and it is placed straight into the
                // guid literal.
                var userId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("User", "");
                var query = $"SxHistiryLoyaltyCollection?$filter=SxAccount/Id eq guid'{userId}'&$expand=SxRequest,SxOperation,SxType";
                var data = (await restService.GetAsync<BpmDataContainer<System.Collections.Generic.List<Bonus>>>(query)).Data;
                return data.Result;
            }
            catch (Exception)
            {
                return new List<Bonus>();
            }
        }

    }
}
