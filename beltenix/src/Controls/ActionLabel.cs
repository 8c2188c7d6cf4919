/*
 * Makes a plain Label tappable through one TapGestureRecognizer. The recognizer's Command and
 * CommandParameter are bound to the label's own bindable properties, so XAML or a view model sets
 * them on the label itself.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A label that runs Command with CommandParameter when tapped.
    /// </summary>
    public class ActionLabel : Label
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ActionLabel));
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ActionLabel));

        public ActionLabel()
        {
            var tap = new TapGestureRecognizer();
            // These bindings use the label as their source rather than its BindingContext. The
            // recognizer therefore follows Command and CommandParameter even when they are set or
            // changed after construction.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
