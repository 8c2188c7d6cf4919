/*
 * Code-behind for a password recovery page: it hides the navigation bar, pops itself on back, and
 * shows an error label while typed text fails the short password pattern.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using beltenix.ViewModels;
using System.Text.RegularExpressions;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryView : ContentPage
    {
        public PasswordRecoveryView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
        private void OnBackNavigation(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Null text skips the check, so the error label keeps its previous visibility.
            if (e.NewTextValue != null)
                PasswordError.IsVisible = !Regex.IsMatch(e.NewTextValue, Constants.PasswordRegExpressionShort);
        }
    }
}
