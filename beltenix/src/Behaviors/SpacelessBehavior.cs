/*
 * Strips every space from a TitledEntry's Text whenever its Text property changes. It listens to
 * the control's own PropertyChanged, so it catches text that arrives by typing in the inner entry
 * as well as text set through a binding.
 */
using System.ComponentModel;
using beltenix.Controls;
using Xamarin.Forms;

namespace beltenix.Behaviors
{
    /// <summary>
    /// Removes spaces from a titled entry's text as they are typed.
    /// </summary>
    public class SpacelessBehavior : Behavior<TitledEntry>
    {
        protected override void OnAttachedTo(TitledEntry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDetachingFrom(TitledEntry bindable)
        {
            bindable.PropertyChanged -= OnPropertyChanged;
            base.OnDetachingFrom(bindable);
        }

        private static void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var entry = (TitledEntry)sender;
            // Writing the cleaned text raises PropertyChanged again. The Contains check makes that
            // second pass do nothing, so there is no loop: "a b" becomes "ab", and "ab" has no
            // space left to remove.
            if (e.PropertyName == TitledEntry.TextProperty.PropertyName && entry.Text != null && entry.Text.Contains(" "))
                entry.Text = entry.Text.Replace(" ", string.Empty);
        }
    }
}
