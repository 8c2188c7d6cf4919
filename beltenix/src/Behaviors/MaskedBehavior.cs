using System.Text;
using Xamarin.Forms;

namespace beltenix.Behaviors
{
    /// <summary>
    /// Lays the digits typed into an entry over Mask, where each X takes one digit and every
    /// other character is written as it stands: with "(380) XXX-XXX-XXX", typing 671 gives
    /// "(380) 671". Digits past the last X are dropped, and deleting the last digit empties the
    /// entry.
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(entry.Text))
                return;

            var text = Format(entry.Text);
            if (text != entry.Text)
                entry.Text = text;
        }

        private string Format(string text)
        {
            // The typed digits: every digit but, in text already laid over the mask, the mask's own
            // ones standing in their places.
            var laidOver = Mask[0] != 'X' && text[0] == Mask[0];
            var digits = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                if (char.IsDigit(text[i]) && !(laidOver && i < Mask.Length && Mask[i] != 'X' && Mask[i] == text[i]))
                    digits.Append(text[i]);
            }

            var result = new StringBuilder();
            var next = 0;
            for (var i = 0; i < Mask.Length && next < digits.Length; i++)
                result.Append(Mask[i] == 'X' ? digits[next++] : Mask[i]);
            return result.ToString();
        }
    }
}
