/*
 * Handler signature for touch cloner events, receiving sender and TouchClonerEventArgs.
 */
using mivaVel.Input;

namespace mivaVel.Controls
{
    public delegate void TouchClonerEventHandler( object sender, TouchClonerEventArgs e );
}
