/*
 * Shows localized error dialogs from anywhere in the app. Init must run first to subscribe a
 * handler that, for a key such as "Network", shows "NetworkTitle" and "NetworkMessage" with an OK
 * button on the main thread.
 */
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Localization;
using Xamarin.Essentials;

namespace LayersAppV3.Core.Helpers
{
    public static class ErrorManager
    {
        public static void Init(IDialogs dialogs, ITranslator translator)
        {
            NotifyError += async (string key) => await MainThread.InvokeOnMainThreadAsync(async () => { await dialogs.ShowDialog(translator.Get(key + "Title"), translator.Get(key + "Message"), null, "OK"); });
        }

        public static void NotifyErrorByTranslateKey(string translateKey)
        {
            NotifyError.Invoke(translateKey);
        }

        /// <summary>
        /// Starts with a no-op handler, so Invoke never meets null before Init; each Init call adds
        /// one more handler.
        /// </summary>
        private static event System.Action<string> NotifyError = new System.Action<string>((a) => { });
    }
}
