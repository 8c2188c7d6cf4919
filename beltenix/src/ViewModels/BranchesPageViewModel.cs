/*
 * Supplies the base search page with branches for one city, fixed at construction. LoadPage asks
 * MeestBranchService for Constants.ITEMS_PER_LOAD branches after skip, filtered by the query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Services;

namespace beltenix.ViewModels
{
    /// <summary>
    /// The branches of a city whose name holds the text typed.
    /// </summary>
    public class BranchesPageViewModel : SearchPageViewModel<MeestBranch>
    {
        private readonly MeestBranchService branchService = new MeestBranchService();
        private readonly Guid cityId;

        public BranchesPageViewModel(Action<MeestBranch> action, Guid cityId) : base(action)
        {
            this.cityId = cityId;
        }

        protected override Task<List<MeestBranch>> LoadPage(int skip, string query)
        {
            // The city id goes to the service in its string form.
            return branchService.GetMeestBranches(cityId.ToString(), Constants.ITEMS_PER_LOAD, skip, query);
        }
    }
}
