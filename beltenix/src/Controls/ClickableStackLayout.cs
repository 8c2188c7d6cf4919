/*
 * Reacts to a tap in a fixed order: it raises ItemTapped, then runs Command if it accepts
 * CommandParameter, and only then plays the fade. Neither the listeners nor the command wait for
 * the animation. Animate is the only setting read after the command has run.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A stack layout that raises ItemTapped and runs Command with CommandParameter when tapped,
    /// briefly fading out and back in unless Animate is false.
    /// </summary>
    public class ClickableStackLayout : StackLayout
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ClickableStackLayout));
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ClickableStackLayout));
        public static readonly BindableProperty AnimateProperty =
            BindableProperty.Create(nameof(Animate), typeof(bool), typeof(ClickableStackLayout), true);

        /// <summary>
        /// Carries no data, since it is raised with EventArgs.Empty. NavigationBar's back button
        /// listens to this event instead of setting a Command.
        /// </summary>
        public event EventHandler ItemTapped;

        public ClickableStackLayout()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTapped;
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

        public bool Animate
        {
            get { return (bool)GetValue(AnimateProperty); }
            set { SetValue(AnimateProperty, value); }
        }

        private async void OnTapped(object sender, EventArgs e)
        {
            ItemTapped?.Invoke(this, EventArgs.Empty);
            // CanExecute is checked with the same parameter that Execute will get. A null Command,
            // or one that refuses, is skipped without notice, but ItemTapped has already fired by
            // then.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);

            if (Animate)
            {
                // Opacity drops to 0.5 over 100 ms and then returns to 1 over another 100 ms, 200
                // ms in all. Animate defaults to true, so every instance plays this fade unless it
                // is switched off.
                await this.FadeTo(0.5, 100);
                await this.FadeTo(1, 100);
            }
        }
    }
}
