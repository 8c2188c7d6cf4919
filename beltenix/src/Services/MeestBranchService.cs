/*
 * Queries a city's branch records from the SxBranchMeestCollection OData collection, using a
 * RestService the class creates for itself. Results come back either as a filtered page ordered by
 * name or as a single record looked up by id. Both methods catch every exception and return an
 * empty list or null, so a caller cannot tell a failed request from a search with no match.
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

    public class MeestBranchService
    {
        #region Fields

        private readonly RestService restService;

        #endregion

        #region Constructors

        public MeestBranchService()
        {
            restService = new RestService();
        }

        #endregion

        #region Methods

        public async Task<List<MeestBranch>> GetMeestBranches(string cityId, int take = 10, int skip = 0, string searchQuery = "")
        {
            try
            {
                // Single quotes in the search text are doubled, which is the OData escape for
                // string literals, so O'Neil becomes substringof('O''Neil',Name). A null or empty
                // query adds no condition and lists every branch of the city.
                var searchCondition = string.IsNullOrEmpty(searchQuery) ? "" : $" and substringof('{searchQuery.Replace("'", "''")}',Name)";

                var requestUri = $"SxBranchMeestCollection?$filter=SxCityMeest/Id eq guid'{cityId}'{searchCondition}&$orderby=Name&$skip={skip}&$top={take}";
                var response = await restService.GetAsync<BpmDataContainer<List<MeestBranch>>>(requestUri);

                return response.Data.Result;
            }
            catch (Exception)
            {
                return new List<MeestBranch>();
            }
        }

        public async Task<MeestBranch> FindMeestBranch(string meestBranchId)
        {
            try
            {
                var requestUri = $"SxBranchMeestCollection?$filter=Id eq guid'{meestBranchId}'";

                var response = await restService.GetAsync<BpmDataContainer<List<MeestBranch>>>(requestUri);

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
