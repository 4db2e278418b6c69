/*
 * Declares a delegate taking a sender, an integer ID, a WPF point and a boolean centre flag.
 */
using System;

using System.Windows;
using System.Windows.Threading;

using System.Timers;

namespace mivaVel.Legacy
{
    public delegate void TouchEventHandler(Object sender, int ID, System.Windows.Point p, bool inCentre);  

}
