/*
 * Holds quiz progress and score for binding. Only Finished and Points are set through
 * SetPropertyValue; the other properties are plain auto-properties that change without passing
 * through that setter.
 */
using LayersAppV3.Core.Mvvm;

namespace LayersAppV3.Core.Bindables
{
    public class QuizBindable : BindableBase
    {
        public int Progresion { get; set; }
        private bool _finished;
        public int CollectablePoisOpened { get; set; }
        public int CurrentAmountOfQuestionsDisplayed { get; set; }
        public bool ShowedFinsih { get; set; }
        public bool Finished
        {
            get => _finished;
            set => SetPropertyValue(ref _finished, value);
        }
        private int points;
        public int Points
        {
            get => points;
            set => SetPropertyValue(ref points, value);
        }
    }
}
