using System;
using System.Collections.Generic;
using beltenix.Converters;
using Xamarin.Forms;
using Xunit;

namespace beltenix.Tests
{
    public class ConverterTests
    {
        [Theory]
        [InlineData(typeof(BoolToNetworkStatusConverter), true, false)]
        [InlineData(typeof(BoolToNetworkStatusConverter), false, true)]
        [InlineData(typeof(BoolInversionConverter), true, false)]
        [InlineData(typeof(BoolInversionConverter), false, true)]
        [InlineData(typeof(BoolToIntConverter), true, 1)]
        [InlineData(typeof(BoolToIntConverter), false, 0)]
        [InlineData(typeof(StringToBoolConverter), "RQ-1", true)]
        [InlineData(typeof(StringToBoolConverter), "", false)]
        [InlineData(typeof(StringToBoolConverter), null, false)]
        [InlineData(typeof(StaticResourceValueConverter), "recipient", true)]
        [InlineData(typeof(StaticResourceValueConverter), null, false)]
        [InlineData(typeof(StaticResourceInverseValueConverter), "recipient", false)]
        [InlineData(typeof(StaticResourceInverseValueConverter), null, true)]
        public void ConvertsValue(Type converterType, object value, object expected)
        {
            var converter = (IValueConverter)Activator.CreateInstance(converterType);

            Assert.Equal(expected, converter.Convert(value, typeof(object), null, null));
        }

        [Theory]
        [InlineData(new[] { "cargo" }, null, true)]
        [InlineData(new string[0], null, false)]
        [InlineData(null, null, false)]
        [InlineData(new string[0], true, true)]
        [InlineData(new[] { "cargo" }, true, false)]
        public void ListToBoolShowsNonEmptyListsAndInvertsOnTrue(string[] items, object parameter, bool expected)
        {
            var list = items == null ? null : new List<string>(items);

            Assert.Equal(expected, new ListToBoolConverter().Convert(list, typeof(bool), parameter, null));
        }

        [Theory]
        [InlineData("60FFC182-F005-4997-86DE-DEE542F13032", "ic_plain")]
        [InlineData("D2DC4F65-6715-435C-83E4-6BC13E06FFA2", "ic_train")]
        [InlineData("00000000-0000-0000-0000-000000000001", null)]
        [InlineData(null, null)]
        public void GuidToTransportKindIconNameReadsTransportKindIcons(string id, string expected)
        {
            object value = id == null ? null : (object)Guid.Parse(id);

            Assert.Equal(expected, new GuidToTransportKindIconName().Convert(value, typeof(ImageSource), null, null));
        }

        [Theory]
        [InlineData(0d, "")]
        [InlineData(12.5d, "12.5")]
        public void CalculatorValueShowsNumbersAndZeroAsEmpty(double value, string expected)
        {
            Assert.Equal(expected, new CalculatorValueConverter().Convert(value, typeof(string), null, null));
        }

        [Theory]
        [InlineData("12,5", 12.5)]
        [InlineData("12.5", 12.5)]
        [InlineData("", 0d)]
        [InlineData("abc", 0d)]
        public void CalculatorValueReadsTypedText(string text, double expected)
        {
            Assert.Equal(expected, new CalculatorValueConverter().ConvertBack(text, typeof(double), null, null));
        }
    }
}
