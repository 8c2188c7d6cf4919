using Xamarin.Forms;
using beltenix.ViewModels;
using beltenix.Classes;
using beltenix.CustomControls;
using beltenix.Helpers.AppHelpers;

namespace beltenix.Views
{
    public partial class MiscellaneousPage : BaseContentPage
    {
        public MiscellaneousPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Set after InitializeComponent, so the bindings declared in the XAML resolve against
            // this model.
            this.BindingContext = new MiscelanneousPageViewModel();
        }
    }
}
