using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Services;

namespace beltenix.ViewModels
{
    /// <summary>
    /// Cities searched by the start of their name as typed; only those with branches when asked.
    /// </summary>
    public class CitiesPageViewModel : SearchPageViewModel<City>
    {
        private readonly CityService cityService = new CityService();
        private readonly bool branchOnly;

        public CitiesPageViewModel(Action<City> action, bool branchOnly) : base(action)
        {
            this.branchOnly = branchOnly;
        }

        protected override Task<List<City>> LoadPage(int skip, string query)
        {
            return cityService.GetCities(Constants.ITEMS_PER_LOAD, skip, branchOnly, query);
        }
    }
}
