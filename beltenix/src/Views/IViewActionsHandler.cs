using Xamarin.Forms;

namespace beltenix.Views
{
    /// <summary>
    /// What a page tells its binding context: its navigation, and when it appears and disappears.
    /// </summary>
    public interface IViewActionsHandler
    {
        INavigation Navigation { get; set; }

        void OnAppearing();

        void OnDisappearing();
    }
}
