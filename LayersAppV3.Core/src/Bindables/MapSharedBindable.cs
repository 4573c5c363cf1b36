/*
 * Map state shared across views: a blocking busy flag, whether the map is active, two layout
 * heights and an animation coordinate holder.
 */
using LayersAppV3.Core.Mvvm;

namespace LayersAppV3.Core.Bindables
{
    public class MapSharedBindable : BindableBase
    {
        bool isBusyBlock;
        bool mapActive;

        /// <summary>
        /// The heights start at 500 and 300, and bindings read these values until they are set.
        /// </summary>
        double collectionViewPlaceholderHeight = 500;
        double collapsedNavigationBarHeight = 300;

        /// <summary>
        /// Created with the instance, so AnimationMapBindable is non-null unless it is replaced.
        /// </summary>
        AnimationMapBindable animationMapBindable = new AnimationMapBindable();

        public bool IsBusyBlock { get => isBusyBlock; set => SetPropertyValue(ref isBusyBlock, value); }
        public bool MapActive { get => mapActive; set => SetPropertyValue(ref mapActive, value); }

        public double CollectionViewPlaceholderHeight { get => collectionViewPlaceholderHeight; set => SetPropertyValue(ref collectionViewPlaceholderHeight, value); }
        public double CollapsedNavigationBarHeight { get => collapsedNavigationBarHeight; set => SetPropertyValue(ref collapsedNavigationBarHeight, value); }

        public AnimationMapBindable AnimationMapBindable { get => animationMapBindable; set => SetPropertyValue(ref animationMapBindable, value); }
    }
}
