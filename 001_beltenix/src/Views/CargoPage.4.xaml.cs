using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.ViewModels;


namespace beltenix.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CargoPage : global::SlideOverKit.MenuContainerPage
	{
		public CargoPage ()
		{
			InitializeComponent ();
		}
	}
}
