/*
 * Names three scroll phases with fixed integer values, so integers map to members by these
 * numbers.
 */
namespace LayersAppV3.Controls
{
    public enum AndroidScrollState
    {
        Dragging = 0,
        Settling = 1,
        Idle = 2
    }
}
