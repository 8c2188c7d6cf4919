/*
 * Calls the value converters directly, with no page or harness, and so needs no phone collection.
 */
using System;
using System.Collections.Generic;
using beltenix.Converters;
using Xamarin.Forms;
using Xunit;

namespace beltenix.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// A non-empty list shows and an empty one hides, unless the parameter is true, which
        /// inverts the result.
        /// </summary>
        [Theory]
        [InlineData(new[] { "cargo" }, null, true)]
        [InlineData(new string[0], null, false)]
        [InlineData(new string[0], true, true)]
        public void ListToBoolShowsNonEmptyListsAndInvertsOnTrue(string[] items, object parameter, bool expected)
        {
            var list = new List<string>(items);

            Assert.Equal(expected, new ListToBoolConverter().Convert(list, typeof(bool), parameter, null));
        }

        /// <summary>
        /// A Guid with no icon of its own converts to null.
        /// </summary>
        [Theory]
        [InlineData("60FFC182-F005-4997-86DE-DEE542F13032", "ic_plain")]
        [InlineData("00000000-0000-0000-0000-000000000001", null)]
        public void GuidToTransportKindIconNameReadsTransportKindIcons(string id, string expected)
        {
            Assert.Equal(expected, new GuidToTransportKindIconName().Convert(Guid.Parse(id), typeof(ImageSource), null, null));
        }

        /// <summary>
        /// Zero shows as an empty field, and 12.5 prints with a point.
        /// </summary>
        [Theory]
        [InlineData(0d, "")]
        [InlineData(12.5d, "12.5")]
        public void CalculatorValueShowsNumbersAndZeroAsEmpty(double value, string expected)
        {
            Assert.Equal(expected, new CalculatorValueConverter().Convert(value, typeof(string), null, null));
        }

        /// <summary>
        /// ConvertBack accepts a comma as the decimal separator and turns text it cannot read into
        /// 0.
        /// </summary>
        [Theory]
        [InlineData("12,5", 12.5)]
        [InlineData("abc", 0d)]
        public void CalculatorValueReadsTypedText(string text, double expected)
        {
            Assert.Equal(expected, new CalculatorValueConverter().ConvertBack(text, typeof(double), null, null));
        }
    }
}
