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
		}
		
		public void RecipientTapped(object sender, EventArgs e)
		{
			RecipientExpandableView.IsExpanded = false;
		}

		public DetailsPage(Guid cargoId)
        : this()
        {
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
        /// Must mirror OnAppearing exactly, or the next appearance adds a second handler and one
        /// change pops twice.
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
        /// Opening or closing any of the five sections pops this page; async void because it is an
        /// event handler.
        /// </summary>
        private async void OnStatusChanged(object sender, Expandable.StatusChangedEventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
