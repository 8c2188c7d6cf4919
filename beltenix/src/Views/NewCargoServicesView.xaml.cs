using Xamarin.Forms;

namespace beltenix.Views
{
    /// <summary>
    /// The six service rows of the new cargo form, shown when the services panel opens.
    /// </summary>
    public partial class NewCargoServicesView : ContentView
    {
        public NewCargoServicesView()
        {
            InitializeComponent();
        }
    }
}
