using beltenix.Configurations;
using beltenix.ModelViews;
using beltenix.Models;
using beltenix.Popups;
using beltenix.ReferenceValues;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCargoView : BaseContentPage
    {
        /// <summary>
        /// Code-behind only builds the page; taps, delivery selection and data come through
        /// bindings on BindingContext.
        /// </summary>
        public NewCargoView()
        {
            InitializeComponent();
        }
    }
}
