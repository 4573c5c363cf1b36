/*
 * Builds a BaseLogic from the translator alone and declares no members of its own, so all behavior
 * comes from its base.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Models;
using LayersDTO;
using LayersDTO.Templating;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class PoiLogic : BaseLogic
    {
        public PoiLogic(ITranslator translator, ILocalDataContext localDataContext) : base(translator)
        {
        }
    }
}
