
/*
 * Enumerates the pointer types; PT_NONE is listed first, so it is the zero default value.
 */
using System.Windows;

using System.Runtime.Serialization.Formatters.Binary;

using System.Windows.Controls;
using System.Windows.Threading;


namespace mivaVel.Legacy {
    public enum PointerType {
        PT_NONE,
        PT_DEFAULT,
        PT_GESTURE,
        PT_IGNORED,
        PT_NOTARGET
    }
}
