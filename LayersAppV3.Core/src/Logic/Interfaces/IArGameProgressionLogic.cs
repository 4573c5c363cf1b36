/*
 * Contract to store and reload a quiz bindable as AR game progress, per layer id.
 */
using LayersAppV3.Core.Bindables;
using LayersDTO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IArGameProgressionLogic
    {
        Task StoreArProgression(QuizBindable quizBindable, string layerId);
        Task<QuizBindable> GetArProgression(string layerId);
    }
}
