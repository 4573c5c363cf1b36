/*
 * Contract for a layer's log book: recording a finished POI, listing entries as view models,
 * marking them seen, and reporting new entries.
 */
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface ILogBookLogic
    {
        Task FinishedPoi(Poi poi);
        Task<List<ArLogBookTemplateViewModel>> LogBookForLayer(Layer layer);
        Task LogBookUpdateSeen(Layer layer);
        Task<bool> AnyNewItem(string layerId);
    }
}
