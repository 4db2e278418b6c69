namespace mivaVel.Input.RawInput
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Cursor helpers. ShowCursor moves a display counter up or down, so each hide needs a matching
    /// show before the cursor reappears.
    /// </summary>
    public class Aux
    {
        /// <summary>
        /// The ShowCursor function displays or hides the mouse cursor (PInvoke).
        /// </summary>
        /// <param name="bShow">If the display count is greater than or equal to zero, the cursor is displayed; otherwise, it is hidden.</param>
        /// <returns>The new display counter.</returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int ShowCursor(bool bShow);

        /// <summary>
        /// Moves the cursor to the specified screen coordinates. (PInvoke)
        /// </summary>
        /// <param name="X">The x.</param>
        /// <param name="Y">The y.</param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos", SetLastError = true)]
        public static extern bool SetCursorPos(int X, int Y);
    }
}
