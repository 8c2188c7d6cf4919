/*
 * Generic base for searchable pickers. Subclasses fetch one page per LoadPage call. This class
 * keeps the gathered Items, restarts from the first page when SearchText changes, and appends the
 * next page when LoadMoreCommand fires. The tapped item goes to the action before the modal
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// A picker's list searched as typed, a page at a time; the one tapped is handed to the action
    /// and the page closes.
    /// </summary>
    public abstract class SearchPageViewModel<T> : BaseViewModel
    {
        #region FIELDS

        private readonly Action<T> action;
        private List<T> items;
        private string searchText;
        private bool isLoading, hasMore;

        #endregion FIELDS

        protected SearchPageViewModel(Action<T> action)
        {
            this.action = action;
        }

        #region COMMANDS

        public ICommand NavigateBackCommand => new Command(() => Navigation.PopModalAsync());
        public ICommand SelectedCommand => new Command<T>(async x =>
        {
            // The action runs before the pop, so the caller already has the item when its page
            // shows again.
            action(x);
            await Navigation.PopModalAsync();
        });
        public ICommand LoadMoreCommand => new Command(() =>
        {
            // The next skip is the number of items already held; once a short page has arrived,
            // hasMore is false and scrolling loads nothing more.
            if (hasMore && !IsLoading)
                Load(Items.Count);
        });

        #endregion COMMANDS
        #region PROPERTIES

        public List<T> Items
        {
            get => items;
            set => SetValue(ref items, value);
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                // Only a text that differs from the current one restarts the search from the first
                // page.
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
            // The first page is loaded only on the first appearance; later appearances keep the
            // list and the search.
            if (Items == null)
                Load(0);
        }

        /// <summary>
        /// A page that comes back after the search text changed again is dropped.
        /// </summary>
        private async void Load(int skip)
        {
            var query = SearchText;
            IsLoading = true;
            var page = await LoadPage(skip, query) ?? new List<T>();
            // A result for an older search text is thrown away; the load started for the newer
            // text clears IsLoading itself.
            if (query != SearchText)
                return;
            // A full page means more may follow. If the total is an exact multiple of
            // ITEMS_PER_LOAD, one more request returns an empty page and ends the paging.
            hasMore = page.Count == Constants.ITEMS_PER_LOAD;
            Items = skip == 0 ? page : Items.Concat(page).ToList();
            IsLoading = false;
        }

        protected abstract Task<List<T>> LoadPage(int skip, string query);

        #endregion METHODS
    }
}
