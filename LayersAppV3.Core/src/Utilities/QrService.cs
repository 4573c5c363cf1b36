/*
 * Turns a camera QR scan into a typed result, limited to the kinds named in the filter set. It
 * first checks camera permission and then runs the scanner. Raw text is tried against the
 * discount, layer id, game code and account parsers, in that order. A layer object returned by the
 * scanner is wrapped as it is. A game code triggers a layer download, and anything left unmatched
 * ends in an invalid-code error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Utilities.Interfaces;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using ZXing;

namespace LayersAppV3.Core.Utilities
{
    public class QrService : IQrService
    {
        private readonly IQrScanner _qrScanner;
        private readonly ITranslator _translator;
        private readonly IDialogs _dialogs;

        public QrService(IQrScanner qrScanner, ITranslator translator, IDialogs dialogs)
        {
            _qrScanner = qrScanner;
            _translator = translator;
            _dialogs = dialogs;
        }
        
        /// <summary>
        /// Returns null when permission is refused or the scanner yields nothing, and throws
        /// LogicException when the scan can't be mapped to an enabled type.
        /// </summary>
        public async Task<QrResult> ScanQr(IViewModelNavigation navigation, HashSet<QrType> filters, string infoText = null)  
        {
            if(!await PhotoHelper.CheckCameraPermission(_dialogs, _translator)) return null;

            // The Layer filter goes to the scanner as a flag, which lets it return a Layer object
            // instead of a ZXing Result.
            var scanResult = await _qrScanner.AwaitQrResultAsync(navigation, filters.Contains(QrType.Layer), infoText);
            if(scanResult==null) return null;

            if (scanResult is Result qrResult)
            {
                if (filters.Contains(QrType.Discount) && qrResult.Text.TryParseDiscountCode(out var discountId))
                {
                    return new DiscountResult {Value = discountId};
                }

                if (filters.Contains(QrType.LayerId) && qrResult.Text.TryParseLayerId(out var layerId))
                {
                    return new LayerIdResult {Value = layerId};
                }

                // Game codes fall under the LayerId filter too, and are tried after layer ids, so
                // text that parses as both gives a LayerIdResult.
                if (filters.Contains(QrType.LayerId) && qrResult.Text.TryParseGameCode(out var gameCode))
                {
                    try
                    {
                        var layersLogic = await CoreInit.Container.ResolveAsync<ILayersLogic>();
                        var layer = await layersLogic.DownloadLayerByCode(gameCode);
                        return new LayerResult {Value = layer};
                    }
                    catch (Exception e) when (!(e is LogicException))
                    {
                        Crashes.TrackError(e);
                        throw new LogicException(null, _translator.Get(TrKey.LayerNotFound), e, ResultCode.Other);
                    }
                }

                if (filters.Contains(QrType.Account) && qrResult.Text.TryParseAccountCode(out var accountId))
                {
                    return new AccountResult{Value = accountId};
                }
            }
            else if(scanResult is Layer layer)
            {
                return new LayerResult { Value = layer };
            }

            // Also reached for text that matches no enabled parser and for scan results of any
            // other type.
            throw new LogicException(null, _translator.Get(TrKey.InvalidQrCode), null, ResultCode.Other);
        }
    }
}
