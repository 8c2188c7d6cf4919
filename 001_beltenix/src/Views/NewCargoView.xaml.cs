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
        List<ExpandableView> expandableViews;

        public NewCargoView ()
        {
            InitializeComponent();

            BindingContext = new NewCargoViewModel();
        }

        public NewCargoView(NewCargoViewModel vm)
        {
            InitializeComponent ();

            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed on every appearance and removed on disappearance, so handlers are never
            // attached twice.
            ServicesExpandableView.StatusChanged += OnStatusChanged;
            RecipientsExpandableView.StatusChanged += OnStatusChanged;
            DeliveryTypesExpandableView.StatusChanged += OnStatusChanged;
            ProductCategoryExpandableView.StatusChanged += OnStatusChanged;
            ProductExpandableView.StatusChanged += OnStatusChanged;

            // The list is built after InitializeComponent, so every panel reference here is
            // already set.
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

            ServicesExpandableView.StatusChanged -= OnStatusChanged;
            RecipientsExpandableView.StatusChanged -= OnStatusChanged;
            DeliveryTypesExpandableView.StatusChanged -= OnStatusChanged;
            ProductCategoryExpandableView.StatusChanged -= OnStatusChanged;
            ProductExpandableView.StatusChanged -= OnStatusChanged;

            // This assumes the binding context is a NewCargoViewModel; any other context makes the
            // cast null and this line throws.
            if ((BindingContext as NewCargoViewModel).CanClear)
                ClearFields();
        }

        private void ClearFields()
        {
            titledEntryGoodName.Clear();
            titledEntryNumber.Clear();
            titledEntryPrice.Clear();
            titledEntryWeight.Clear();
            titledEntryVolume.Clear();
            titledEntryVacant.Clear();
        }

        /// <summary>
        /// Keeps at most one panel open: when any panel changes state, every other expanded panel
        /// is collapsed. Collapsing another panel can raise StatusChanged again, so this handler
        /// may re-enter.
        /// </summary>
        async void OnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            foreach (var expandableView in expandableViews)
            {
                // The sender is skipped so the panel that just opened is not closed again by its
                // own event.
                if (expandableView.IsExpanded && !sender.Equals(expandableView))
                {
                    expandableView.IsExpanded = false;
                    await ExpandArrowImage.RotateTo(0);
                }
            }

            // Rotation is reset first, so the single shared arrow ends at 180 only when the
            // reporting panel is expanded.
            ExpandArrowImage.RotateTo(0);
            if (e.IsExpanded)
                ExpandArrowImage.RotateTo(180);
        }

        void OnBackNavigation(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
