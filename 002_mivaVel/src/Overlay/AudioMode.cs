/*
 * Five audio modes; None is listed first, so it is the zero default.
 */
namespace mivaVel.Overlay
{
    public enum AudioMode {
        None,
        Speak,
        Spell,
        File,
        Random
    }
}
