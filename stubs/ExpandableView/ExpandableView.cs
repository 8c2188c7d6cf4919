// Stands in for ExpandableView: a primary view whose tap shows or hides a secondary view, raising StatusChanged.
using System;
using Xamarin.Forms;

namespace Expandable
{
    /// <summary>
    /// Shows PrimaryView and, while IsExpanded is true, SecondaryView under it; a tap on
    /// TouchHandlerView, or else on PrimaryView, flips IsExpanded. A change to any of the three
    /// view properties rebuilds the children and moves the single tap recognizer to the new target.
    /// On each flip, the secondary view fades in or out over the set length. On the first expand it
    /// is built from SecondaryViewTemplate if unset. StatusChanged fires before and after the fade,
    /// and a flip mid-fade skips the closing steps.
    /// </summary>
    public enum ExpandStatus
    {
        Expanding,
        Expanded,
        Collapsing,
        Collapsed
    }

    public enum TapAnimationType
    {
        None
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(ExpandStatus status)
        {
            Status = status;
        }

        public ExpandStatus Status { get; }
    }

    public class ExpandableView : StackLayout
    {
        public static readonly BindableProperty PrimaryViewProperty =
            BindableProperty.Create(nameof(PrimaryView), typeof(View), typeof(ExpandableView), propertyChanged: OnViewChanged);

        public static readonly BindableProperty SecondaryViewProperty =
            BindableProperty.Create(nameof(SecondaryView), typeof(View), typeof(ExpandableView), propertyChanged: OnViewChanged);

        public static readonly BindableProperty SecondaryViewTemplateProperty =
            BindableProperty.Create(nameof(SecondaryViewTemplate), typeof(DataTemplate), typeof(ExpandableView));

        public static readonly BindableProperty TouchHandlerViewProperty =
            BindableProperty.Create(nameof(TouchHandlerView), typeof(View), typeof(ExpandableView), propertyChanged: OnViewChanged);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(ExpandableView), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((ExpandableView)b).OnIsExpandedChanged());

        public static readonly BindableProperty ExpandAnimationLengthProperty =
            BindableProperty.Create(nameof(ExpandAnimationLength), typeof(uint), typeof(ExpandableView), 250u);

        public static readonly BindableProperty CollapseAnimationLengthProperty =
            BindableProperty.Create(nameof(CollapseAnimationLength), typeof(uint), typeof(ExpandableView), 250u);

        private readonly TapGestureRecognizer tap = new TapGestureRecognizer();
        private View tapTarget;

        public ExpandableView()
        {
            tap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public View PrimaryView
        {
            get => (View)GetValue(PrimaryViewProperty);
            set => SetValue(PrimaryViewProperty, value);
        }

        public View SecondaryView
        {
            get => (View)GetValue(SecondaryViewProperty);
            set => SetValue(SecondaryViewProperty, value);
        }

        public DataTemplate SecondaryViewTemplate
        {
            get => (DataTemplate)GetValue(SecondaryViewTemplateProperty);
            set => SetValue(SecondaryViewTemplateProperty, value);
        }

        public View TouchHandlerView
        {
            get => (View)GetValue(TouchHandlerViewProperty);
            set => SetValue(TouchHandlerViewProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public uint ExpandAnimationLength
        {
            get => (uint)GetValue(ExpandAnimationLengthProperty);
            set => SetValue(ExpandAnimationLengthProperty, value);
        }

        public uint CollapseAnimationLength
        {
            get => (uint)GetValue(CollapseAnimationLengthProperty);
            set => SetValue(CollapseAnimationLengthProperty, value);
        }

        public bool HasRippleEffect { get; set; }

        public TapAnimationType TapAnimationType { get; set; }

        protected static void OnViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ExpandableView)bindable;
            view.Children.Clear();
            if (view.PrimaryView != null)
                view.Children.Add(view.PrimaryView);
            if (view.SecondaryView != null)
            {
                view.SecondaryView.IsVisible = view.IsExpanded;
                view.Children.Add(view.SecondaryView);
            }
            var target = view.TouchHandlerView ?? view.PrimaryView;
            if (target == view.tapTarget)
                return;
            view.tapTarget?.GestureRecognizers.Remove(view.tap);
            view.tapTarget = target;
            target?.GestureRecognizers.Add(view.tap);
        }

        private async void OnIsExpandedChanged()
        {
            var expanding = IsExpanded;
            if (expanding && SecondaryView == null && SecondaryViewTemplate != null)
                SecondaryView = (View)SecondaryViewTemplate.CreateContent();
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(expanding ? ExpandStatus.Expanding : ExpandStatus.Collapsing));
            var view = SecondaryView;
            if (IsExpanded != expanding)
                return;
            if (view != null)
            {
                if (expanding)
                {
                    view.Opacity = 0;
                    view.IsVisible = true;
                }
                var length = expanding ? ExpandAnimationLength : CollapseAnimationLength;
                if (length > 0)
                    await view.FadeTo(expanding ? 1 : 0, length);
                if (IsExpanded != expanding)
                    return;
                view.IsVisible = expanding;
                view.Opacity = 1;
            }
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(expanding ? ExpandStatus.Expanded : ExpandStatus.Collapsed));
        }
    }
}
