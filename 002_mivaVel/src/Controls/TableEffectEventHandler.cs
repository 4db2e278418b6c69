/*
 * Handler signature for table effect events, receiving sender and TableEffectEventArgs.
 */
using mivaVel.Input;
using mivaVel.Table;

namespace mivaVel.Controls
{
    public delegate void TableEffectEventHandler(object sender, TableEffectEventArgs e);
}
