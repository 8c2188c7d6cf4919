/*
 * Shows the user's recipients and prefers a list cached in Application.Current.Properties under
 * "RecipientList" over a network call. GetRecipients fetches from the service and always writes
 * the current list back to that key, so later appearances reuse it. The list is reloaded on first
 * appearance with no cache, on a "SavedRecipient" message and on RefreshCommand. Each change to
 * RecipientsList recomputes ListColor, and choosing a delivery type or a recipient opens
 * DeliveryTypeSelectionView modally.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Models;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;
using static beltenix.Helpers.Extensions;

namespace beltenix.ViewModels
{
    public class RecipientsPageViewModel : BaseViewModel
    {
        #region METHODS  
        public RecipientsPageViewModel()
        {
            _recipientsService = new RecipientsService();
            // Registered in the constructor and removed only in the finalizer. The message payload
            // x is ignored, and each message fetches the whole list again.
            MessagingCenter.Subscribe<Recipient>(this, "SavedRecipient", async (x) =>
            {

                using (UserDialogs.Instance.Loading())
                {
                    try
                    {
                        await GetRecipients();
                    }
                    catch
                    {
                        RecipientsList = new List<Recipient>();
                    }
                }
            });
            

        }

        #endregion METHODS
        #region COMMANDS

        public ICommand DeliveryTypeSelectionCommand => new Command(DeliveryTypeSelection);
        public ICommand RecipientSelectedCommand => new Command((obj) => RecipientSelected(obj));
        public ICommand NavigateBackCommand => new Command(NavigateBack);
        public ICommand RefreshCommand => new Command(Refresh);
        #endregion COMMANDS

        #region PROPERTIES                  

        public List<Recipient> RecipientsList
        {
            get => recipientsList;
            set => SetValue(ref recipientsList, value);
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set => SetValue(ref isRefreshing, value);
        }

        public Color ListColor
        {
            get => listColor;
            set => SetValue(ref listColor, value);
        }

        #endregion PROPERTIES
        #region METHODS  

        public override async void OnAppearing()
        {
            base.OnAppearing(); 
            // When the key is missing, TryGetValue leaves cachedRecipients null. Any stored list,
            // even an empty one, skips the network call.
            Application.Current.Properties.TryGetValue("RecipientList", out object cachedRecipients);

            if (cachedRecipients != null)
            {
                RecipientsList = (List<Recipient>)cachedRecipients;
            }
            else
            {
                using (UserDialogs.Instance.Loading())
                {
                    try
                    {
                        await GetRecipients();
                    }
                    catch
                    {
                        RecipientsList = new List<Recipient>();
                    }
                }
            }
        }
        /// <summary>
        /// Every change notification for RecipientsList also sets ListColor: transparent when the
        /// list is null or empty, otherwise light grey.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(RecipientsList))
                ListColor = RecipientsList.IsNullOrEmpty() ? Color.Transparent : Color.FromHex("#F2F2F2");
        }
        /// <summary>
        /// Service errors are swallowed, so RecipientsList keeps its previous value and that value
        /// is still cached in finally. If the first fetch fails, null is stored, TryGetValue then
        /// yields null, and the next OnAppearing fetches again.
        /// </summary>
        async System.Threading.Tasks.Task GetRecipients()
        {
            try
            {
                RecipientsList = await _recipientsService.GetRecipientsAsync();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                Application.Current.Properties["RecipientList"] = RecipientsList;
            }
        }

        /// <summary>
        /// IsRefreshing is cleared on both the normal and the exception path, so the refresh
        /// indicator always stops.
        /// </summary>
        async void Refresh()
        {
            try
            {
                IsRefreshing = true;
                await GetRecipients();
                IsRefreshing = false;
            }
            catch
            {
                IsRefreshing = false;
            }

        }
        void DeliveryTypeSelection()
        {
            Navigation.PushModalAsync(new DeliveryTypeSelectionView());
        }

        void RecipientSelected(object obj)
        {

            // An argument that is not a Recipient reaches the view as null.
            Navigation.PushModalAsync(new DeliveryTypeSelectionView(obj as Recipient));
        }

        void NavigateBack()
        {
            Navigation.PopAsync();
        }

        ~RecipientsPageViewModel()
        {
            // Removes the "SavedRecipient" handler registered in the constructor.
            MessagingCenter.Unsubscribe<Recipient>(this, "SavedRecipient");
        }
        #endregion METHODS

        #region FIELDS   
        readonly RecipientsService _recipientsService;
        List<Recipient> recipientsList;
        bool isRefreshing;
        Color listColor;

        #endregion FIELDS
    }
}
