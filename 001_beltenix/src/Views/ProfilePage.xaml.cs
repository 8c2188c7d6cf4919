using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePage : BaseContentPage
	{
		public ProfilePage()
		{
			// Loading the XAML also creates this page's ProfilePageViewModel binding context.
			InitializeComponent();
		}
	}
}
