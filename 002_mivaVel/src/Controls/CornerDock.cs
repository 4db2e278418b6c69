/*
 * Names the four dock corners, listed counterclockwise from top left.
 */
namespace mivaVel.Controls
{
    public enum CornerDock
    {
        TopLeftCorner,
        BottomLeftCorner,
        BottomRightCorner,
        TopRightCorner
    }
}
