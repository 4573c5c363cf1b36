// This class should contain all the methods that should happen after a QrCode has been successfully scanned or searched.

using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using LayersAppV3.Core.ViewModels.PopUps;
using LayersDTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode.Internal;
using SelneNor.Core.Auth;

namespace LayersAppV3.Core.Helpers
{
    /// <summary>
    /// Opens a full-screen QR scanner and routes each scanned code to a game, layer,
    /// location-sharing session, discount or account, then updates the shared layers view model
    /// held on CoreInit.
    /// </summary>
    public class QrCodeHelper
    {
        /// <summary>
        /// Static, so it is shared by every instance. It stops a second location-sharing join from
        /// starting while JoinSession is still pending, and the finally block below resets it.
        /// </summary>
        static bool _isloading;
        
        /// <summary>
        /// Checks the camera permission, pushes a modal ZXing scanner page with a custom overlay
        /// and attaches an OnScanResult handler. The method returns once the page is shown and the
        /// handler is attached; each scan is then handled later by the handler, on the main thread.
        /// </summary>
        public async Task<bool> ScanQr(
            IViewModelNavigation navigation,
            IAppSettings settings,
            AnswerLogic answerLogic,
            LayersLogic layersLogic,
            IDiscountLogic discountLogic,
            IDialogs dialogs,
            ITranslator translator,
            PoiAvailabilityLogic poiAvailabilityLogic,
            IAuthManager authManager,
            IPermissions permissions)
        {
            // When camera access is refused the scanner is never shown and the method returns
            // false.
            var permission = await PhotoHelper.CheckCameraPermission(dialogs, translator);
            if (!permission)
                return false;
            bool success = false;
            try
            {
                // The scanner is limited to QR codes on the back camera, with TryHarder set so the
                // decoder spends more effort per frame.
                var options = new MobileBarcodeScanningOptions
                {
                    AutoRotate = false,
                    UseFrontCameraIfAvailable = false,
                    TryHarder = true,
                    PossibleFormats = {BarcodeFormat.QR_CODE},
                };
                var customOverlay = ViewFactory.Instance.CreateView(new QrOverlayViewModel(navigation, translator));
                var QRScanner = new ZXingScannerPage(options, customOverlay);
                // The background follows the app's "Background" resource, so a change to that
                // resource also changes the scanner page.
                QRScanner.SetDynamicResource(VisualElement.BackgroundColorProperty, "Background");
                QRScanner.IsScanning = true;
                await navigation.PushModalAsync(QRScanner);
                
                // This local function closes the scanner modal; the discount view model receives
                // it as PopToRoot so that it can close the scanner later.
                async Task pop()
                {
                    await navigation.PopModalAsync();
                }

                // IsScanning acts as a gate: the first result turns it off, so further frames that
                // decode the same code are ignored until scanning is turned back on at the end of
                // the handler.
                QRScanner.OnScanResult += (scanResult) =>
                {
                    if (!QRScanner.IsScanning) return;
                    QRScanner.IsScanning = false;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Because of handling remote data, set these initial.
                        Layer layer = null;
                        // When the handler reaches its end with this still true, it shows the map.
                        // The discount and account branches set it to false because they open
                        // their own pages instead.
                        var _goToMap = true;
                        
                        try
                        {
                            // Absolute URLs are sorted by path keyword; any other text that is not
                            // blank is treated as a raw layer code.
                            if (Uri.IsWellFormedUriString(scanResult.Text, UriKind.Absolute))
                            {
                                var url = scanResult.Text;
                                // The id is the last path segment, so a link ending in
                                // "/Share/Game/AB12" gives "AB12".
                                var id = url.Split('/').Last();

                                if (url.Contains("Share/Game"))
                                {
                                    // A user who is not logged in gets a dialog. If it returns
                                    // true, the scanner closes and a "ProfileTab" message is sent,
                                    // ending handling of this scan; otherwise the game layer still
                                    // loads.
                                    if (!await authManager.IsLoggedIn())
                                    {
                                        var result = await dialogs.ShowDialog(translator.Get("SendAnswers"), translator.Get("LoginRequiredForGameMessage"), translator.Get("Next"), translator.Get("LogIn"));
                                        if (result)
                                        {
                                            await navigation.PopModalAsync();
                                            MessagingCenter.Send(this, "ProfileTab");
                                            return;
                                        }
                                    }
                                    
                                    layer = await layersLogic.DownloadLayerByCode(id);
                                    DependencyService.Get<IHapticFeedBack>().VibrateSelection();
                                    // A layer is inserted at the top of the search list only if no
                                    // entry has the same Id, so scanning the same code twice does
                                    // not add it twice.
                                    if (!CoreInit.LayersViewModelInstance.SearchListControl.Layers.Any(c => c.Id == layer.Id))
                                    {
                                        CoreInit.LayersViewModelInstance.SearchListControl.Layers.Insert(0, layer);
                                    }

                                    await CoreInit.LayersViewModelInstance.MapControlModel.InitLayer(layer);
                                    // For a game, the code is stored in settings and on the layer
                                    // and the question categories are loaded. For any other layer,
                                    // GameCode is set to "" so that an earlier game code is not
                                    // carried over.
                                    if (layer.IsGame)
                                    {
                                        settings.GameCode = id;
                                        layer.GameId = id;
                                        await answerLogic.SetPoiQuestionCategories(layer);
                                    }
                                    else
                                        settings.GameCode = "";
                                }
                                else if(url.ToLower().Contains("share/layer"))
                                {
                                    // Loads the layer by id through DownloadLayer rather than by
                                    // code, and unlike the game branch it does not set
                                    // layer.GameId.
                                    layer = await layersLogic.DownloadLayer(id);
                                    DependencyService.Get<IHapticFeedBack>().VibrateSelection();
                                    if (!CoreInit.LayersViewModelInstance.SearchListControl.Layers.Any(c => c.Id == layer.Id))
                                        CoreInit.LayersViewModelInstance.SearchListControl.Layers.Insert(0, layer);
                                    await CoreInit.LayersViewModelInstance.MapControlModel.InitLayer(layer);
                                    if (layer.IsGame)
                                    {
                                        settings.GameCode = id;
                                        await answerLogic.SetPoiQuestionCategories(layer);
                                    }
                                    else
                                        settings.GameCode = "";
                                }
                                else if (url.ToLower().Contains("share/mylocation"))
                                {
                                    // A scan that arrives while a join is still pending is dropped
                                    // here.
                                    if (_isloading)
                                        return;
                                    _isloading = true;
                                    try
                                    {
                                        // A null session shows the generic error dialog, and a
                                        // session shows the success dialog. Both return from the
                                        // handler, so the map step and the analytics event are
                                        // skipped for this scan.
                                        var session = await poiAvailabilityLogic.JoinSession(id);
                                        if (session == null)
                                        {
                                            _isloading = false;
                                            await dialogs.ShowDialog(translator.Get("SomethingWentWrongTitle"), translator.Get("SomethingWentWrongMessage"), null, "OK");
                                            return;
                                        }
                                        await dialogs.ShowDialog(translator.Get("JoinQrSuccessTitle"), translator.Get("JoinQrSuccessMsg"), null, "OK");
                                        return;
                                    }
                                    finally
                                    {
                                        _isloading = false;
                                    }
                                }
                                else if (ParseExtensions.TryParseDiscountCode(scanResult.Text, out var guid))
                                {
                                    // The discount page opens in its own NavigationPage on top of
                                    // the scanner modal, which stays open underneath.
                                    await MainThread.InvokeOnMainThreadAsync(async () =>
                                    {
                                        var vm = CoreInit.Container.Resolve<DiscountDetailViewModel>();
                                        vm.PopToRoot = pop;
                                        vm.DiscountId = guid;
                                        var page = ViewFactory.Instance.CreatePage(vm);
                                        var navPage = new NavigationPage(page);
                                        await navigation.PushModalAsync(navPage);
                                    });
                                    _goToMap = false;
                                    success = true;
                                }
                                else if (ParseExtensions.TryParseAccountCode(scanResult.Text, out var profileId))
                                {
                                    // The profile's layers are fetched off the main thread; every
                                    // UI change inside is sent back to it through MainThread.
                                    await Task.Run(async () =>
                                    {
                                        var layers = await layersLogic.GetLayersForProfile(profileId.ToString());
                                        _goToMap = false;
                                        success = true;
                                        // A profile with no layers empties the search list, and no
                                        // popup is shown.
                                        if (!layers.Any())
                                        {
                                            await MainThread.InvokeOnMainThreadAsync(() => CoreInit.LayersViewModelInstance.SearchListControl.Layers.Clear());
                                            return;
                                        }

                                        // The popup shows the company picture and name taken from
                                        // the first returned layer. The search results are
                                        // replaced before the scanner closes and the popup opens.
                                        var firstLayer = layers.First();

                                        var vm = CoreInit.Container.Resolve<ProfileQrScannedViewModel>();
                                        vm.CompanyImageUrl = firstLayer.CompanyPicture;
                                        vm.CompanyName = firstLayer.CompanyName;
                                        var popUpService = DependencyService.Get<IPopUpPageService>();
                                        var newPage = ViewFactory.Instance.CreatePage(vm);

                                        await MainThread.InvokeOnMainThreadAsync(async () =>
                                        {
                                            await CoreInit.LayersViewModelInstance.SearchListControl.ReplaceResultsAsync(layers);
                                            await navigation.PopModalAsync();
                                        
                                            popUpService.InitPopUpPage(newPage);
                                            popUpService.ShowPopUpPage();
                                        });
                                    });
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(scanResult.Text))
                            {
                                // Non-URL text is used as a layer code and copied into GameId. For
                                // a game, settings.GameCode takes the layer's Id rather than the
                                // scanned text.
                                layer = await layersLogic.DownloadLayerByCode(scanResult.Text);
                                layer.GameId = scanResult.Text;
                                DependencyService.Get<IHapticFeedBack>().VibrateSelection();
                                if (layer.IsGame)
                                {
                                    settings.GameCode = layer.Id;
                                    await answerLogic.SetPoiQuestionCategories(layer);
                                }
                                else
                                    settings.GameCode = "";
                                if (!CoreInit.LayersViewModelInstance.SearchListControl.Layers.Any(c => c.Id == layer.Id))
                                    CoreInit.LayersViewModelInstance.SearchListControl.Layers.Insert(0, layer);
                                await CoreInit.LayersViewModelInstance.MapControlModel.InitLayer(layer);
                            }
                            // Turns the map on, scrolls the search list back to the top, closes
                            // the scanner and loads the layer's detail. When no branch above
                            // matched, layer is still null when it reaches LoadFromDetail.
                            if (_goToMap)
                            {
                                CoreInit.LayersViewModelInstance.MapSharedBindable.MapActive = true;
                                CoreInit.LayersViewModelInstance.SearchListControl.CollectionViewYOffset = 0;
                                await navigation.PopModalAsync();
                                await CoreInit.LayersViewModelInstance.LoadFromDetail(layer);
                                success = true;
                            }

                            // Every scan handled up to this point is logged with its text and the
                            // install id.
                            Analytics.TrackEvent("Scanned QRCode", new Dictionary<string, string> { { "code/url", scanResult?.Text }, { "DeviceId", CoreInit.InstallId } });
                        }
                        catch (LogicException e)
                        {
                            var additionalData = new Dictionary<string, string>
                            {
                                { "LayerId", layer?.Id }
                            };
                            Crashes.TrackError(e, additionalData);
                            await dialogs.ShowDialog(e.Title, e.Message, null, "OK");
                            await navigation.PopModalAsync();
                        }
                        catch (Exception e)
                        {
                            var additionalData = new Dictionary<string, string>
                            {
                                { "LayerId", layer?.Id }
                            };
                            Crashes.TrackError(e, additionalData);
                            await dialogs.ShowDialog(translator.Get("SomethingWentWrongTitle"), translator.Get("SomethingWentWrongMessage"), null, "OK");
                            await navigation.PopModalAsync();
                        }

                        // Scanning resumes only on paths that reach this point; the earlier
                        // returns leave it turned off.
                        QRScanner.IsScanning = true;
                    });
                };
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            return success;
        }
    }
}
