/*
 * A touch contact that can test whether a point lies near its current position, measured as the
 * sum of horizontal and vertical offsets.
 */
using System;
using System.Windows;

namespace mivaVel.Input
{
    internal class EmulatedTouchContact : TouchContact
    {
        #region Private Constants

        private const double kCloseEpsilon = 20;

        #endregion Private Constants

        #region Construction

        public EmulatedTouchContact(TouchDeviceBase touchDevice, int ID) : base(touchDevice, ID)
        {
        }

        #endregion Construction

        #region Public Methods

        public bool IsCloseTo(Point p)
        {
            // The distance is the sum of absolute offsets, so a point 12 right and 10 down gives
            // 22, which is not below 20 and so not close.
            var d = Math.Abs(p.X - Position.X) + Math.Abs(p.Y - Position.Y);
            return (d < kCloseEpsilon);
        }

        #endregion Public Methods
    }
}
