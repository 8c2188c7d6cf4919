/*
 * Builds the recipients page from its compiled XAML, hides the navigation bar, and binds a view
 * model to it.
 */
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientsPageView : BaseContentPage
    {
        public RecipientsPageView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Each page instance gets its own new view model, so no state carries over between
            // instances.
            BindingContext = new RecipientsPageViewModel();
        }
    }
}
