/*
 * Drives SdgManager through the user32stub native library. Start registers three devices there and
 * starts a manager. Input queues one raw mouse record and hands it straight to the window that the
 * stub reports as the raw-input target. Delivery goes through OnMessage on the calling thread, so
 * every handler has already run when Input returns, and assertions can follow each call directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sdgt;
using Xunit;

/// <summary>
/// Sdgt under Mono with the user32 stand-in: two stand-in mice, raw-input records queued there
/// and handed as WM_INPUT to the window the manager registered.
/// </summary>
public class SdgtTests
{
    /// <summary>
    /// These helpers share state with the stub library: devices added here are the ones the manager
    /// enumerates, and MouseTarget returns the window it registered for raw input.
    /// </summary>
    [DllImport("user32stub")] static extern void SdgtStub_ClearDevices();
    [DllImport("user32stub")] static extern bool SdgtStub_AddDevice(IntPtr hDevice, uint type, string name);
    [DllImport("user32stub")] static extern IntPtr SdgtStub_QueueMouseInput(IntPtr hDevice, ushort flags, ushort buttonFlags, short buttonData, int lastX, int lastY);
    [DllImport("user32stub")] static extern IntPtr SdgtStub_MouseTarget();
    [DllImport("user32stub")] static extern int SdgtStub_CursorCount();

    /// <summary>
    /// These are bits of the RAWMOUSE usButtonFlags field as Windows defines them. Wheel carries
    /// its signed delta in usButtonData, which is why Input takes buttonData separately.
    /// </summary>
    const ushort LeftDown = 0x0001, LeftUp = 0x0002, RightDown = 0x0004, RightUp = 0x0008, Wheel = 0x0400;
    /// <summary>
    /// Mice are numbered in the order the mouse devices were added, so Mouse0 becomes Mice[0] with
    /// ID 0 and Mouse1 becomes Mice[1] with ID 1.
    /// </summary>
    static readonly IntPtr Mouse0 = new IntPtr(201), Mouse1 = new IntPtr(202);

    static SdgManager Start()
    {
        // The stub's device list outlives each test, so clearing it keeps a second Start from also
        // enumerating the previous test's devices.
        SdgtStub_ClearDevices();
        SdgtStub_AddDevice(Mouse0, 0, @"\\?\HID#VID_0001&PID_0001#1");
        // Type 1 is a keyboard in the Windows raw-input device types. Adding it between the two
        // mice shows that it is skipped: the manager ends up with two mice, not three.
        SdgtStub_AddDevice(new IntPtr(203), 1, @"\\?\HID#VID_0001&PID_0003#1");
        SdgtStub_AddDevice(Mouse1, 0, @"\\?\HID#VID_0001&PID_0002#1");
        SdgManager manager = new SdgManager();
        manager.StartSdgManager();
        return manager;
    }

    static void Input(IntPtr device, ushort buttonFlags, short buttonData, int dx, int dy)
    {
        IntPtr record = SdgtStub_QueueMouseInput(device, 0, buttonFlags, buttonData, dx, dy);
        Control target = Control.FromHandle(SdgtStub_MouseTarget());
        // 0x00FF is WM_INPUT, and the queued record's handle goes in lParam, where the raw-input
        // handler reads it.
        Message m = Message.Create(target.Handle, 0x00FF, IntPtr.Zero, record);
        target.WindowTarget.OnMessage(ref m);
    }

    [Fact]
    public void InputOnOneMouseMovesItsCursorAndRaisesItsEvents()
    {
        SdgManager manager = Start();
        try
        {
            Assert.Equal(2, manager.Mice.Count);
            var events = new List<string>();
            manager.MouseMove += (s, e) => events.Add("move " + e.ID + " " + e.Button + " " + e.X + "," + e.Y);
            manager.MouseDown += (s, e) => events.Add("down " + e.ID + " " + e.Button);
            manager.MouseUp += (s, e) => events.Add("up " + e.ID + " " + e.Button);
            manager.MouseWheel += (s, e) => events.Add("wheel " + e.ID + " " + e.Delta);
            int ownDowns = 0;
            // Per-mouse handlers fire alongside the manager's, so both presses on Mice[1] count
            // and ownDowns ends at 2.
            manager.Mice[1].MouseDown += (s, e) => ownDowns++;
            Point before0 = manager.Mice[0].Location, before1 = manager.Mice[1].Location;

            // Trace: the move adds (7,-4) to Mice[1] and raises a move with Button None. The two
            // presses leave Button at Left|Right, and the Left release drops it to Right. The
            // wheel reports -120 from buttonData, and Mice[0] does not move.
            Input(Mouse1, 0, 0, 7, -4);
            Input(Mouse1, LeftDown, 0, 0, 0);
            Input(Mouse1, RightDown, 0, 0, 0);
            Assert.Equal(MouseButtons.Left | MouseButtons.Right, manager.Mice[1].Button);
            Input(Mouse1, LeftUp, 0, 0, 0);
            Input(Mouse1, Wheel, -120, 0, 0);

            Point after1 = manager.Mice[1].Location;
            Assert.Equal(new Point(before1.X + 7, before1.Y - 4), after1);
            Assert.Equal(before0, manager.Mice[0].Location);
            Assert.Equal(new[] { "move 1 None " + after1.X + "," + after1.Y, "down 1 Left", "down 1 Right", "up 1 Left", "wheel 1 -120" }, events);
            Assert.Equal(2, ownDowns);
            Assert.Equal(MouseButtons.Right, manager.Mice[1].Button);
        }
        finally
        {
            manager.Dispose();
        }
    }

    [Fact]
    public void WidgetUnderPointerGetsEventsWithChildAsSender()
    {
        SdgForm form = new SdgForm();
        form.StartPosition = FormStartPosition.Manual;
        form.Bounds = new Rectangle(100, 100, 400, 300);
        Panel child = new Panel();
        child.Bounds = new Rectangle(50, 50, 200, 120);
        form.Controls.Add(child);
        var events = new List<string>();
        form.SdgMouseDown += (s, e) => events.Add("down " + (s == child) + " " + e.ID + " " + e.X + "," + e.Y);
        form.SdgMouseUp += (s, e) => events.Add("up " + (s == child) + " " + e.ID + " " + e.Button);
        form.SdgMouseClick += (s, e) => events.Add("click " + (s == child) + " " + e.ID);
        form.Show();
        SdgManager manager = Start();
        try
        {
            // Placed at (Left+55, Top+65) and then moved by (5,-5), the pointer sits at (Left+60,
            // Top+60), inside the child that starts at 50,50. The events report 60,60 with the
            // child as sender.
            manager.Mice[1].LocationAbs = new Point(form.Left + 55, form.Top + 65);
            Input(Mouse1, 0, 0, 5, -5);
            Input(Mouse1, LeftDown, 0, 0, 0);
            Input(Mouse1, LeftUp, 0, 0, 0);
            // A press beside the form reaches no widget.
            manager.Mice[0].LocationAbs = new Point(form.Left - 50, form.Top + 20);
            Input(Mouse0, LeftDown, 0, 0, 0);
            // Moved onto the child, that mouse presses Right there: the widget gets the up of
            // Right only, not of Left, which was pressed beside the form.
            manager.Mice[0].LocationAbs = manager.Mice[1].LocationAbs;
            Input(Mouse0, RightDown, 0, 0, 0);
            Input(Mouse0, LeftUp, 0, 0, 0);
            Input(Mouse0, RightUp, 0, 0, 0);

            Assert.Equal(new[] { "down True 1 60,60", "up True 1 Left", "click True 1",
                                 "down True 0 60,60", "click True 0", "up True 0 Right", "click True 0" }, events);
        }
        finally
        {
            manager.Dispose();
            form.Dispose();
        }
    }

    [Fact]
    public void RotationBoundsAndDispose()
    {
        SdgManager manager = Start();
        try
        {
            // At 90 degrees a move along X goes along Y, and one along Y goes along -X.
            Mouse mouse = manager.Mice[1];
            mouse.DegreeRotation = 90;
            Point p = mouse.Location;
            Input(Mouse1, 0, 0, 10, 0);
            Assert.Equal(new Point(p.X, p.Y + 10), mouse.Location);
            Input(Mouse1, 0, 0, 0, 10);
            Assert.Equal(new Point(p.X - 10, p.Y + 10), mouse.Location);
            // A new cursor keeps the rotation, and it reads back as set.
            mouse.Cursor = Cursors.Hand;
            p = mouse.Location;
            Input(Mouse1, 0, 0, 10, 0);
            Assert.Equal(new Point(p.X, p.Y + 10), mouse.Location);
            Assert.Equal(90, mouse.DegreeRotation);
            // Turning the image only leaves moves unrotated, also after a cursor change.
            mouse.RotateCursorImageOnly = 90;
            mouse.Cursor = Cursors.Arrow;
            p = mouse.Location;
            Input(Mouse1, 0, 0, 10, 0);
            Assert.Equal(new Point(p.X + 10, p.Y), mouse.Location);

            // Past the right edge of the virtual screen only the X part is dropped.
            mouse = manager.Mice[0];
            Rectangle screen = SystemInformation.VirtualScreen;
            // Five pixels from the right edge, a step of 20 would leave the virtual screen. The
            // whole X step is dropped rather than clamped, while the Y step of 7 still applies.
            mouse.LocationAbs = new Point(screen.Right - 5, screen.Top + screen.Height / 2);
            p = mouse.Location;
            Input(Mouse0, 0, 0, 20, 7);
            Assert.Equal(new Point(p.X, p.Y + 7), mouse.Location);
        }
        finally
        {
            manager.Dispose();
        }
        // After Dispose no MouseImpl cursor form is left open, and the stub reports no raw-input
        // target window.
        Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "MouseImpl");
        Assert.Equal(IntPtr.Zero, SdgtStub_MouseTarget());
        Assert.True(SdgtStub_CursorCount() >= 0);
    }
}
