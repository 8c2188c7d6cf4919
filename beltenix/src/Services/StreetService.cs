/*
 * Queries a city's streets from SxMeestStreetCollection through its own RestService. It returns
 * either a name-ordered page filtered by a name prefix or one record by id, and gives an empty
 * list or null on any error.
 */
namespace beltenix.Services
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using beltenix.Models;
    using beltenix.Services.Rest;
    #endregion

    public class StreetService
    {
        #region Fields

        private readonly RestService restService;

        #endregion

        #region Constructors
        public StreetService()
        {
            restService = new RestService();
        }
        #endregion

        #region Methods
        public async Task<List<Street>> GetStreets(string cityId, int take = 10, int skip = 0, string searchQuery = "")
        {
            try
            {
                // This search matches names that start with the query, while the branch search
                // matches names that contain it. Doubled quotes keep O'Neil valid as
                // startswith(Name, 'O''Neil').
                var searchCondition = string.IsNullOrEmpty(searchQuery) ? string.Empty : $" and startswith(Name, '{searchQuery.Replace("'", "''")}')";
                var filterCondition = $"$filter=SxCityMeest/Id eq guid'{cityId}'" + searchCondition;
                // skip and take map to $skip and $top, so skip=20 with take=10 returns the third
                // page of ten.
                var requestUri = $"SxMeestStreetCollection?{filterCondition}&$orderby=Name&$skip={skip}&$top={take}";

                var response = await restService.GetAsync<BpmDataContainer<List<Street>>>(requestUri);

                return response.Data.Result;
            }
            catch (Exception)
            {
                return new List<Street>();
            }
        }

        public async Task<Street> FindStreet(string streetId)
        {
            try
            {
                var requestUri = $"SxMeestStreetCollection?$filter=Id eq guid'{streetId}'";

                var response = await restService.GetAsync<BpmDataContainer<List<Street>>>(requestUri);

                return response.Data.Result.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
