/*
 * Contract for user dialogs: a message answered with a bool, an action sheet returning the chosen
 * button text, and a text prompt.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IMessageVisualizerService
    {
        Task<bool> ShowMessage(string title, string message, string ok, string cancel = null);
        Task<string> ShowActionSheet(string title, string cancel, string destruction, params string[] buttons);
        /// <summary>
        /// The defaults match Xamarin.Forms DisplayPromptAsync, where a maxLength of -1 sets no
        /// limit.
        /// </summary>
        Task<string> ShowPrompt(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null);
    }
}
