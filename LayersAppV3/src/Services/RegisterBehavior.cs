/*
 * Flags enum of registration options. Navigation is zero, so it is the value when no other flag is
 * set.
 */
namespace LayersAppV3.Services {
    using System;
    using Xamarin.Forms;
    using LayersAppV3.Services;

    [Flags]
    public enum RegisterBehavior
    {
        Navigation = 0,
        MessageVisualizer = 1
    }
}
