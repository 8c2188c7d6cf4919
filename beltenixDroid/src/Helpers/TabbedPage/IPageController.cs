/*
 * Lets Android renderers tell a page that it appears or disappears.
 */
namespace beltenix.Droid.Helpers.TabbedPage
{
    public interface IPageController
    {
        void SendAppearing();

        void SendDisappearing();
    }
}
