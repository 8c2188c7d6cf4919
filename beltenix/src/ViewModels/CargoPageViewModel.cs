/*
 * Backs the cargo list page. It loads cargos a page at a time, filtered by the chosen request
 * states, a date range or the archive view. The constructor builds one selectable filter per
 * status. The filter menu only toggles those flags until ApplyFilters gathers them into
 * SelectedFilters. Every change of filters goes through SetFilters, which closes the menu and
 * reloads the first page. BuildFilterQuery turns SelectedFilters into the query string used by
 * both the first load and every later "load more" call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using beltenix.Models;
using beltenix.Models.Cargos;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    public class CargoPageViewModel : BaseViewModel
    {
        #region METHODS
        public CargoPageViewModel()
        {
            cargoService = new CargoService();
            // Each status becomes an equality test on the request state's name. These CargoFilter
            // objects are created once and kept, and RemoveFilter finds the matching checkbox by
            // comparing against these same instances.
            Filters = Constants.Statuses.Select(status => new SelectableData<CargoFilter>(new CargoFilter
            {
                FilterLabel = status,
                Filter = $"SxRequestState/Name eq '{status}'"
            })).ToList();
        }
        #endregion METHODS

        #region COMMANDS

        public ICommand NewCargoRequestCommand => new Command(() => Navigation.PushModalAsync(new NewCargoView()));
        public ICommand ShowMenuCommand => new Command(() => ShowMenu?.Invoke());
        public ICommand RefreshCommand => new Command(async () => await LoadCargos());
        public ICommand LoadMoreCommand => new Command(async () => await LoadMoreCargos());
        /// <summary>
        /// The archive replaces every selected filter with the single archive filter.
        /// CanOpenArchive only allows this while no filters are set.
        /// </summary>
        public ICommand OpenArchiveCommand => new Command(async () => await SetFilters(new List<CargoFilter> { archiveFilter }));
        /// <summary>
        /// Tapping a filter only flips its checkbox; the list is not reloaded until
        /// ApplyFiltersCommand runs.
        /// </summary>
        public ICommand AddFilterCommand => new Command<SelectableData<CargoFilter>>(filter => filter.IsSelected = !filter.IsSelected);
        public ICommand ApplyFiltersCommand => new Command(ApplyFilters);
        public ICommand ResetFiltersCommand => new Command(ResetFilters);
        public ICommand RemoveFilterCommand => new Command<CargoFilter>(RemoveFilter);
        #endregion COMMANDS

        #region PROPERTIES

        public Action ShowMenu { get; set; }

        public Action HideMenu { get; set; }

        public ObservableCollection<Cargo> Cargos
        {
            get => cargos;
            set => SetValue(ref cargos, value);
        }

        /// <summary>
        /// "Empty" or "NotEmpty", the StateConditions of the page.
        /// </summary>
        public string CargosListState
        {
            get => cargosListState;
            set => SetValue(ref cargosListState, value);
        }

        public Color ListColor
        {
            get => listColor;
            set => SetValue(ref listColor, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetValue(ref isLoading, value);
        }

        public bool IsLoadingMore
        {
            get => isLoadingMore;
            set
            {
                SetValue(ref isLoadingMore, value);
                // IsAnimationVisible is computed from IsLoadingMore, so the binding has to be told
                // about it by hand.
                OnPropertyChanged(nameof(IsAnimationVisible));
            }
        }

        public bool IsAnimationVisible => IsLoadingMore;

        public List<SelectableData<CargoFilter>> Filters { get; }

        public List<CargoFilter> SelectedFilters
        {
            get => selectedFilters;
            set
            {
                // HasFilters and CanOpenArchive are read from SelectedFilters, so they are raised
                // here for bindings to update.
                SetValue(ref selectedFilters, value);
                OnPropertyChanged(nameof(HasFilters));
                OnPropertyChanged(nameof(CanOpenArchive));
            }
        }

        public bool HasFilters => SelectedFilters.Count > 0;

        public bool CanOpenArchive => !HasFilters;

        public DateTime? StartDate
        {
            get => startDate;
            set => SetValue(ref startDate, value);
        }

        public DateTime? EndDate
        {
            get => endDate;
            set => SetValue(ref endDate, value);
        }
        #endregion PROPERTIES

        #region METHODS

        public override async void OnAppearing()
        {
            base.OnAppearing();
            Application.Current.Properties.TryGetValue("NeedRefresh", out object needRefresh);
            // The first appearance always loads, because Cargos is still null. After that, a load
            // happens only when the shared "NeedRefresh" property holds true. The flag is cleared
            // before loading, so the next appearance does not reload again.
            if (Cargos == null || needRefresh is bool refresh && refresh)
            {
                Application.Current.Properties["NeedRefresh"] = false;
                await LoadCargos();
            }
        }

        /// <summary>
        /// The raw filter for GetFilteredCargoRequestes: the chosen states joined by "or", and
        /// that with the date range by "and"; no filters give the default view.
        /// </summary>
        public static string BuildFilterQuery(IEnumerable<CargoFilter> filters)
        {
            // Date filters and state filters are split up. The state filters are OR-ed inside
            // parentheses and put first, then AND-ed with the date filter. For example, states A
            // and B plus date filter D give "((A or B) and D)", and state A alone gives "((A))".
            // The archive filter is not a date filter, so it is treated as a state.
            var parts = filters.OfType<CargoDateFilter>().Select(filter => filter.Filter).ToList();
            var states = filters.Where(filter => !(filter is CargoDateFilter)).Select(filter => filter.Filter).ToList();
            if (states.Count > 0)
                parts.Insert(0, $"({string.Join(" or ", states)})");
            return parts.Count == 0 ? Constants.DefaultCargoQuery : $"({string.Join(" and ", parts)})";
        }

        /// <summary>
        /// The end date counts whole: a range up to 10.03 takes cargos created before 11.03.
        /// </summary>
        public static CargoDateFilter CreateDateFilter(DateTime? startDate, DateTime? endDate)
        {
            var labels = new List<string>();
            var queries = new List<string>();
            // Each bound is added only when its date is set, so an open-ended range produces a
            // single condition. Both bounds start at midnight, and the label and query parts are
            // joined in the same order.
            if (startDate.HasValue)
            {
                labels.Add($"с {startDate.Value:dd.MM.yyyy}");
                queries.Add($"CreatedOn ge datetime'{startDate.Value:yyyy-MM-dd}T00:00:00'");
            }
            if (endDate.HasValue)
            {
                labels.Add($"по {endDate.Value:dd.MM.yyyy}");
                queries.Add($"CreatedOn lt datetime'{endDate.Value.AddDays(1):yyyy-MM-dd}T00:00:00'");
            }
            return new CargoDateFilter
            {
                StartDate = startDate,
                EndDateTime = endDate,
                FilterLabel = string.Join(" ", labels),
                Filter = string.Join(" and ", queries)
            };
        }

        async Task LoadCargos()
        {
            IsLoading = true;
            // The first page always starts at offset 0 with the current filters, and the whole
            // collection is replaced.
            var result = await cargoService.GetFilteredCargoRequestes(0, Constants.ITEMS_PER_LOAD, BuildFilterQuery(SelectedFilters));
            // A full page means more may follow. A shorter page, including an empty one, stops
            // LoadMoreCargos from asking again until the next full reload.
            canLoadMore = result.Count == Constants.ITEMS_PER_LOAD;
            Cargos = new ObservableCollection<Cargo>(result);
            CargosListState = result.Count == 0 ? "Empty" : "NotEmpty";
            ListColor = result.Count == 0 ? Color.Transparent : Color.FromHex("#F2F2F2");
            IsLoading = false;
        }

        async Task LoadMoreCargos()
        {
            // This skips the call during any load, and when the last page was short. canLoadMore
            // starts false and only turns true after LoadCargos has filled Cargos, so Cargos is
            // never null past this check.
            if (!canLoadMore || IsLoading || IsLoadingMore)
                return;
            IsLoadingMore = true;
            // The number of cargos already shown is the offset, so each call asks for the next
            // page under the same filter query.
            var result = await cargoService.GetFilteredCargoRequestes(Cargos.Count, Constants.ITEMS_PER_LOAD, BuildFilterQuery(SelectedFilters));
            canLoadMore = result.Count == Constants.ITEMS_PER_LOAD;
            foreach (var cargo in result)
                Cargos.Add(cargo);
            IsLoadingMore = false;
        }

        async Task SetFilters(List<CargoFilter> filters)
        {
            // SelectedFilters must be set before LoadCargos, because the query is built from it.
            SelectedFilters = filters;
            HideMenu?.Invoke();
            await LoadCargos();
        }

        async void ApplyFilters()
        {
            var filters = Filters.Where(filter => filter.IsSelected).Select(filter => filter.Data).ToList();
            // A date filter is added only if at least one bound is set. CreateDateFilter therefore
            // never produces an empty condition here.
            if (StartDate.HasValue || EndDate.HasValue)
                filters.Add(CreateDateFilter(StartDate, EndDate));
            await SetFilters(filters);
        }

        async void ResetFilters()
        {
            foreach (var filter in Filters)
                filter.IsSelected = false;
            // The dates and checkboxes are cleared too, so the menu matches the empty selection
            // that is applied next.
            StartDate = null;
            EndDate = null;
            await SetFilters(new List<CargoFilter>());
        }

        async void RemoveFilter(CargoFilter filter)
        {
            // A date filter covers both bounds, so removing it clears both date pickers.
            if (filter is CargoDateFilter)
            {
                StartDate = null;
                EndDate = null;
            }
            // Only status filters from Filters can match here by reference. The archive and date
            // filters match no checkbox.
            foreach (var item in Filters.Where(item => item.Data == filter))
                item.IsSelected = false;
            await SetFilters(SelectedFilters.Where(item => item != filter).ToList());
        }
        #endregion METHODS

        #region FIELDS
        private readonly CargoService cargoService;
        /// <summary>
        /// This is the negation of the default query, so the archive lists exactly the cargos that
        /// the unfiltered view leaves out.
        /// </summary>
        private readonly CargoFilter archiveFilter = new CargoFilter
        {
            FilterLabel = "Архив",
            Filter = $"(not {Constants.DefaultCargoQuery})"
        };
        private ObservableCollection<Cargo> cargos;
        private string cargosListState;
        private Color listColor;
        private bool isLoading;
        private bool isLoadingMore;
        private bool canLoadMore;
        /// <summary>
        /// This starts as an empty list so HasFilters and BuildFilterQuery work before any filter
        /// is applied.
        /// </summary>
        private List<CargoFilter> selectedFilters = new List<CargoFilter>();
        private DateTime? startDate;
        private DateTime? endDate;
        #endregion FIELDS
    }
}
