/*
 * Queries the city collection with paging, name-prefix search and a branch-only flag, or looks up
 * one city by id, expanding region and state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Services.Rest;

namespace beltenix.Services
{
    public class CityService
    {
        readonly RestService restService;
        public CityService()
        {
            restService = new RestService();
        }

        public async Task<List<City>> GetCities(int take = 10, int skip = 0, bool hasBranchesOnly = false, string searchQuery = "")
        {
            try
            {
                var searchRequest = string.IsNullOrEmpty(searchQuery) ? "" : $"startswith(Name, '{searchQuery.Replace("'", "''")}')";
                var branches = hasBranchesOnly ? "SxBranch eq true" : "";
                // Example: search "Ky" with hasBranchesOnly true builds "$filter=startswith(Name,
                // 'Ky') and SxBranch eq true". With neither set, no filter is added and the query
                // begins "?&$orderby".
                var separator = !string.IsNullOrEmpty(searchRequest) && !string.IsNullOrEmpty(branches) ? " and " : "";
                var filter = "";
                if (!string.IsNullOrEmpty(searchRequest) || !string.IsNullOrEmpty(branches))
                    filter = $"$filter=" + searchRequest + separator + branches;

                var query = $"SxCityMeestCollection?{filter}&$orderby=Name&$skip={skip}&$top={take}&$expand=SxRegionMeest,SxStateMeest";
                var data = (await restService.GetAsync<BpmDataContainer<System.Collections.Generic.List<City>>>(query)).Data;
                return data.Result;
                }
            catch (Exception)
            {
                // Unlike the list methods in the other services, this one returns null on failure,
                // so callers must check for it.
                return null;
            }
        }

        public async Task<City> GetCityInfo(string cityId)
        {
            try
            {
                // The cityId goes unescaped into the guid literal.
                var query = string.Format($"SxCityMeestCollection?$filter=Id eq guid'{cityId}' &$expand=SxRegionMeest,SxStateMeest");
                var data = (await restService.GetAsync<BpmDataContainer<List<City>>>(query)).Data;
                return data.Result.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
