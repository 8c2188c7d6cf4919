/*
 * Builds the cargo details page: the private constructor loads the XAML and attaches code-built
 * templates for product categories, products, recipients, services and files, then a public
 * constructor sets a DetailsPageViewModel from a cargo id or a Cargo object. While the page is
 * visible, five expandable sections share one StatusChanged handler, attached in OnAppearing and
 * detached in OnDisappearing, which collapses the other sections when one starts expanding.
 */
using System;
using beltenix.Models.Cargos;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailsPage : BaseContentPage
	{
		/// <summary>
		/// Private, so every page also gets a view model, set after InitializeComponent.
		/// </summary>
		private DetailsPage()
        {
			InitializeComponent();
			BindableLayout.SetItemTemplate(ProductCategoryStackLayout, CreateProductCategoryItemTemplate());
			ProductExpandableView.SecondaryViewTemplate = CreateProductsTemplate();
			RecipientExpStackLayout.Children.Add(CreateRecipientsView());
			ServicesExpandableView.SecondaryViewTemplate = CreateServicesTemplate();
			// The files list is appended as the last child of FilesBoxView's parent; the cast
			// throws InvalidCastException if that parent is not a StackLayout.
			var filesLayout = new StackLayout { Spacing = 0 };
			filesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Files");
			BindableLayout.SetItemTemplate(filesLayout, CreateFileItemTemplate());
			((StackLayout)FilesBoxView.Parent).Children.Add(filesLayout);
		}
		
		public void RecipientTapped(object sender, EventArgs e)
		{
			// Subscribed to each recipient row's ItemTapped, so choosing a recipient also closes
			// the recipient section.
			RecipientExpandableView.IsExpanded = false;
		}

		public DetailsPage(Guid cargoId)
        : this()
        {
            // this() runs first, so every template is attached before the binding context arrives.
            BindingContext = new DetailsPageViewModel(cargoId);
        }

        public DetailsPage(Cargo cargo) : this()
        {
            BindingContext = new DetailsPageViewModel(cargo);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ServicesExpandableView.StatusChanged += OnStatusChanged;
            RecipientExpandableView.StatusChanged += OnStatusChanged;
            DeliveryTypesExpandableView.StatusChanged += OnStatusChanged;
            ProductCategoryExpandableView.StatusChanged += OnStatusChanged;
            ProductExpandableView.StatusChanged += OnStatusChanged;
        }

        /// <summary>
        /// Must mirror OnAppearing exactly, or the next appearance adds a second handler.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ServicesExpandableView.StatusChanged -= OnStatusChanged;
            RecipientExpandableView.StatusChanged -= OnStatusChanged;
            DeliveryTypesExpandableView.StatusChanged -= OnStatusChanged;
            ProductCategoryExpandableView.StatusChanged -= OnStatusChanged;
            ProductExpandableView.StatusChanged -= OnStatusChanged;
        }

        /// <summary>
        /// Keeps at most one of the five sections open: opening one collapses the others.
        /// </summary>
        private void OnStatusChanged(object sender, Expandable.StatusChangedEventArgs e)
        {
            // Collapsing and other statuses return here, so closing a section never touches the
            // rest.
            if (e.Status != Expandable.ExpandStatus.Expanding)
                return;
            foreach (var expandableView in new[] { ServicesExpandableView, RecipientExpandableView, DeliveryTypesExpandableView, ProductCategoryExpandableView, ProductExpandableView })
            {
                // Any Collapsing event raised by this assignment returns at the status check
                // above, so the handler does not cascade.
                if (expandableView != sender)
                    expandableView.IsExpanded = false;
            }
        }
    }
}
