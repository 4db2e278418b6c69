/*
 * Open or closed state of a corner dock; Open is the default value.
 */
namespace mivaVel.Controls
{
    public enum CornerDockState
    {
        CornerDockOpen,
        CornerDockClosed
    }
}
