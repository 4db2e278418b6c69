using SMART.Graphics.Input;

using mivaVel.Serialization;
using System.Windows;

using System.Runtime.Serialization.Formatters.Binary;

using System.Windows.Controls;
using Point = SMART.Graphics.Input.Point;
using System.Windows.Threading;

using mivaVel.Shapes;
using mivaVel.Drawing;
using mivaVel.Transform;

namespace mivaVel.Legacy {
    /// <summary>
    /// Values are implicit, so PT_NONE is 0 and the default. Reordering changes every number.
    /// </summary>
    public enum PointerType {
        PT_NONE,
        PT_DEFAULT,
        PT_GESTURE,
        PT_IGNORED,
        PT_NOTARGET
    }
}
