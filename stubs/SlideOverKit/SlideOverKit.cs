// Stands in for SlideOverKit: a page holding a slide menu that ShowMenu/HideMenu open and close.
using Xamarin.Forms;

namespace SlideOverKit
{
    /// <summary>
    /// Only BottomToTop exists here; the library also has TopToBottom, LeftToRight and RightToLeft.
    /// </summary>
    public enum MenuOrientation
    {
        BottomToTop
    }

    public class SlideMenuView : ContentView
    {
        private bool isShown;

        public MenuOrientation MenuOrientations { get; set; }

        public bool IsFullScreen { get; set; }

        public Color BackgroundViewColor { get; set; }

        public bool IsShown
        {
            get => isShown;
            internal set
            {
                isShown = value;
                OnPropertyChanged();
            }
        }
    }

    public class MenuContainerPage : ContentPage
    {
        private SlideMenuView slideMenu;

        public SlideMenuView SlideMenu
        {
            get => slideMenu;
            set
            {
                slideMenu = value;
                if (value != null)
                    value.Parent = this;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This only flips IsShown; the library also slides the menu in.
        /// </summary>
        public void ShowMenu()
        {
            if (SlideMenu != null)
                SlideMenu.IsShown = true;
        }

        public void HideMenu()
        {
            if (SlideMenu != null)
                SlideMenu.IsShown = false;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (SlideMenu != null)
                SetInheritedBindingContext(SlideMenu, BindingContext);
        }
    }
}
