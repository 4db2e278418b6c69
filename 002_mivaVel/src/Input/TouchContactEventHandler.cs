/*
 * Handler signature for touch contact events, used by TouchDown, TouchMove and TouchUp of
 * IInteractiveUIElement.
 */
namespace mivaVel.Input
{
    public delegate void TouchContactEventHandler(object sender, TouchContactEventArgs e);
}
