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
    /// Cities searched by the start of their name as typed, a page at a time; the one tapped is
    /// handed to the action and the page closes.
    /// </summary>
    public class CitiesPageViewModel : BaseViewModel
    {
        #region FIELDS

        private readonly CityService cityService = new CityService();
        private readonly Action<City> action;
        private readonly bool branchOnly;
        private List<City> cities;
        private string searchText;
        private bool isLoading, hasMore;

        #endregion FIELDS

        public CitiesPageViewModel(Action<City> action, bool branchOnly)
        {
            this.action = action;
            this.branchOnly = branchOnly;
        }

        #region COMMANDS

        public ICommand NavigateBackCommand => new Command(() => Navigation.PopModalAsync());
        public ICommand CitySelectedCommand => new Command<City>(async x =>
        {
            action(x);
            await Navigation.PopModalAsync();
        });
        public ICommand LoadMoreCommand => new Command(() =>
        {
            if (hasMore && !IsLoading)
                Load(Cities.Count);
        });

        #endregion COMMANDS
        #region PROPERTIES

        public List<City> Cities
        {
            get => cities;
            set => SetValue(ref cities, value);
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
            if (Cities == null)
                Load(0);
        }

        /// <summary>
        /// A page that comes back after the search text changed again is dropped.
        /// </summary>
        private async void Load(int skip)
        {
            var query = SearchText;
            IsLoading = true;
            var page = await cityService.GetCities(Constants.ITEMS_PER_LOAD, skip, branchOnly, query) ?? new List<City>();
            if (query != SearchText)
                return;
            hasMore = page.Count == Constants.ITEMS_PER_LOAD;
            Cities = skip == 0 ? page : Cities.Concat(page).ToList();
            IsLoading = false;
        }

        #endregion METHODS
    }
}
