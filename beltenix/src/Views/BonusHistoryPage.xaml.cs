/*
 * Shows bonus history under a custom navigation bar whose first left item pops the page.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.Controls;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BonusHistoryPage : BaseContentPage
    {
        public BonusHistoryPage()
        {
            InitializeComponent();

            // The custom bar's first left item must be a ClickableStackLayout, or the cast below
            // throws.
            NavigationPage.SetHasNavigationBar(this, false);

            ((NavigationBar.LeftToolbarItems.First() as ClickableStackLayout)).Command = new Command(() =>
            {
                Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Clearing the selection keeps tapped rows from staying highlighted.
        /// </summary>
        private void BonusList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
