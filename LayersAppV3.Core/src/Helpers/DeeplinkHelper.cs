/*
 * Turns incoming deep links into app actions. A discount link or layer share link becomes a page
 * built from a container-resolved view model, a location link joins a POI availability session,
 * and a profile link fetches that profile's layers. The layer and profile paths poll until the
 * shared layers view model has loaded its search list. Every method resolves from
 * CoreInit.Container, so CoreInit must be constructed first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using LayersDTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.Helpers
{
    public class DeeplinkHelper
    {
        
        public Page GetDiscountLinkPage(string id, Func<Task> popToRootMethod)
        {            
            // Guid.Parse throws on a malformed id before any analytics event is sent.
            Guid discountId = Guid.Parse(id);
            Analytics.TrackEvent("Open discount link", new Dictionary<string, string>
            {
                {"Id", id }
            });

            var vm = (DiscountDetailViewModel)CoreInit.Container.Resolve(typeof(DiscountDetailViewModel));
            vm.PopToRoot = popToRootMethod;
            vm.DiscountId = discountId;
            var discountPage = ViewFactory.Instance.CreatePage(vm);
            
            // The discount page is returned wrapped in a new NavigationPage, whereas the layer
            // link returns its page bare.
            var page = new NavigationPage(discountPage);
            return page;
        }

        public async Task<Page> GetLayerLinkPageAsync(string id)
        {
            Analytics.TrackEvent("Open share link", new Dictionary<string, string>
            {
                {"Id", id }
            });

            var vm = (LayerDetailViewModel)CoreInit.Container.Resolve(typeof(LayerDetailViewModel));
           
            // The layer is a stub holding only the id taken from the link.
            vm.Layer = new Layer
            {
                Id = id
            };

            var newPage = ViewFactory.Instance.CreatePage(vm);
            
            try
            {
                // A timeout is reported with the layer id and then swallowed, so the page is still
                // returned after roughly five seconds at most.
                await WaitForSearchResultsAsync();
            }
            catch (TimeoutException e)
            {
                var additional = new Dictionary<string, string>
                {
                    { "LayerId", id },
                };
                Crashes.TrackError(e, additional);
            }
            
            return newPage;
        }

        public async Task JoinLocationLinkAsync(string id)
        {
            var logic = (PoiAvailabilityLogic)CoreInit.Container.Resolve(typeof(PoiAvailabilityLogic));
            
            var session = (await logic.JoinSession(id));

            // A null session becomes a LogicException with a localized title and message.
            if (session == null)
            {
                var translator = (ITranslator)CoreInit.Container.Resolve(typeof(ITranslator));
                throw new LogicException(translator.Get("SomethingWentWrongTitle"), translator.Get("JoinQrErrorMsg"), null, ResultCode.Other);
            }
        }

        private static async Task WaitForSearchResultsAsync()
        {
            var totalWait = 0;
            const int delay = 100;
            
            //Set maximum tolerance in milliseconds
            var maxPermittableWaitTime = 5000;
            
            // Polls every 100 ms until the shared layers view model, its search list control and
            // its layer list all exist. Once 50 polls (5000 ms) have passed, a TimeoutException is
            // thrown.
            while (CoreInit.LayersViewModelInstance?.SearchListControl?.Layers == null)
            {
                await Task.Delay(delay);
                totalWait += delay;
                if (totalWait >= maxPermittableWaitTime)
                    throw new TimeoutException("This janky piece of code had to wait way too long to actually be able to do something");
            }
        }

        public async Task<IEnumerable<Layer>> GetLayersForProfileAsync(string profileId)
        {
            var layerLogic = (ILayersLogic)CoreInit.Container.Resolve(typeof(ILayersLogic));   
            var layers = await layerLogic.GetLayersForProfile(profileId);
            // Unlike the layer link path, the layers are fetched before waiting, and a timeout
            // here is not caught but propagates to the caller.
            await WaitForSearchResultsAsync();         
            return layers;
        }
    }
}
