/*
 * Drives a two-step password recovery screen as a small state machine held in
 * PassRecoveryCondition. The single ChangeConditionCommand runs SetCondition, which acts on the
 * current state. From EnterPhone it asks the service for a reset code and moves to EnterNewPass.
 * From EnterNewPass it checks the new password locally, then trades the phone and SMS code for a
 * user id, updates the password and moves to SaveNewPass. Both request methods strip formatting
 * from PhoneNumber first and show a loading dialog while they wait, and a failed local check shows
 * error labels and starts a five-second countdown that feeds Seconds.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Enums;
using Xamarin.Forms;
using beltenix.Helpers;
using beltenix.Services;
using System.Text.RegularExpressions;

namespace beltenix.ViewModels
{
    public class PasswordRecoveryViewModel : BaseViewModel
    {
        #region -----------------Ctor---------------------
        public PasswordRecoveryViewModel()
        {
            // The screen starts at EnterPhone, so the first press of the command requests a reset
            // code.
            PassRecoveryCondition = EPassRecoveryConditions.EnterPhone;
            IsTryAgainEnabled = false;
            _userProfileService = new UserProfileService();
        }
        #endregion

        #region -----------------Commands---------------------
        /// <summary>
        /// A new Command is built on each read of the property, and every one calls SetCondition,
        /// whose work depends on the current state.
        /// </summary>
        public ICommand ChangeConditionCommand => new Command(SetCondition);
        #endregion

        #region -----------------Properties---------------------

        public EPassRecoveryConditions PassRecoveryCondition
        {
            get => _passRecoveryCondition;
            set => SetValue(ref _passRecoveryCondition, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetValue(ref _phoneNumber, value);
        }

        public int Seconds
        {
            get => _seconds;
            set => SetValue(ref _seconds, value);
        }

        public bool IsTryAgainEnabled
        {
            get => _isTryAgainEnabled;
            set => SetValue(ref _isTryAgainEnabled, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetValue(ref _newPassword, value);
        }

        public string RepeatNewPassword
        {
            get => _repeatNewPassword;
            set => SetValue(ref _repeatNewPassword, value);
        }

        public bool IsPasswordErrorLabelVisible
        {
            get => _isPasswordErrorLabelVisible;
            set => SetValue(ref _isPasswordErrorLabelVisible, value);
        }

        public bool IsRepeatPasswordErrorLabelVisible
        {
            get => _isRepeatPasswordErrorLabelVisible;
            set => SetValue(ref _isRepeatPasswordErrorLabelVisible, value);
        }

        public string SmsCode
        {
            get => _smsCode;
            set => SetValue(ref _smsCode, value);
        }

        public string PasswordErrorMessage
        {
            get => _passwordErrorMessage;
            set => SetValue(ref _passwordErrorMessage, value);
        }

        #endregion

        /// <summary>
        /// There is no case for SaveNewPass, so pressing the command in that state does nothing.
        /// </summary>
        async void SetCondition()
        {
            switch (PassRecoveryCondition)
            {
                case EPassRecoveryConditions.EnterPhone:
                    // An empty phone number does nothing and shows no message. The check also
                    // means CleanPhoneNumber never runs on a null PhoneNumber.
                    if (!string.IsNullOrEmpty(PhoneNumber))
                    {
                        // A false result, whether the phone has no user code or the reset request
                        // fails, shows the same error toast and leaves the state at EnterPhone, so
                        // the user can press again.
                        if (await RequestResetCode())
                        {
                            PassRecoveryCondition = EPassRecoveryConditions.EnterNewPass;
                        }
                        else
                        {
                            UserDialogs.Instance.Toast("Произошла ошибка!");
                        }
                    }
                    break;
                case EPassRecoveryConditions.EnterNewPass:
                    // All four fields must be present, both passwords must match and fit the full
                    // password pattern before any network call. Otherwise the error labels are shown instead.
                    if (NewPassword == RepeatNewPassword && !string.IsNullOrEmpty(NewPassword) && !string.IsNullOrEmpty(RepeatNewPassword) && !string.IsNullOrEmpty(PhoneNumber) && !string.IsNullOrEmpty(SmsCode)
                        && Regex.IsMatch(NewPassword, Constants.PasswordRegExpressionFull))
                    {
                        // A false result here covers both an unmatched phone and SMS code and a
                        // failed update, and the state stays at EnterNewPass.
                        if (await ResetPasswordRequest())
                        {
                            PassRecoveryCondition = EPassRecoveryConditions.SaveNewPass;
                        }
                        else
                        {
                            UserDialogs.Instance.Toast("Произошла ошибка!");
                        }
                    }
                    else
                    {
                        // The repeat label flags a mismatch, and the password label flags a password
                        // that fails the full password pattern. A null password is checked as an empty
                        // string so Regex.IsMatch does not throw.
                        IsRepeatPasswordErrorLabelVisible = NewPassword != RepeatNewPassword;
                        IsPasswordErrorLabelVisible = !Regex.IsMatch(NewPassword ?? string.Empty, Constants.PasswordRegExpressionFull);
                        // The completion callback hides only the repeat label. The password label
                        // stays as set until the next failed check sets it again. Ticks copy the
                        // remaining count into Seconds.
                        StartTimer(5, OnCountdownTicked, () =>
                        {
                            IsRepeatPasswordErrorLabelVisible = false;
                        });
                    }
                    break;
            }
        }

        #region -----------------Request methods---------------------

        /// <summary>
        /// Makes two calls in sequence. The user code is looked up for the cleaned phone, and a
        /// null or empty code returns false without the reset call. The using block closes the
        /// loading dialog on both return paths.
        /// </summary>
        async System.Threading.Tasks.Task<bool> RequestResetCode()
        {
            string phone = CleanPhoneNumber();
            using (UserDialogs.Instance.Loading())
            {
                string userCode = await _userProfileService.GetUserCodeByPhoneAsync(phone);
                if (string.IsNullOrEmpty(userCode))
                {
                    return false;
                }
                else
                {
                    return await _userProfileService.ResetPasswordRequestAsync(phone, userCode);
                }
            }
        }

        /// <summary>
        /// The lookup takes the SMS code along with the phone. Guid.Empty is treated as no match
        /// and skips the password update.
        /// </summary>
        async System.Threading.Tasks.Task<bool> ResetPasswordRequest()
        {
            string phone = CleanPhoneNumber();
            using (UserDialogs.Instance.Loading())
            {
                Guid userId = await _userProfileService.GetUserIdByPhoneAsync(phone, SmsCode);
                if (userId == Guid.Empty)
                {
                    return false;
                }
                else
                {
                    return await _userProfileService.UpdateUserPasswordAsync(userId, NewPassword);
                }
            }
        }

        /// <summary>
        /// Only parentheses, hyphens and spaces are removed, so "(050) 123-45-67" becomes
        /// "0501234567" and a leading plus would remain. PhoneNumber must not be null, which
        /// SetCondition ensures before either request runs.
        /// </summary>
        string CleanPhoneNumber()
        {
            return PhoneNumber.Replace("(", string.Empty).Replace(")", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty);
        }

        #endregion

        #region -----------------Methods---------------------
        /// <summary>
        /// Passed to StartTimer as the tick handler so the view can bind to the remaining seconds
        /// through Seconds.
        /// </summary>
        void OnCountdownTicked(int remainingSeconds)
        {
            Seconds = remainingSeconds;
        }

        /// <summary>
        /// Each call stops the previous Timer and creates a new one, so repeated failures leave
        /// only the newest countdown running.
        /// </summary>
        void StartTimer(int secondsAmount, Action<int> onCountdownTicked, Action onCountdownCompleted, Action onSecondReached = null, int middleActionSecond = -1)
        {
            _timer?.Stop();
            _timer = new Timer();
            // Both handlers are attached before Start, so they are in place when the countdown
            // begins.
            _timer.OnTicked += onCountdownTicked;
            _timer.OnCompleted += onCountdownCompleted;
            _timer.InvokeAt(middleActionSecond, onSecondReached);
            _timer.Start(secondsAmount);
        }
        #endregion

        #region -----------------Fields---------------------

        /// <summary>
        /// Keeps the current countdown so the next StartTimer call can stop it before starting
        /// another.
        /// </summary>
        Timer _timer;
        readonly UserProfileService _userProfileService;
        EPassRecoveryConditions _passRecoveryCondition;
        string _phoneNumber;
        int _seconds;
        bool _isTryAgainEnabled;
        string _newPassword;
        string _repeatNewPassword;
        bool _isPasswordErrorLabelVisible;
        bool _isRepeatPasswordErrorLabelVisible;
        string _smsCode;
        string _passwordErrorMessage;

		#endregion
	}
}
