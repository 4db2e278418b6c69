using System.Windows;
using mivaVel.TableInterop;

namespace mivaVel.Input
{
    /// <summary>
    /// TouchContactUndetermined is 0, the default for an unset state.
    /// </summary>
    public enum TouchContactState { TouchContactUndetermined, TouchContactDown, TouchContactMove, TouchContactUp }
    public enum TouchContactCaptureMode { None, Element, SubTree }
}
