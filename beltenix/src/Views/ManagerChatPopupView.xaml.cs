/*
 * Shows a popup page bound to a new ManagerChatPopupViewModel, which is set after the XAML is
 * loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.ViewModels;

namespace beltenix.Views {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ManagerChatPopupView : Rg.Plugins.Popup.Pages.PopupPage {
    public ManagerChatPopupView() {
      InitializeComponent();
      this.BindingContext = new ManagerChatPopupViewModel();
    }
  }
}
