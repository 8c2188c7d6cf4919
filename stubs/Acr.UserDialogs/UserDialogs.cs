// Stands in for Acr.UserDialogs: alerts, toasts and the loading indicator, shown through Xamarin.Forms.
using System;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public Action OnAction { get; set; }
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = "OK");
        void Alert(AlertConfig config);
        void Toast(string message);
        IDisposable Loading(string title = null);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        public void Alert(string message, string title = null, string okText = "OK")
        {
            Alert(new AlertConfig { Title = title, Message = message, OkText = okText });
        }

        public void Alert(AlertConfig config)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(config.Title, config.Message, config.OkText);
                config.OnAction?.Invoke();
            });
        }

        /// <summary>
        /// Acr.UserDialogs shows the toast itself; this stub only sends a "Toast" message through
        /// MessagingCenter.
        /// </summary>
        public void Toast(string message)
        {
            MessagingCenter.Send<object, string>(Instance, "Toast", message);
        }

        /// <summary>
        /// The library shows a progress dialog with the title; this stub ignores the title and only
        /// sets IsBusy on the main page.
        /// </summary>
        public IDisposable Loading(string title = null)
        {
            return new Busy(Application.Current?.MainPage);
        }

        private class Busy : IDisposable
        {
            private readonly Page page;

            public Busy(Page page)
            {
                this.page = page;
                if (page != null)
                    page.IsBusy = true;
            }

            public void Dispose()
            {
                if (page != null)
                    page.IsBusy = false;
            }
        }
    }
}
