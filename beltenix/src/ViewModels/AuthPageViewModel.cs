/*
 * Sign-in form state: every change of Login or Password reruns CheckData, which sets IsDataCorrect
 * from both fields. The hint label is shown while the login is blank. The connection flag is read
 * once at construction and is false when Connection.Current is null.
 */
using beltenix.Models;

namespace beltenix.ViewModels
{
    /// <summary>
    /// Holds the sign-in form; the button is enabled only when both fields are filled.
    /// </summary>
    public class AuthPageViewModel : BaseViewModel
    {
        private string login;
        private string password;
        private bool isDataCorrect;
        private string errorLabelText;
        private bool errorLabelVisibility;
        private bool isConnectedToInternet;

        public AuthPageViewModel()
        {
            ErrorLabelText = "Введите логин";
            IsConnectedToInternet = Connection.Current?.IsConnected ?? false;
        }

        public string Login
        {
            get => login;
            set
            {
                SetValue(ref login, value);
                // Uses the new value, so a login of only spaces, such as "  ", keeps the hint
                // visible.
                ErrorLabelVisibility = string.IsNullOrWhiteSpace(value);
                CheckData();
            }
        }

        public string Password
        {
            get => password;
            set
            {
                SetValue(ref password, value);
                CheckData();
            }
        }

        public bool IsDataCorrect
        {
            get => isDataCorrect;
            set => SetValue(ref isDataCorrect, value);
        }

        public string ErrorLabelText
        {
            get => errorLabelText;
            set => SetValue(ref errorLabelText, value);
        }

        public bool ErrorLabelVisibility
        {
            get => errorLabelVisibility;
            set => SetValue(ref errorLabelVisibility, value);
        }

        public bool IsConnectedToInternet
        {
            get => isConnectedToInternet;
            set => SetValue(ref isConnectedToInternet, value);
        }

        private void CheckData()
        {
            // Login is tested for whitespace but Password only for emptiness, so a password of
            // spaces still sets IsDataCorrect to true.
            IsDataCorrect = !string.IsNullOrWhiteSpace(Login) && !string.IsNullOrEmpty(Password);
        }
    }
}
