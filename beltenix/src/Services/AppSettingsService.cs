/*
 * Reads feature and financial settings from the server through its own RestService. Any exception
 * becomes a null result, so callers test for null instead of catching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Services.Rest;

namespace beltenix.Services
{
    public class AppSettingsService
    {
        private readonly RestService restService;

        public AppSettingsService()
        {
            restService = new RestService();
        }

        public async Task<FeatureSettings> GetFeatureSettings(string id)
        {
            try
            {
                // The id is placed inside guid'…' as the OData key, so it has to be a GUID string.
                return (await restService.GetAsync<BpmContainer<FeatureSettings>>($"SxFeatureSettingsCollection(guid'{id}')")).Data;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<FinancialInformation> GetFinancialSettings()
        {
            try
            {
                var response = await restService.GetAsync<BpmDataContainer<List<FinancialInformation>>>("SxFinancialSettingsCollection?$top=1");
                // $top=1 asks for one record; FirstOrDefault gives null when the list comes back
                // empty.
                return response.Data.Result.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
