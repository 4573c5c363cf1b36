/*
 * Gates augmented-reality features. HasArSupport reads the session-wide AR support status; when
 * that status is not Ok, it shows a localized one-button dialog and then returns false. IsArLayer
 * decides whether a layer carries an AR game by checking its flag and its POI types.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersDTO;
using LayersDTO.Templating;

namespace LayersAppV3.Core.Helpers
{
    public static class ArHelper
    {
        public static async Task<bool> HasArSupport(IDialogs dialogs, ITranslator translator)
        {
            switch (SessionManager.ArSupport)
            {
                case ARSupport.Ok:
                    return true;
                case ARSupport.NotInstalled:
                    await dialogs.ShowDialog("", translator.Get("ARNotInstalledAndroid"), null, "OK");
                    return false;
                // Any status other than Ok or NotInstalled gets the generic not-available message.
                default:
                    await dialogs.ShowDialog("", translator.Get("ARNotAvailable"), null, "OK");
                    return false;
            }
        }

        public static bool IsArLayer(this Layer layer)
        {
            return layer.IsArGame && layer.Pois != null && layer.Pois.Any( c => c.Type == PoiType.HuntingShowArGame || c.Type == PoiType.GrabAndGoArGame);
        }
    }
}
