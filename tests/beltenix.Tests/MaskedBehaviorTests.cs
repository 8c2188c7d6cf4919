/*
 * Checks how MaskedBehavior lays digits typed into an Entry over the mask (380) XXX-XXX-XXX.
 */
using beltenix.Behaviors;
using Xamarin.Forms;
using Xunit;

namespace beltenix.Tests
{
    public class MaskedBehaviorTests
    {
        /// <summary>
        /// Digits past the last X and letters are dropped, and a trailing separator is trimmed. A
        /// lone prefix clears the field, and bare digits get the prefix added.
        /// </summary>
        [Theory]
        [InlineData("6", "(380) 6")]
        [InlineData("(380) 67", "(380) 67")]
        [InlineData("(380) 6712", "(380) 671-2")]
        [InlineData("(380) 671-234-5678", "(380) 671-234-567")]
        [InlineData("(380) 671-2a", "(380) 671-2")]
        [InlineData("(380) 671-", "(380) 671")]
        [InlineData("(380) ", "")]
        [InlineData("931112247", "(380) 931-112-247")]
        public void LaysTypedDigitsOverTheMask(string typed, string expected)
        {
            var entry = new Entry();
            entry.Behaviors.Add(new MaskedBehavior { Mask = "(380) XXX-XXX-XXX" });

            entry.Text = typed;

            Assert.Equal(expected, entry.Text);
        }
    }
}
