// Stands in for Xam.Plugin.PopupMenu: a menu of choices shown as an action sheet.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xam.Plugin
{
    public delegate void ItemSelectedEventHandler(string item);

    public class PopupMenu : BindableObject
    {
        public List<string> ItemsSource { get; set; }

        public event ItemSelectedEventHandler OnItemSelected;

        /// <summary>
        /// relativeTo is ignored; no menu is anchored to that view.
        /// </summary>
        public async void ShowPopup(View relativeTo)
        {
            var items = ItemsSource ?? new List<string>();
            var choice = await Application.Current.MainPage.DisplayActionSheet(null, "Cancel", null, items.ToArray());
            if (choice != null && items.Contains(choice))
                OnItemSelected?.Invoke(choice);
        }
    }
}
