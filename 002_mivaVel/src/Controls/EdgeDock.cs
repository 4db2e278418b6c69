/*
 * Names the four dock edges, listed counterclockwise starting from the left.
 */
namespace mivaVel.Controls
{
    public enum EdgeDock
    {
        LeftEdge,
        BottomEdge,
        RightEdge,
        TopEdge
    }
}
