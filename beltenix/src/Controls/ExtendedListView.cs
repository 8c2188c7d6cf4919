/*
 * Turns ListView's ItemTapped event into a command call, with the tapped item as the parameter.
 * CanExecute is checked first.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A list view that runs TappedCommand with the tapped item.
    /// </summary>
    public class ExtendedListView : ListView
    {
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ExtendedListView));

        public ExtendedListView()
        {
            // ItemTapped fires on every tap, including a tap on the item that is already selected.
            // A null or refusing TappedCommand is skipped.
            ItemTapped += (sender, e) =>
            {
                if (TappedCommand != null && TappedCommand.CanExecute(e.Item))
                    TappedCommand.Execute(e.Item);
            };
        }

        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }
    }
}
