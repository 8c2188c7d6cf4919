using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// Shows the Content of the condition whose Is reads the same as State (an enum value or a
    /// string), and nothing when none does.
    /// </summary>
    [ContentProperty(nameof(Conditions))]
    public class StateContainer : ContentView
    {
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(object), typeof(StateContainer),
                propertyChanged: (bindable, oldValue, newValue) => ((StateContainer)bindable).ShowState());

        public StateContainer()
        {
            Conditions.CollectionChanged += (sender, e) => ShowState();
        }

        public object State
        {
            get { return GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public ObservableCollection<StateCondition> Conditions { get; } = new ObservableCollection<StateCondition>();

        private void ShowState()
        {
            Content = Conditions.FirstOrDefault(condition => condition.Is?.ToString() == State?.ToString())?.Content;
        }
    }

    [ContentProperty(nameof(Content))]
    public class StateCondition
    {
        public object Is { get; set; }

        public View Content { get; set; }
    }
}
