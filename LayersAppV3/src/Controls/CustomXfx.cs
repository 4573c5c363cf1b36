/*
 * An XfxEntry that keeps its text within MaxCharLength by trimming the end.
 */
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
            var entry = sender as XfxEntry;
            // Zero or less means no cap.
            if (MaxCharLength > 0)
            {
                if (entry.Text != null && entry.Text.Length > MaxCharLength)
                {
                    string overrideText = entry.Text;
                    // Drops the final character, not necessarily the typed one; setting Text
                    // raises TextChanged again, so a paste over the cap shrinks one character per
                    // pass.
                    var trimmedText = overrideText.Remove(overrideText.Length - 1);
                    entry.Text = trimmedText;
                    return;
                }
            }
        }
    }
}
