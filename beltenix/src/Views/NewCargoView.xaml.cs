/*
 * Code-behind for a cargo-entry page that loads its XAML and takes a NewCargoViewModel as
 * BindingContext, either newly created or passed in. Each time the page appears, the same
 * StatusChanged handler is attached to five expandable sections, and the sections are gathered
 * into a list. On disappearing, the handlers are detached and, when the view model allows it, six
 * entry fields are cleared.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Expandable;

using beltenix.Controls;
using beltenix.ViewModels;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCargoView : BaseContentPage
    {
        /// <summary>
        /// Rebuilt on every OnAppearing with the five sections in a fixed order; null until the
        /// page first appears.
        /// </summary>
        List<ExpandableView> expandableViews;

        /// <summary>
        /// Builds the page in code, so every binding path here must match a property on the view
        /// model set as BindingContext. Code-behind only builds the page; taps, delivery selection
        /// and data come through bindings on BindingContext.
        /// </summary>
        public NewCargoView ()
        {
            InitializeComponent();

            BindingContext = new NewCargoViewModel();
        }

        /// <summary>
        /// Lets a caller hand in an existing view model, so its state carries over to this page.
        /// </summary>
        public NewCargoView(NewCargoViewModel vm)
        {
            InitializeComponent ();

            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Attached here and detached in OnDisappearing, so repeated appear/disappear cycles
            // leave one handler per section instead of stacking duplicates.
            ServicesExpandableView.StatusChanged += OnExpandableViewStatusChanged;
            RecipientsExpandableView.StatusChanged += OnExpandableViewStatusChanged;
            DeliveryTypesExpandableView.StatusChanged += OnExpandableViewStatusChanged;
            ProductCategoryExpandableView.StatusChanged += OnExpandableViewStatusChanged;
            ProductExpandableView.StatusChanged += OnExpandableViewStatusChanged;

            expandableViews = new List<ExpandableView>
            {
                ServicesExpandableView,
                RecipientsExpandableView,
                DeliveryTypesExpandableView,
                ProductCategoryExpandableView,
                ProductExpandableView
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ServicesExpandableView.StatusChanged -= OnExpandableViewStatusChanged;
            RecipientsExpandableView.StatusChanged -= OnExpandableViewStatusChanged;
            DeliveryTypesExpandableView.StatusChanged -= OnExpandableViewStatusChanged;
            ProductCategoryExpandableView.StatusChanged -= OnExpandableViewStatusChanged;
            ProductExpandableView.StatusChanged -= OnExpandableViewStatusChanged;

            // Entered values survive leaving the page whenever the view model's CanClear is false.
            if ((BindingContext as NewCargoViewModel).CanClear)
                ClearFields();
        }

        /// <summary>
        /// Resets only the six titled entries; the expandable sections and view model data stay as
        /// they are.
        /// </summary>
        private void ClearFields()
        {
            titledEntryGoodName.Clear();
            titledEntryNumber.Clear();
            titledEntryPrice.Clear();
            titledEntryWeight.Clear();
            titledEntryVolume.Clear();
            titledEntryAmountPlaces.Clear();
        }

        void OnBackNavigation(object sender, EventArgs e)
        {
            // The pop is not awaited, so the handler returns before the modal page has closed.
            Navigation.PopModalAsync();
        }
    }
}
