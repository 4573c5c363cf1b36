using System.Threading.Tasks;
using LayersAppV3.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.Dialogs
{
    /// <summary>
    /// Shows alerts, action sheets and prompts on the page on screen, from the main thread.
    /// </summary>
    public class Dialogs : IDialogs
    {
        /// <summary>
        /// Without a cancel text the alert has only the accept button, and answers true.
        /// </summary>
        public Task<bool> ShowDialog(string title, string message, string cancel = null, string accept = "OK")
        {
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var page = ViewModelNavigation.CurrentPage();
                if (cancel == null)
                {
                    await page.DisplayAlert(title, message, accept);
                    return true;
                }

                return await page.DisplayAlert(title, message, accept, cancel);
            });
        }

        public Task<string> ShowActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
                ViewModelNavigation.CurrentPage().DisplayActionSheet(title, cancel, destruction, buttons));
        }

        public Task<string> ShowPrompt(string title, string message, string accept = "OK",
            string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, Keyboard keyboard = null)
        {
            return MainThread.InvokeOnMainThreadAsync(() =>
                ViewModelNavigation.CurrentPage().DisplayPromptAsync(title, message, accept, cancel, placeholder, maxLength, keyboard));
        }
    }
}
