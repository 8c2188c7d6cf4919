/*
 * Wraps a view in a content view with a badge whose colors, font size and position are bindable
 * properties, and whose text comes from Value. The inner view is cached in a private field, either
 * by the ContentProperty change callback or by the Content setter. The constructor pushes that
 * cached view into the base content only after InitializeComponent has run, so those two steps
 * must stay in that order. Setting Value stores the text and shows the badge background only while
 * the text is non-null.
 */
using Xamarin.Forms;

namespace beltenix.Controls.BadgeView
{
	public partial class BadgeView : ContentView
	{
		/// <summary>
		/// Cached inner view; the Content getter returns this field, not base.Content.
		/// </summary>
		private Xamarin.Forms.View view;
		private string value;
		private bool remainSquare;

		public BadgeView()
		{
			InitializeComponent();
			// The XAML sets the badge through ContentProperty, which only caches it.
			base.Content = view;
		}

		public static readonly BindableProperty BadgeColorProperty =
			BindableProperty.Create(nameof(BadgeColor), typeof(Xamarin.Forms.Color), typeof(BadgeView), Color.FromHex("#FF0000"));
		public static readonly BindableProperty BadgeTextColorProperty =
			BindableProperty.Create(nameof(BadgeTextColor), typeof(Xamarin.Forms.Color), typeof(BadgeView), Color.FromHex("#FFFFFF"));
		public static readonly BindableProperty BadgeFontSizeProperty =
			BindableProperty.Create(nameof(BadgeFontSize), typeof(double), typeof(BadgeView), 12.0);
		public static readonly BindableProperty BadgePositionProperty =
			BindableProperty.Create(nameof(BadgePosition), typeof(Position), typeof(BadgeView), Position.TopRight);
		/// <summary>
		/// The change callback only stores the new view in the field and leaves base.Content alone,
		/// so a value set after construction is not shown until the Content setter runs.
		/// </summary>
		public static readonly BindableProperty ContentProperty =
			BindableProperty.Create(nameof(ContentProperty), typeof(Xamarin.Forms.View), typeof(BadgeView), defaultValue: null, propertyChanged: (BindableObject bindable, object oldValue, object newValue) => { ((BadgeView)bindable).view = (Xamarin.Forms.View)newValue; });

		public Xamarin.Forms.Color BadgeColor
		{
			get { return (Xamarin.Forms.Color)GetValue(BadgeColorProperty); }
			set { SetValue(BadgeColorProperty, value); }
		}

		public Xamarin.Forms.Color BadgeTextColor
		{
			get { return (Xamarin.Forms.Color)GetValue(BadgeTextColorProperty); }
			set { SetValue(BadgeTextColorProperty, value); }
		}

		public double BadgeFontSize
		{
			get { return (double)GetValue(BadgeFontSizeProperty); }
			set { SetValue(BadgeFontSizeProperty, value); }
		}

		public Position BadgePosition
		{
			get { return (Position)GetValue(BadgePositionProperty); }
			set { SetValue(BadgePositionProperty, value); }
		}

		public new Xamarin.Forms.View Content
		{
			get
			{
				return view;
			}
			set
			{
				view = value;
				base.Content = value;
			}
		}

		public string Value
		{
			get { return value; }
			set 
			{
				this.value = value;
				// Only null is tested, so an empty string still shows the badge background, just
				// with no text.
				if (value != null)
				{
					b_Background.IsVisible = true;
				}
				else
				{
					b_Background.IsVisible = false;
				}
				this.lb_badgeText.Text = this.value;
			}
		}
	}
}
