/*
 * Code-behind for the contacts page. It wires the back button, shows the phone numbers and the
 * e-mail without their URI schemes, and binds to itself so OpenUriCommand can open them.
 */
using System;
using System.Linq;
using System.Windows.Input;
using beltenix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    /// <summary>
    /// The company's contacts from Constants; each phone, the e-mail and the social links open
    /// through Device.OpenUri.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : BaseContentPage
    {
        public ICommand OpenUriCommand { get; } = new Command<string>(uri => Device.OpenUri(new Uri(uri)));

        public ContactUsPage()
        {
            InitializeComponent();
            ((ClickableStackLayout)NavigationBar.LeftToolbarItems.First()).Command = new Command(() => Navigation.PopAsync());
            // The constants are full tel: and mailto: URIs for OpenUriCommand; the labels cut the
            // scheme off by its length.
            PhoneLabel.Text = Constants.phone.Substring("tel:".Length);
            Phone2Label.Text = Constants.phone2.Substring("tel:".Length);
            EmailLabel.Text = Constants.email.Substring("mailto:".Length);
            BindingContext = this;
        }
    }
}
