using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A date picker bound through NullableDate: it shows nothing while NullableDate is null and
    /// sets it to the date the user picks.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        private const string EmptyFormat = " ";

        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((NullableDatePicker)bindable).OnNullableDateChanged());

        private string dateFormat = "d";

        public NullableDatePicker()
        {
            Format = EmptyFormat;
            // Picking the date already shown changes nothing, so closing the picker takes it too.
            Unfocused += (sender, e) => NullableDate = Date;
        }

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == DateProperty.PropertyName)
                NullableDate = Date;
            else if (propertyName == FormatProperty.PropertyName && Format != EmptyFormat)
            {
                dateFormat = Format;
                UpdateFormat();
            }
        }

        private void OnNullableDateChanged()
        {
            if (NullableDate.HasValue)
                Date = NullableDate.Value;
            UpdateFormat();
        }

        private void UpdateFormat()
        {
            Format = NullableDate.HasValue ? dateFormat : EmptyFormat;
        }
    }
}
