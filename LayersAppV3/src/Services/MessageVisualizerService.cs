namespace LayersAppV3.Services
{
    using System.Threading.Tasks;
    using LayersAppV3.Core.Mvvm.Interfaces;
    using Xamarin.Forms;

    /// <summary>
    /// Shows alerts, action sheets and prompts on the app's main page.
    /// </summary>
    public class MessageVisualizerService : IMessageVisualizerService
    {
        private static Page MainPage => Application.Current.MainPage;

        /// <summary>
        /// Without a cancel button the alert has one button, and closing it counts as ok.
        /// </summary>
        public async Task<bool> ShowMessage(string title, string message, string ok, string cancel = null)
        {
            if (cancel == null)
            {
                await MainPage.DisplayAlert(title, message, ok);
                return true;
            }
            return await MainPage.DisplayAlert(title, message, ok, cancel);
        }

        public Task<string> ShowActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => MainPage.DisplayActionSheet(title, cancel, destruction, buttons);

        public Task<string> ShowPrompt(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null)
            => MainPage.DisplayPromptAsync(title, message, accept, cancel, placeholder, maxLength, keyboard);
    }
}
