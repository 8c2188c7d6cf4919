#pragma warning disable 1591
namespace beltenix.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class OperationDetailsPage : beltenix.Views.BaseContentPage {
        
        public OperationDetailsPage(beltenix.Models.Operation op) {
            this.InitializeComponent();
            this.BindingContext = new beltenix.ViewModels.OperationDetailsPageViewModel(op);
        }
    }
}
#pragma warning restore 1591
