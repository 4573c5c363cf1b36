/*
 * Builds a screen view model that hosts a layer search list and a map control, and preloads sample
 * data for AR help, an open-question template, a required object and an inventory transaction. The
 * constructor wires both child models to the injected services. However, it gives each child its
 * own new MapSharedBindable and LayerSearchModel instead of the injected instances, so the two
 * children share no map or search state through those objects. SomeCommand runs DoSomething,
 * AddTest queues two inventory items, and OnAppearing sets the show-button AR help state before
 * deferring to the base class.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.ViewModels.MapSubModels;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using SelneNor.Core.Auth;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using System.Collections.Generic;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models.CollectionObjects;
using LayersAppV3.Core.Controls;
using Refit;

namespace LayersAppV3.Core.ViewModels
{
    public class LayersAppV3ViewModel : BaseViewModel
    {
        private ArHelp _arHelpType;
        private ArOpenQuestionTemplateViewModel _arOpenQuestionViewModel;
        private RequiredObject _requiredObject;
        private InventoryTransactionViewModel _inventoryTransactionViewModel;

        public AsyncDelegateCommand SomeCommand { get; set; }
        public LayerSearchListControlModel SearchListControl { get; set; }
        public MapControlModel MapControlModel { get; set; }

        public ArHelp ArHelpType
        {
            get => _arHelpType;
            set => SetPropertyValue(ref this._arHelpType, value);
        }
        /// <summary>
        /// A new Command is created on every read. Its parameter becomes ArHelpType, which raises a
        /// change notification through SetPropertyValue.
        /// </summary>
        public Command<ArHelp> ArHelpCommand => new Command<ArHelp>(c => { ArHelpType = c; });

        public ArOpenQuestionTemplateViewModel ArOpenQuestionViewModel
        {
            get => _arOpenQuestionViewModel;
            set => SetPropertyValue(ref this._arOpenQuestionViewModel, value);
        }

        public RequiredObject RequiredObject 
        { 
            get => _requiredObject;
            set => SetPropertyValue(ref this._requiredObject, value);
        }

        public InventoryTransactionViewModel InventoryTransactionViewModel 
        { 
            get => _inventoryTransactionViewModel;
            set => SetPropertyValue(ref this._inventoryTransactionViewModel, value);
        }

        public Command AddTest { get; set; }

        public LayersAppV3ViewModel(
            IAuthManager authManager,
            IAppSettings settings,
            ITranslator translator,
            IDialogs dialogs,
            IServiceDataContext context,
            ILocalDataContext localDataContext,
            IGeolocator geolocator,
            IPermissions permissions,
            IConnectivity connectivity,
            MapSharedBindable mapSharedBindable,
            LayerSearchModel layerSearchModel,
            IPoiAvailabilityLogic poiAvailabilityLogic,
            IAnswerLogic answerLogic,
            IOfflineLogic offlineLogic,
            IDiscountLogic discountLogic)
        {
            // Created before the search list because the search list receives it in its
            // constructor.
            SomeCommand = new AsyncDelegateCommand(DoSomething);

            // The same SomeCommand instance fills two command parameters of the search list.
            SearchListControl = new LayerSearchListControlModel(authManager,settings,translator,dialogs,context,localDataContext,geolocator,permissions,connectivity, new MapSharedBindable(), new LayerSearchModel(),SomeCommand,SomeCommand, offlineLogic, discountLogic);

            // DoNothing fills the map's callback parameter, and two further arguments are passed
            // as null.
            MapControlModel = new MapControlModel(permissions, translator, dialogs, localDataContext, context, settings, new MapSharedBindable(), DoNothing, new LayerSearchModel(), null, null, poiAvailabilityLogic, answerLogic, offlineLogic, authManager);

            // Layer rows in this map control get a fixed width of 250.
            MapControlModel.WidthOfLayerRow = 250;
            // A sample question built on an empty BaseTemplate, with three accepted answers that
            // differ only in form.
            ArOpenQuestionViewModel = new ArOpenQuestionTemplateViewModel(new LayersDTO.Templating.BaseTemplate())
            {
                Question = "Wat is 1 + 1",
                Answers = new List<string> { "2", "Twee", "twee" }
            };

            // A sample required object that gets a new Guid each time this view model is built,
            // with three items still to be found.
            RequiredObject = new RequiredObject
            {
                Name = "Hoed",
                Id = Guid.NewGuid(),
                QuantityNotFoundYet = 3,
                FindOtherItemsInThisPoi = true,
                ImageUrl = "https://pngimg.com/uploads/magic_hat/magic_hat_PNG76.png"
            };

            AddTest = new Xamarin.Forms.Command(AddInventory);
            InventoryTransactionViewModel = new InventoryTransactionViewModel();
        }

        /// <summary>
        /// Queues one item with Quantity -1 and one with Quantity 90, the second without a Name.
        /// Each gets a new Guid, so repeated taps add distinct items.
        /// </summary>
        private void AddInventory()
        {
            InventoryTransactionViewModel.AddItemToInventoryQueue(new InventoryItem
            {
                Id = Guid.NewGuid(),
                ImageUrl = "https://pngimg.com/uploads/magic_hat/magic_hat_PNG76.png",
                Quantity = -1,
                Name = "Hat"
            });
            InventoryTransactionViewModel.AddItemToInventoryQueue(new InventoryItem
            {
                Id = Guid.NewGuid(),
                ImageUrl = "coin.png",
                Quantity = 90,
            });
        }

        public override Task OnAppearing()
        {
            // Set on every appearance, so a help state chosen through ArHelpCommand is replaced
            // after leaving and returning to the page.
            ArHelpType = ArHelp.ShowButton;

            return base.OnAppearing();
        }

        /// <summary>
        /// An empty callback handed to MapControlModel.
        /// </summary>
        private void DoNothing()
        {

        }

        /// <summary>
        /// Awaited by SomeCommand. With an empty body, the command completes as soon as it starts.
        /// </summary>
        public async Task DoSomething()
        {
        }
    }
}
