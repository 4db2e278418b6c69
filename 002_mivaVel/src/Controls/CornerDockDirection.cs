/*
 * Two rotation senses for corner docking; CounterClockwise is zero, the default.
 */
namespace mivaVel.Controls
{
    public enum CornerDockDirection
    {
        CounterClockwise,
        Clockwise
    }
}
