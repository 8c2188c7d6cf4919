using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// Base of the page view models: change notification, and the page's navigation and
    /// appearing/disappearing, which BaseContentPage hands on.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged, IViewActionsHandler
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation { get; set; }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged, unless it equals the one stored.
        /// </summary>
        protected bool SetValue<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
