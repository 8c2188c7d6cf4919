/*
 * Code-behind for a compiled XAML profile page that hands birthday picker date changes to its view
 * model's command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.ViewModels;

namespace beltenix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePage : BaseContentPage
	{
		public ProfilePage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Casts BindingContext, so the page's binding context must be a ProfilePageViewModel; the
		/// command runs with a null parameter.
		/// </summary>
		private void BirthDayPicker_DateSelected(object sender, DateChangedEventArgs e)
		{
			((ProfilePageViewModel)BindingContext).DateSelectedCommand.Execute(null);
		}
	}
}
