using System.Threading.Tasks;

using Xamarin.Forms;

namespace LayersAppV3.Core.Dialogs
{
    public interface IDialogs
    {
        /// <summary>
        /// Returns true when the accept button is chosen; cancel is optional.
        /// </summary>
        Task<bool> ShowDialog(string title, string message, string cancel = null, string accept = "OK");

        Task<string> ShowActionSheet(string title,
            string cancel, string destruction, params string[] buttons);

        /// <summary>
        /// A maxLength of -1 means no length limit; a null keyboard uses the default.
        /// </summary>
        Task<string> ShowPrompt(string title, string message, string accept = "OK",
            string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, Keyboard keyboard = null);
    }
}
