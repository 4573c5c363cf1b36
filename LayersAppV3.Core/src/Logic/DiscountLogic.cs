/*
 * Looks up and redeems discounts by id for the logged-in user. Both methods reject the call first
 * when the device is offline or the user is not logged in. They then pass the auth token and the
 * id as a string to the remote service. Specific HTTP status codes become LogicExceptions that
 * share the "CannotUseDiscount" title. Other ApiExceptions, and the NullReferenceExceptions raised
 * for empty responses, propagate unchanged to the caller.
 */
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Service;
using LayersDTO;
using SelneNor.Core.Auth;
using System;
using System.Net;
using System.Threading.Tasks;
using Refit;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace LayersAppV3.Core.Logic
{
    internal class DiscountLogic : BaseLogic, IDiscountLogic
    {
        private readonly IAuthManager _authManager;
        private readonly ISpacetimeService _service;
        private readonly IConnectivity _connectivity;
        private readonly ITranslator _translator;

        public DiscountLogic(IAuthManager authManager, ITranslator translator, IServiceDataContext context, IConnectivity connectivity) : base(translator)
        {
            _authManager = authManager;
            _connectivity = connectivity;
            _translator = translator;
            // The service instance is taken once from the context and reused by every call on this
            // object.
            _service = context.GetLayersService();
        }

        public async Task<DiscountDto> GetEligibleDiscountAsync(Guid discountId)
        {
            // Connectivity is checked before login, so a user who is both offline and logged out
            // sees NoInternet; the inner exception is null because no underlying error exists.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("NoInternet"), null, ResultCode.Other);

            if (!await _authManager.IsLoggedIn())
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("NotLoggedIn"), null, ResultCode.Other);

            // The token is fetched only after the login check has passed.
            var token = await _authManager.GetTokenAsync();

            try
            {
                // Guid.ToString() gives the default hyphenated 36-character form.
                var responseMessage = await _service.GetDiscount(token, discountId.ToString());

                // A null response and a null Result both throw here, and nothing in this method
                // catches it.
                var discountDto = responseMessage?.Result ?? throw new NullReferenceException();

                return discountDto;
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.PaymentRequired)
            {
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("DiscountRequirementsNotMet"), e, ResultCode.Other);
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.Gone)
            {
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("DiscountDoesNotExist"), e, ResultCode.Other);
            }
        }

        public async Task<DiscountDto> ExchangeAsync(Guid discountId)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("NoInternet"), null, ResultCode.Other);

            if (!await _authManager.IsLoggedIn())
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("NotLoggedIn"), null, ResultCode.Other);

            var token = await _authManager.GetTokenAsync();

            try
            {
                var result = await _service.Exchange(token, discountId.ToString());

                // Unlike GetEligibleDiscountAsync, only a null response throws; a response with a
                // null Result returns null.
                if (result == null)
                    throw new NullReferenceException("The exchange returned null. This is possibly not good.");

                return result.Result;
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.PaymentRequired)
            {
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("DiscountRequirementsNotMet"), e, ResultCode.Other);
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.PreconditionFailed)
            {
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("AlreadyUsedDiscount"), e, ResultCode.Other);
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.Gone)
            {
                throw new LogicException(_translator.Get("CannotUseDiscount"), _translator.Get("DiscountDoesNotExist"), e, ResultCode.Other);
            }
        }
    }
}
