/*
 * Backs a chat popup. The constructor reads an HTML asset through a platform service and wraps it
 * as the web view's source, and the close command pops the topmost popup from the popup navigation
 * stack.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using beltenix.Helpers;
using beltenix.ViewModels;
using Xamarin.Forms;

namespace beltenix
{
    public class ManagerChatPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// The field initializer runs before the constructor body. If no implementation is
        /// registered, DependencyService.Get returns null and the constructor throws.
        /// </summary>
        private readonly IReadHtmlService readHtmlService = DependencyService.Get<IReadHtmlService>();

        private HtmlWebViewSource beesenderUrl;

        public ManagerChatPopupViewModel()
        {
            BeesenderUrl = new HtmlWebViewSource
            {
                Html = readHtmlService.ReadHtml("beesender", "html")
            };
        }

        public HtmlWebViewSource BeesenderUrl
        {
            get => beesenderUrl;
            set => SetValue(ref beesenderUrl, value);
        }

        /// <summary>
        /// This delegate stays null until some other code assigns it, so callers must check for
        /// null first.
        /// </summary>
        public Func<string, Task<string>> EvaluateJavascript { get; set; }

        /// <summary>
        /// The expression-bodied property builds a new Command on every read.
        /// </summary>
        public ICommand ClosePopupCommand => new Command(() => PopupNavigation.Instance.PopAsync());
    }
}
