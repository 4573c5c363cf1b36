using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Crashes;
using SelneNor.Core.Auth;
using Unity;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.PersonalPoi
{
    /// <summary>
    /// The user's personal messages in three groups: new, read and sent. A tapped message opens
    /// the messages map, which shares the three lists and reports back when it marks one read.
    /// </summary>
    public class InboxPersonalPoiViewModel : BaseViewModel
    {
        private readonly IPersonalPoiLogic _personalPoiLogic;
        private readonly IAuthManager _authManager;
        private readonly IDialogs _dialogs;
        private readonly ITranslator _translator;

        private List<LayersDTO.PersonalPoi> _newMessages = new List<LayersDTO.PersonalPoi>();
        private List<LayersDTO.PersonalPoi> _readMessages = new List<LayersDTO.PersonalPoi>();
        private readonly ObservableRangeCollection<LayersDTO.PersonalPoi> _sentMessages = new ObservableRangeCollection<LayersDTO.PersonalPoi>();

        public ObservableRangeCollection<PersonalPoiGrouping> Messages { get; } = new ObservableRangeCollection<PersonalPoiGrouping>();

        public IAsyncDelegateCommand<LayersDTO.PersonalPoi> MessageTappedCommand { get; }

        public InboxPersonalPoiViewModel(IPersonalPoiLogic personalPoiLogic, IAuthManager authManager, IDialogs dialogs, ITranslator translator)
        {
            _personalPoiLogic = personalPoiLogic;
            _authManager = authManager;
            _dialogs = dialogs;
            _translator = translator;

            MessageTappedCommand = new AsyncDelegateCommand<LayersDTO.PersonalPoi>(OpenMessage);
        }

        /// <summary>
        /// Messages need an account: without one the user is sent to the profile tab to log in.
        /// </summary>
        public override async Task OnAppearing()
        {
            if (!await _authManager.IsLoggedIn())
            {
                await _dialogs.ShowDialog(_translator.Get("LoginFirst"), _translator.Get("NotLoggedInPersonalMessage"), null, "OK");
                await Navigation.PopAsync();
                MessagingCenter.Send(this, "ProfileTab");
                return;
            }

            IsBusy = true;
            try
            {
                var received = (await _personalPoiLogic.GetPersonalPois()).ToList();
                _newMessages = received.Where(m => !m.Opened).ToList();
                _readMessages = received.Where(m => m.Opened).ToList();
                _sentMessages.ReplaceRange(await _personalPoiLogic.GetPersonalPoisComposed());
                GroupMessages();
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void GroupMessages()
        {
            Messages.ReplaceRange(new[]
                {
                    Group(_translator.Get("NewMessages"), _newMessages),
                    Group(_translator.Get("ReadMessages"), _readMessages),
                    Group(_translator.Get("SentMessages"), _sentMessages)
                }
                .Where(g => g.Any()));
        }

        /// <summary>
        /// Newest first; the first row of a group draws no separator above it.
        /// </summary>
        private static PersonalPoiGrouping Group(string headerName, IEnumerable<LayersDTO.PersonalPoi> messages)
        {
            var group = new PersonalPoiGrouping { HeaderName = headerName };
            group.AddRange(messages.OrderByDescending(m => m.DateFrom));
            group.ForEach(m => m.FirstItem = m == group.First());
            return group;
        }

        /// <summary>
        /// The map opens filtered on the tapped message's kind.
        /// </summary>
        private async Task OpenMessage(LayersDTO.PersonalPoi message)
        {
            if (IsBusy || message == null)
                return;

            IsBusy = true;
            try
            {
                var vm = CoreInit.Container.Resolve<PersonalPoiMapViewModel>();
                var kind = _sentMessages.Contains(message) ? MessagePoiType.Sent
                    : _newMessages.Contains(message) ? MessagePoiType.NewMessage
                    : MessagePoiType.Read;
                // The filter and the page (whose picker sets the filter again) come before the
                // messages: the map then still has no pins when it appears, so its OnAppearing
                // builds them and starts following the position.
                vm.SelectedMessageOption = vm.MessageOptions.First(o => o.MessagePoiType == kind);
                var page = ViewFactory.Instance.CreatePage(vm);
                vm.UnReadMessages = _newMessages;
                vm.ReadMessages = _readMessages;
                vm.ComposedMessages = _sentMessages;
                vm.RefreshCallBack = (sender, args) => GroupMessages();

                await Navigation.PushModalAsync(page);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
