/*
 * Sets up the manager page: loads its XAML, turns the navigation bar's first left toolbar item
 * into a back button that pops this page, then binds a new ManagerPageViewModel.
 */
using System.Linq;
using beltenix.Controls;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagerPageView : BaseContentPage
    {
        public ManagerPageView()
        {
            InitializeComponent();
            ((ClickableStackLayout)NavigationBar.LeftToolbarItems.First()).Command = new Command(() => Navigation.PopAsync());
            BindingContext = new ManagerPageViewModel();
        }
    }
}
