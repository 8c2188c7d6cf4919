/*
 * Registers a new user through an OData-style Atom service in two chained HTTP POSTs. OnSignUp
 * starts AddContact, whose asynchronous callbacks build and send a contact entry. When the
 * response is parsed, they store its Id in contactId and then post an account entry that refers to
 * that contact. Both requests reuse the cookie container of the Connection kept in
 * Application.Current.Properties, plus a CSRF token read from it. The validation getter and the
 * text-change handlers enable the accept button only when every field passes its checks.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.Services;
using System.Xml.Linq;
using beltenix.Models;
using System.Net;
using System.IO;
using System.Xml;
using Acr.UserDialogs;
using System.Text.RegularExpressions;

namespace beltenix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignUpPage : ContentPage
	{
        /// <summary>
        /// Set by OnContactCreated from the service's response and read by WriteAccountRequest as
        /// the account's PrimaryContactId, so it is only meaningful after the contact POST
        /// succeeds.
        /// </summary>
        Guid contactId;
		public SignUpPage ()
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
		}

        /// <summary>
        /// Recomputed on each read from the current entry texts; any empty or null field, a
        /// password under six characters, or a missing repeat makes it false before any regex runs.
        /// </summary>
        public bool IsDataCorrect
        {
            get
            {
                string emailPattern = @"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?";
                // Both phone patterns accept a bare local number or a number with a country prefix
                // and optional hyphens, e.g. "861234567890" splits as 86, 123, 456, 7890 and
                // "380123456789" as 380, 123, 456, 789.
                string chinaPhonePattern = "^(86(-?\\d{3})-?)?(\\d{3})(-?\\d{4})$";
                string ukrainePhonePattern = "^(380(-?\\d{3})-?)?(\\d{3})(-?\\d{3})$";
                if ((NameEntry.Text == "") || (PasswordEntry.Text == "") || (EmailEntry.Text == "") || (PhoneEntry.Text == "")||
                (NameEntry.Text == null) || (PasswordEntry.Text == null) || (EmailEntry.Text == null) || (PhoneEntry.Text == null)
                || (PasswordEntry.Text.Length < 6) || string.IsNullOrEmpty(RepeatPasswordEntry.Text))
                {
                    return false;
                }


                // The email pattern has no ^ or $ anchors, so the check passes when any part of
                // the text matches it.
                if (System.Text.RegularExpressions.Regex.IsMatch(EmailEntry.Text, emailPattern))
                {
					// The phone only has to satisfy one of the two patterns.
					if (System.Text.RegularExpressions.Regex.IsMatch(PhoneEntry.Text, chinaPhonePattern) || System.Text.RegularExpressions.Regex.IsMatch(PhoneEntry.Text, ukrainePhonePattern))
					{
                        if (PasswordEntry.Text == RepeatPasswordEntry.Text)
                        {
                            // Reached only when email, phone and matching passwords all pass; the
                            // final answer then rests on the shared password rule in Constants.
                            return System.Text.RegularExpressions.Regex.IsMatch(PasswordEntry.Text, Constants.PasswordRegExpressionShort);

                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Only prepares the contact request; the body is written later in WriteContactRequest once
        /// the request stream is available.
        /// </summary>
        public void AddContact()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Constants.serverUri + "ContactCollection");
            request.Method = "POST";
            // Reusing the stored cookie container sends the session cookies of the earlier
            // authentication with this request.
            request.CookieContainer = (Application.Current.Properties["Connection"] as Connection).Cookie;
            request.Accept = "application/atom+xml";
            request.ContentType = "application/atom+xml;type=entry";
            // The CSRF token is taken from the cookie set for the auth service URI and echoed as a
            // header of the same name.
            string csrfToken = (Application.Current.Properties["Connection"] as Connection).Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;
            request.Headers["BPMCSRF"] = csrfToken;
            request.BeginGetRequestStream(new AsyncCallback(WriteContactRequest), request);
        }

		/// <summary>
		/// Runs as the BeginGetRequestStream callback and receives the request through AsyncState.
		/// </summary>
		private async void WriteContactRequest (IAsyncResult asynchronousResult)
        {
            var properties = new XElement(Constants.dsmd + "properties",
                new XElement(Constants.ds + "Name", NameEntry.Text),
                new XElement(Constants.ds + "Email", EmailEntry.Text.ToLower()),
                new XElement(Constants.ds + "Phone", PhoneEntry.Text));

            var entry = new XElement(Constants.atom + "entry",
                new XElement(Constants.atom + "content",
                new XAttribute("type", "application/xml"),
                properties
                                     ));
             
            UserProfileService userService = new UserProfileService();
            // Before anything is written, the phone is looked up as an existing user code; a
            // non-empty result shows an alert and returns, so no contact body is sent.
            if (!String.IsNullOrEmpty(await userService.GetUserCodeByPhoneAsync(PhoneEntry.Text)))
            {
                UserDialogs.Instance.Alert("Пользователь с таким номером телефона уже зарегестрирован!", "Ошибка!", "OK");
                return;
            }

            // The stream must be obtained with EndGetRequestStream on the same request before
            // BeginGetResponse can be called.
            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
            Stream stream = request.EndGetRequestStream(asynchronousResult);
            // CloseOutput makes disposing the writer also close the request stream, which
            // completes the body.
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { CloseOutput = true }))
            {
                entry.WriteTo(writer);
            }

            request.BeginGetResponse(new AsyncCallback(OnContactCreated), request);
		}

        private void OnContactCreated (IAsyncResult asynchronousResult) {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                using (WebResponse response = request.EndGetResponse(asynchronousResult))
                {
                    if (((HttpWebResponse)response).StatusCode == HttpStatusCode.Created)
                    {
                        // Each atom entry in the response overwrites contactId, so with several
                        // entries the last one wins.
                        foreach (XElement el in XDocument.Load(((HttpWebResponse)response).GetResponseStream()).Descendants(Constants.atom + "entry"))
                        {
                            contactId = new Guid(el.Element(Constants.atom + "content").
                                                             Element(Constants.dsmd + "properties").
                                                             Element(Constants.ds + "Id").Value);
                        }
                        // The account is posted only after a 201 Created with a parsed Id; any
                        // other status ends the flow silently.
                        AddAccount();

                    }
                }
            }
            catch (Exception)
            {
                // Any failure in reading the response, including a non-success status thrown by
                // EndGetResponse or a malformed Id, ends here with a generic alert.
                UserDialogs.Instance.Alert("Произошла ошибка!", "Ошибка!", "OK");
            }
        }

        /// <summary>
        /// Builds the second request the same way as AddContact, against the account collection.
        /// </summary>
        void AddAccount()
        {
            using (UserDialogs.Instance.Loading("Loading"))
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Constants.serverUri + "AccountCollection");
                request.Method = "POST";
                request.CookieContainer = (Application.Current.Properties["Connection"] as Connection).Cookie;
                request.Accept = "application/atom+xml";
                request.ContentType = "application/atom+xml;type=entry";
                string csrfToken = (Application.Current.Properties["Connection"] as Connection).Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;
                request.Headers["BPMCSRF"] = csrfToken;
                request.BeginGetRequestStream(new AsyncCallback(WriteAccountRequest), request);
            }
        }

        private void WriteAccountRequest(IAsyncResult asynchronousResult)
        {
            // The account links to the contact through contactId and carries the entered password
            // and phone, plus fixed type identifiers.
            var properties = new XElement(Constants.dsmd + "properties",
                new XElement(Constants.ds + "Name", NameEntry.Text),
                new XElement(Constants.ds + "PrimaryContactId", contactId),
                new XElement(Constants.ds + "SxTrackPass", PasswordEntry.Text),
                new XElement(Constants.ds + "TypeId", "8a6fe37e-56a6-48a0-841b-d8058d608baf"),
                new XElement(Constants.ds + "SxClientTypeServiceId", "f2d8fe2b-8c89-4040-8231-cc44afee7e39"),
                new XElement(Constants.ds + "Phone", PhoneEntry.Text));

            var entry = new XElement(Constants.atom + "entry",
                new XElement(Constants.atom + "content",
                new XAttribute("type", "application/xml"),
                properties
                                     ));

            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
            Stream stream = request.EndGetRequestStream(asynchronousResult);
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { CloseOutput = true }))
            {
                entry.WriteTo(writer);
            }

            request.BeginGetResponse(new AsyncCallback(OnAccountCreated), request);
        }

        /// <summary>
        /// Called when the account POST completes; a 201 Created means registration finished.
        /// </summary>
        private void OnAccountCreated(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                using (WebResponse response = request.EndGetResponse(asynchronousResult))
                {
                    if (((HttpWebResponse)response).StatusCode == HttpStatusCode.Created)
                    {
                        // Callbacks run off the UI thread, so the thanks alert and the pop back to
                        // the previous page are marshalled to the main thread.
                        Device.BeginInvokeOnMainThread(async () => {
                            await DisplayAlert("", "Спасибо за регистрацию, теперь Вы можете выполнить вход используя " + PhoneEntry.Text + " как логин", "OK");
                            await Navigation.PopAsync();
                        });
                    }
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Произошла ошибка!", "Ошибка!", "OK");
            }
        }


        /// <summary>
        /// Each text change in the wired entries re-evaluates the full validation to toggle the
        /// accept button.
        /// </summary>
        void PasswordEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnaccept.IsEnabled = IsDataCorrect;
        }

        void OnBackToEnter(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Runs on any property change of the sender, not just text changes.
        /// </summary>
        void PasswordEntry_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var isError = false;

            // Only a change of PasswordEntry.Text shows or hides the password error label; other
            // properties leave isError false.
            if (PasswordEntry == sender && e.PropertyName == nameof(PasswordEntry.Text))
            {
                isError = !Regex.IsMatch(PasswordEntry.Text, Constants.PasswordRegExpressionShort);
                PasswordEntry.ErrorLabelText = "Пароль должен быть не короче 5 символов и не может сожержать следующие символы # % & @";
                PasswordEntry.ErrorLabelVisibility = isError;
            }

            // Combines the full validation with the password regex result, so a visible password
            // error always keeps the button disabled.
            btnaccept.IsEnabled = IsDataCorrect && !isError;
        }
        
        /// <summary>
        /// Starts the chain: contact, then account, each continued from its own asynchronous
        /// callback.
        /// </summary>
        void OnSignUp(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading("Loading"))
            {
                AddContact();
            }
        }
    }
}
