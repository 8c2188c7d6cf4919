/*
 * Runs the calculator screen with a new CalcPageViewModel and flips an arrow image when either
 * expandable view opens or closes. The handler is attached on appearing and detached on
 * disappearing, which also clears the three entries.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.ViewModels;
using Expandable;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalcPage : BaseContentPage
    {
        public CalcPage()
        {
            InitializeComponent();
            BindingContext = new CalcPageViewModel();
        }

        protected override void OnAppearing()
        {
            // Pairing this with the unsubscribe in OnDisappearing stops repeated visits from
            // stacking duplicate handlers.
            DeliveryTypesExpandableView.StatusChanged += OnStatusChanged;
            CategoriesExpandableView.StatusChanged += OnStatusChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            titledEntryWeight.Clear();
            titledEntryVolume.Clear();
            titledEntryInvoicePrice.Clear();

            DeliveryTypesExpandableView.StatusChanged -= OnStatusChanged;
            CategoriesExpandableView.StatusChanged -= OnStatusChanged;
        }

        private async void OnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Takes the first Image in the primary StackLayout; any other layout leaves arrow
            // null, so nothing animates.
            var arrow = ((sender as ExpandableView)?.PrimaryView as StackLayout)
                ?.Children.FirstOrDefault(x => x.GetType() == typeof(Image));

            var rotateValue = 0;

            switch (e.Status)
            {
                case ExpandStatus.Expanding:
                    rotateValue = 180;
                    break;
                case ExpandStatus.Collapsing:
                    rotateValue = 0;
                    break;
                // Any other status exits without rotating.
                default:
                    return;
            }

            // RotateTo sets an absolute angle over 250 ms, so expanding turns the arrow to 180 and
            // collapsing returns it to 0.
            if (arrow != null)
                await arrow.RotateTo(rotateValue, 250, Easing.Linear);
        }
    }
}
