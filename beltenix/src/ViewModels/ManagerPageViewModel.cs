/*
 * Shows a manager's contact details and opens phone, mail, Skype or a chat popup for that manager.
 * When the page appears, it reads an Owner serialized as JSON from the "Manager" setting. If that
 * setting is absent, it loads the owner from the profile service instead. Four fields are then
 * copied into bindable properties, which the commands later use to build URIs.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using beltenix.Models;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    public class ManagerPageViewModel : BaseViewModel
    {
        private readonly UserProfileService userProfileService;

        private string name;
        public string Name
        {
            get => name;
            set => SetValue(ref name, value);
        }

        private string phone;
        public string Phone
        {
            get => phone;
            set => SetValue(ref phone, value);
        }

        private string email;
        public string Email
        {
            get => email;
            set => SetValue(ref email, value);
        }

        private string skype;
        public string Skype
        {
            get => skype;
            set => SetValue(ref skype, value);
        }

        public ICommand OpenPhoneCommand => new Command(OpenPhone);
        public ICommand SendEmailCommand => new Command(SendEmail);
        public ICommand OpenSkypeCommand => new Command(OpenSkype);
        public ICommand OpenManagerChatCommand => new Command(OpenManagerChat);

        public ManagerPageViewModel()
        {
            userProfileService = new UserProfileService();
        }

        public override async void OnAppearing()
        {
            using (UserDialogs.Instance.Loading("Loading"))
            {
                try
                {
                    // A cached JSON value takes priority over the service call, and nothing here
                    // writes the loaded owner back to settings.
                    var managerString = CrossSettings.Current.GetValueOrDefault("Manager", null);
                    Owner manager = null;

                    if (managerString != null)
                    {
                        manager = JsonConvert.DeserializeObject<Owner>(managerString);
                    }
                    else
                    {
                        manager = await userProfileService.LoadOwnerInfoAsync();
                    }

                    // If the manager is null, these reads throw, and the catch shows the error
                    // toast instead.
                    Name = manager.Name;
                    Phone = manager.MobilePhone;
                    Email = manager.Email;
                    Skype = manager.Skype;
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Toast("Произошла ошибка!");
                }
            }
        }

        private void OpenPhone()
        {
            try
            {
                // Any exception from building or opening the URI is swallowed, so a failed tap
                // does nothing visible.
                Device.OpenUri(new Uri($"tel:{Phone}"));
            }
            catch (Exception)
            {
            }
        }

        private void SendEmail()
        {
            try
            {
                Device.OpenUri(new Uri($"mailto:{Email}"));
            }
            catch (Exception)
            {
            }
        }

        private void OpenSkype()
        {
            try
            {
                // The Skype name is followed by a chat query; for a name "abc" the URI is
                // "skype:abc?chat".
                Device.OpenUri(new Uri($"skype:{Skype}?chat"));
            }
            catch (Exception)
            {
            }
        }

        private async void OpenManagerChat()
        {
            // The chat opens as an animated popup through the popup navigation service, not
            // through the page Navigation stack.
            await PopupNavigation.Instance.PushAsync(new ManagerChatPopupView(), true);
        }
    }
}
