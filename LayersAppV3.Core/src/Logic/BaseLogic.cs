/*
 * Wraps remote calls made by derived logic classes so that failures reach the caller as a
 * LogicException with a localized title and message. Before each call it checks network access
 * through an IConnectivity taken from the CoreInit container. On an ApiException it tries to read
 * the error body as a ResponseMessage<T> for server-provided text. Any other exception is reported
 * to App Center Crashes and replaced with generic translated text.
 */
using LayersDTO;
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using Unity;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace LayersAppV3.Core.Logic
{
    public class BaseLogic
    {
        private readonly ITranslator _translator;
        private readonly IConnectivity _connectivity;

        /// <summary>
        /// Connectivity is resolved from the shared container, not injected, so CoreInit.Container
        /// must be set up before any derived logic is constructed.
        /// </summary>
        protected BaseLogic(ITranslator translator)
        {
            _translator = translator;

            _connectivity = CoreInit.Container.Resolve<IConnectivity>();
        }

        protected async Task<T> PerformServiceCall<T>(Func<Task<T>> serviceCall, string title = null, string message = null) where T : class
        {
            // Runs before the try, so its LogicException reaches the caller as is instead of being
            // rewrapped by the general catch below.
            EnsureInternetConnection();
            
            try
            {
                return await serviceCall();
            }
            catch (ApiException apiException)
            {
                // Null when the error body is not valid JSON, so the fallbacks below apply.
                var exceptionContent = await TryGetApiExceptionContent<T>(apiException);

                // Caller text beats server text, which beats the translated default; e.g. title
                // null and a server Title "X" gives "X".
                string exceptionTitle = title ?? exceptionContent?.Title ?? _translator.Get("SomethingWentWrongTitle");
                string exceptionMessage = message ?? exceptionContent?.Message ?? _translator.Get("SomethingWentWrongMessage");

                throw new LogicException(exceptionTitle, exceptionMessage, apiException, ResultCode.Other);
            }
            catch (Exception exception)
            {
                // Only unexpected exceptions are tracked here; ApiExceptions are rethrown without
                // a crash report.
                Crashes.TrackError(exception);

                throw new LogicException(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), exception, ResultCode.Other);
            }
        }

        private static async Task<ResponseMessage<T>> TryGetApiExceptionContent<T>(ApiException exception) where T : class
        {
            try
            {
                return await exception.GetContentAsAsync<ResponseMessage<T>>();
            }
            catch (JsonReaderException jsonReaderException)
            {
                Crashes.TrackError(jsonReaderException);

                return null;
            }
        }

        private void EnsureInternetConnection()
        {
            // Any access level other than full Internet, including constrained access, counts as
            // offline.
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
                return;
            
            var exception = new Exception("The user is not connected to the internet");
            throw new LogicException(_translator.Get("SomethingWentWrongTitle"), _translator.Get("NoInternet"), exception, ResultCode.Other);
        }
    }
}
