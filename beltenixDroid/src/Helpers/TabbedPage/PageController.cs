using Xamarin.Forms;

namespace beltenix.Droid.Helpers.TabbedPage
{
    /// <summary>
    /// Passes appearing and disappearing on to the Forms page the renderer shows.
    /// </summary>
    internal class PageController : IPageController
    {
        private readonly Page page;

        private PageController(Page page)
        {
            this.page = page;
        }

        public static IPageController Create(Page page)
        {
            return new PageController(page);
        }

        public void SendAppearing()
        {
            page.SendAppearing();
        }

        public void SendDisappearing()
        {
            page.SendDisappearing();
        }
    }
}
