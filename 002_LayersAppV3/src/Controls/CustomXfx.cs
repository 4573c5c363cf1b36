using Xamarin.Forms;
using Xfx;

namespace LayersAppV3.Controls
{
    public class CustomXfx : XfxEntry
    {
        public CustomXfx() : base()
        {
            this.TextChanged += OnTextChanged;
        }
        public int MaxCharLength { get; set; }
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var oldNumDec = sender as XfxEntry;
            // A value of zero or less disables the limit.
            if (MaxCharLength > 0)
            {
                if (oldNumDec.Text != null && oldNumDec.Text.Length > MaxCharLength)
                {
                    string overrideText = oldNumDec.Text;
                    // Drops the last character. Setting Text raises this handler again, so 13
                    // characters against a limit of 10 get trimmed three times.
                    var trimedText = overrideText.Remove(overrideText.Length - 1);
                    oldNumDec.Text = trimedText;
                    return;
                }
            }
        }
    }
}
