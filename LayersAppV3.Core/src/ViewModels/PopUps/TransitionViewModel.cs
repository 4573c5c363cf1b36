/*
 * Holds the start point, end point and duration of a transition animation, each exposed through a
 * SetPropertyValue setter.
 */
namespace LayersAppV3.Core.ViewModels.PopUps
{
    public class TransitionViewModel : BaseViewModel
    {
        #region Properties

        public double StartX
        {
            get => startX;
            set => SetPropertyValue(ref startX, value);
        }

        public double StartY
        {
            get => startY;
            set => SetPropertyValue(ref startY, value);
        }

        public double EndX
        {
            get => endX;
            set => SetPropertyValue(ref endX, value);
        }

        public double EndY
        {
            get => endY;
            set => SetPropertyValue(ref endY, value);
        }

        public double DurationInMs
        {
            get => durationInMs;
            set => SetPropertyValue(ref durationInMs, value);
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Start and end default to the same point, x 180 and y 1500, so nothing moves until a
        /// caller changes one of them; the default duration is 250 ms.
        /// </summary>
        private double startX = 180, startY = 1500, endX = 180, endY = 1500, durationInMs = 250;
        #endregion

    }
}
