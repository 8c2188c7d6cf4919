using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using beltenix.Models;
using beltenix.Services;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// The branches of a city whose name holds the text typed, a page at a time; the one tapped is
    /// handed to the action and the page closes.
    /// </summary>
    public class BranchesPageViewModel : BaseViewModel
    {
        #region FIELDS

        private readonly MeestBranchService branchService = new MeestBranchService();
        private readonly Action<MeestBranch> action;
        private readonly Guid cityId;
        private List<MeestBranch> branches;
        private string searchText;
        private bool isLoading, hasMore;

        #endregion FIELDS

        public BranchesPageViewModel(Action<MeestBranch> action, Guid cityId)
        {
            this.action = action;
            this.cityId = cityId;
        }

        #region COMMANDS

        public ICommand NavigateBackCommand => new Command(() => Navigation.PopModalAsync());
        public ICommand BranchSelectedCommand => new Command<MeestBranch>(async x =>
        {
            action(x);
            await Navigation.PopModalAsync();
        });
        public ICommand LoadMoreCommand => new Command(() =>
        {
            if (hasMore && !IsLoading)
                Load(Branches.Count);
        });

        #endregion COMMANDS
        #region PROPERTIES

        public List<MeestBranch> Branches
        {
            get => branches;
            set => SetValue(ref branches, value);
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                if (SetValue(ref searchText, value))
                    Load(0);
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetValue(ref isLoading, value);
        }

        #endregion PROPERTIES
        #region METHODS

        public override void OnAppearing()
        {
            base.OnAppearing();
            if (Branches == null)
                Load(0);
        }

        /// <summary>
        /// A page that comes back after the search text changed again is dropped.
        /// </summary>
        private async void Load(int skip)
        {
            var query = SearchText;
            IsLoading = true;
            var page = await branchService.GetMeestBranches(cityId.ToString(), Constants.ITEMS_PER_LOAD, skip, query);
            if (query != SearchText)
                return;
            hasMore = page.Count == Constants.ITEMS_PER_LOAD;
            Branches = skip == 0 ? page : Branches.Concat(page).ToList();
            IsLoading = false;
        }

        #endregion METHODS
    }
}
