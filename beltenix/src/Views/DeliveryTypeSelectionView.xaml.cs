/*
 * Hosts DeliveryTypeSelectionViewModel; the default null recipient, which NewCargoViewModel relies
 * on, is passed on unchanged.
 */
using beltenix.Models;
using beltenix.ViewModels;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryTypeSelectionView : BaseContentPage
    {
        public DeliveryTypeSelectionView(Recipient recipient = null)
        {
            InitializeComponent();
            BindingContext = new DeliveryTypeSelectionViewModel(recipient);
        }
    }
}
