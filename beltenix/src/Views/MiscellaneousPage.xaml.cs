/*
 * Builds the page's XAML layout, hides its navigation bar, and binds it to a new view model.
 */
using Xamarin.Forms;
using beltenix.ViewModels;

namespace beltenix.Views
{
    public partial class MiscellaneousPage : BaseContentPage
    {
        public MiscellaneousPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Each page instance gets its own view model.
            this.BindingContext = new MiscelanneousPageViewModel();
        }
    }
}
