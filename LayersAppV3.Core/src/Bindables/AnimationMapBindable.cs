/*
 * Holds two coordinate pairs, a first and a second X/Y, as plain doubles whose setters all go
 * through SetPropertyValue; MapSharedBindable keeps one instance of it.
 */
using LayersAppV3.Core.Mvvm;
using Xamarin.Forms.GoogleMaps;

namespace LayersAppV3.Core.Bindables
{
    public class AnimationMapBindable : BindableBase
    {
        double firstX;
        double firstY;
        double secondX;
        double secondY;

        public double FirstX { get => firstX; set => SetPropertyValue(ref firstX, value); }
        public double FirstY { get => firstY; set => SetPropertyValue(ref firstY, value); }

        public double SecondX { get => secondX; set => SetPropertyValue(ref secondX, value); }
        public double SecondY { get => secondY; set => SetPropertyValue(ref secondY, value); }
    }
}
