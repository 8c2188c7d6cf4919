/*
 * Page for one operation; all its behaviour lives in OperationDetailsPageViewModel, built from the
 * operation passed in.
 */
using beltenix.Models;
using beltenix.ViewModels;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationDetailsPage : BaseContentPage
    {
        public OperationDetailsPage(Operation op)
        {
            InitializeComponent();
            BindingContext = new OperationDetailsPageViewModel(op);
        }
    }
}
