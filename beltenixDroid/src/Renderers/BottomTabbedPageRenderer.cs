/*
 * Shows a RootPage on Android as a BottomBar tab strip wrapped around a FrameLayout, which holds
 * the native view of the current child page. OnElementChanged builds the frame and bar once, fills
 * the tabs and badges from Children, applies colors and selects the first child. The renderer is
 * also the bar's click listener: a tab click swaps the frame content and sets CurrentPage, and a
 * CurrentPage change from Forms goes through OnElementPropertyChanged to the tab and the content.
 * Badges live in a dictionary keyed by page and are refreshed on the main thread when a page's
 * badge count changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using BottomNavigationBar;
using BottomNavigationBar.Listeners;
using beltenix.Controls;
using beltenix.Droid.Renderers;
using beltenix.Extensions;
using beltenix.Views;
using Xamarin.Forms;
using static beltenix.Droid.Helpers.TabbedPage.MeasureSpecFactory;
using static beltenix.Droid.Helpers.TabbedPage.ResourceManagerEx;
using Xamarin.Forms.Platform.Android;
using android = Android;
using androidPlatform = Xamarin.Forms.Platform.Android.Platform;

[assembly: Xamarin.Forms.ExportRenderer(typeof(RootPage), typeof(BottomTabbedPageRenderer))]
namespace beltenix.Droid.Renderers
{
    public class BottomTabbedPageRenderer : 
        VisualElementRenderer<RootPage>, IOnTabClickListener
	{
        /// <summary>
        /// Set once by Dispose, so cleanup runs only once and the color updaters do nothing
        /// afterwards.
        /// </summary>
        private bool _disposed;
        private BottomBar _bottomBar;
        private FrameLayout _frameLayout;
        /// <summary>
        /// Created in OnElementChanged and read by OnAttachedToWindow and OnDetachedFromWindow, so
        /// the element must be set before the view is attached.
        /// </summary>
        private beltenix.Droid.Helpers.TabbedPage.IPageController _pageController;
        /// <summary>
        /// Holds entries only for pages whose badge count is nonzero; a page without an entry has
        /// no badge on its tab.
        /// </summary>
        private IDictionary<Page, BottomBarBadge> _badges;

        /// <summary>
        /// Set only for the last tab, half a second after it is selected, unless another selection
        /// came meanwhile. A reselect of that tab before then does nothing.
        /// </summary>
        private bool isPageLoaded;
        /// <summary>
        /// Counts tab selections; the delayed task in OnTabSelected compares its captured value
        /// with this one to tell whether a newer selection came in.
        /// </summary>
        private int tabSelections;

        public BottomTabbedPageRenderer(Context context) : base(context)
        {
            // With this off, the base class does not place child renderers itself; SwitchContent
            // adds the current page's view to the frame.
            AutoPackage = false;
        }

        /// <summary>
        /// The position is the tab index, which is also the page's index in Children.
        /// </summary>
        public virtual void OnTabSelected(int position)
        {
            SwitchContent(Element.Children[position]);

            Element.CurrentPage = Element.Children[position];

            // Example: with four children, selecting position 3 moves the counter from 5 to 6 and
            // the task captures 6. Another selection within half a second makes it 7, so the flag
            // stays unset.
            var selection = System.Threading.Interlocked.Increment(ref tabSelections);
            if (position == Element.Children.Count - 1)
            {
                new Task(() =>
                {
                    // Sleeps on a pool thread, not the UI thread.
                    System.Threading.Thread.Sleep(500);
                    if (selection == System.Threading.Volatile.Read(ref tabSelections))
                        isPageLoaded = true;
                }).Start();
            }
            else
                isPageLoaded = false;
        }

        /// <summary>
        /// Pops the current page's navigation stack only for the last tab, and only once its flag
        /// is set; the returned task is not awaited.
        /// </summary>
        public virtual void OnTabReSelected(int position)
        {
            RootPage rootPage = Element;
            if (position == Element.Children.Count - 1 && isPageLoaded)
            {
                rootPage.CurrentPage.Navigation.PopAsync();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;

                // Detaches the frame and bar first. Each child's native view is then removed from
                // its parent before its renderer is disposed.
                RemoveAllViews();

                foreach (Page child in Element.Children)
                {
                    var renderer = androidPlatform.GetRenderer(child);
                    if (renderer != null)
                    {
                        renderer.View.RemoveFromParent();
                        renderer.Dispose();
                    }

                    // Matches the subscription in AddPropertyChangedHandlersForPages.
                    child.PropertyChanged -= OnPagePropertyChanged;
                }

                if (_badges != null)
                {
                    _badges.Clear();
                    _badges = null;
                }
                    

                if (_bottomBar != null)
                {
                    // Clears the listener before disposing the bar, so it can no longer call back
                    // into this renderer.
                    _bottomBar.SetOnTabClickListener(null);
                    _bottomBar.Dispose();
                    _bottomBar = null;
                }

                if (_frameLayout != null)
                {
                    _frameLayout.Dispose();
                    _frameLayout = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Forwards window attachment and detachment as page Appearing and Disappearing.
            _pageController.SendAppearing();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            _pageController.SendDisappearing();
        }

        /// <summary>
        /// The bar, which holds the frame with the current page, fills the renderer. The frame's area
        /// above the tabs becomes the page's Forms bounds, which base.OnLayout then applies to the
        /// page's native view.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int width = r - l;
            int height = b - t;
            _bottomBar.Measure(MakeMeasureSpec(width, MeasureSpecMode.Exactly), MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            _bottomBar.Layout(0, 0, width, height);
            // FromPixels turns pixels into Forms units. On a screen with density 3, a width of
            // 1080 px becomes 360.
            Element.ContainerArea = new Rectangle(0, 0, Context.FromPixels(width), Context.FromPixels(_frameLayout.Height));
            base.OnLayout(changed, l, t, r, b);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<RootPage> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                RootPage rootPage = e.NewElement;
                // The bar and frame are built only on the first element. Later elements just
                // switch content below.
                if (_bottomBar == null)
                {
                    _pageController = beltenix.Droid.Helpers.TabbedPage.PageController.Create(rootPage);

                    _frameLayout = new FrameLayout(Context)
                    {
                        LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent, GravityFlags.Fill),
                        
                    };

                    // Attach places the frame inside the bar. This is why OnLayout measures and
                    // lays out only the bar.
                    AddView(_frameLayout, 0);
                    _bottomBar = BottomBar.Attach(_frameLayout, null);
                    _bottomBar.NoTabletGoodness();
                    _bottomBar.UseFixedMode();

                    
                    _bottomBar.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    _bottomBar.SetOnTabClickListener(this);

                    // Tabs must exist before badges are attached to them. The color updaters
                    // return early while the bar is null, so they must run after it is built.
                    UpdateTabs();
                    UpdateBarBackgroundColor();
                    UpdateBarTextColor();

                    // Requires at least one child page.
                    Element.CurrentPage = Element.Children[0];
                }

                // Shows the current page for a new element too, including when the bar already
                // exists.
                if (rootPage.CurrentPage != null)
                {
                    SwitchContent(rootPage.CurrentPage);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(TabbedPage.CurrentPage))
                UpdateSelectedTabIndex(Element.CurrentPage);
            else if (e.PropertyName == NavigationPage.BarBackgroundColorProperty.PropertyName)
                UpdateBarBackgroundColor();
            else if (e.PropertyName == NavigationPage.BarTextColorProperty.PropertyName)
                UpdateBarTextColor();
        }

        protected virtual void SwitchContent(Page view)
        {
            // Hides the keyboard and empties the frame before adding the new view; a null page
            // leaves the frame empty.
            Context.HideKeyboard(this);
            _frameLayout.RemoveAllViews();
            if (view == null)
                return;

            // Creates and stores a renderer only the first time a page is shown. Later switches
            // reuse the same native view.
            if (androidPlatform.GetRenderer(view) == null)
                androidPlatform.SetRenderer(view, androidPlatform.CreateRendererWithContext(view, Context));

            _frameLayout.AddView(androidPlatform.GetRenderer(view).View);
        }

        private void UpdateSelectedTabIndex(Page page)
        {
            // The page's index in Children becomes the tab position.
            int currentPageIndex = Element.Children.IndexOf(page);
            _bottomBar.SelectTabAtPosition(currentPageIndex, true);
            SwitchContent(page);
        }

        private void UpdateBarBackgroundColor()
        {
            if (_disposed || _bottomBar == null) return;

            _bottomBar.SetBackgroundColor(Element.BarBackgroundColor.ToAndroid());
        }

        private void UpdateBarTextColor()
        {
            if (_disposed || _bottomBar == null) return;
        
            // Sets a fixed text appearance resource, centered vertical gravity and a black active
            // tab color.
            _bottomBar.SetTextAppearance(2131362340);
            _bottomBar.SetVerticalGravity(GravityFlags.Center);

            var color = Color.Black;
            _bottomBar.SetActiveTabColor(color.ToAndroid());
        }

        private void UpdateTabs()
        {
            SetTabItems();
            SetTabBadges();
            AddPropertyChangedHandlersForPages();
        }

        private void SetTabItems()
        {
            // Each tab gets a drawable resource id looked up from the page's Icon, plus the page's
            // Title.
            BottomBarTab[] items = Element.Children.Select(page =>
                new BottomBarTab(beltenix.Droid.Helpers.TabbedPage.ResourceManagerEx.IdFromTitle(page.Icon, ResourceManager.DrawableClass), page.Title)
                       ).ToArray();

            // With no children, SetItems is not called.
            if (items.Length > 0)
                _bottomBar.SetItems(items);
        }

        private void SetTabBadges()
        {
            // Starts from an empty dictionary, so only the current children get badges.
            _badges = new Dictionary<Page, BottomBarBadge>(Element.Children.Count);

            for (var i = 0; i < Element.Children.Count; i++)
            {
                Page page = Element.Children[i];
                CreateOrUpdateBadgeForPage(page);
            }
        }

        /// <summary>
        /// Example for a page at position 2: a count of 0 with no badge returns at once. A count of
        /// 3 creates and stores a badge, and a later 5 updates its Count. A later 0 removes the
        /// badge and its entry, so a new nonzero count builds a fresh one.
        /// </summary>
        private void CreateOrUpdateBadgeForPage(Page page)
        {
            int position = Element.Children.IndexOf(page);
            int badgeCount = page.GetBadgeCount();

            BottomBarBadge badge;

            if (_badges.ContainsKey(page))
            {
                badge = _badges[page];
            }
            else
            {
                if (badgeCount == 0)
                    return;

                var badgeColor = page.GetBadgeColor();
                badge = _bottomBar.MakeBadgeForTabAt(position, badgeColor.ToAndroid(), badgeCount);
                // The badge stays visible while its tab is selected and is shown again after
                // unselection.
                badge.TextSize = 9;
                badge.AutoHideWhenSelection = false;
                badge.AutoShowAfterUnSelection = true;

                _badges.Add(page, badge);
            }

            if (badgeCount == 0)
            {
                _bottomBar.RemoveBadgeAt(position);
                _badges.Remove(page);
            }
            else
                badge.Count = badgeCount;
        }

        private void AddPropertyChangedHandlersForPages()
        {
            foreach (Page page in Element.Children)
                page.PropertyChanged += OnPagePropertyChanged;
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only badge count changes are handled. The update is posted to the main thread
            // because it changes bar views.
            if (e.PropertyName == BottomBarPageExtensions.BadgeCountProperty.PropertyName)
            {
                Page page = (Page)sender;
                Device.BeginInvokeOnMainThread(() => CreateOrUpdateBadgeForPage(page));
            }
        }

    }
}
