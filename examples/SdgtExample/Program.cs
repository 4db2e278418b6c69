using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sdgt;

namespace SdgtExample
{
    /// <summary>
    /// Starts an SdgManager and shows an SdgForm with a child panel, printing the Sdg mouse events
    /// the form raises. Off Windows the mice are two devices set in the user32 stand-in, and a few
    /// raw-input records are queued there for mouse 1 so that events show. Stays open until
    /// closed, or for the number of seconds given on the command line.
    /// </summary>
    static class Program
    {
        [DllImport("user32stub")]
        static extern bool SdgtStub_AddDevice(IntPtr hDevice, uint type, string name);
        [DllImport("user32stub")]
        static extern IntPtr SdgtStub_QueueMouseInput(IntPtr hDevice, ushort flags, ushort buttonFlags, short buttonData, int lastX, int lastY);
        [DllImport("user32stub")]
        static extern IntPtr SdgtStub_MouseTarget();

        static readonly bool StandIn = Environment.OSVersion.Platform == PlatformID.Unix;

        [STAThread]
        static void Main(string[] args)
        {
            if (StandIn)
            {
                SdgtStub_AddDevice(new IntPtr(101), 0, @"\\?\HID#VID_0001&PID_0001#1");
                SdgtStub_AddDevice(new IntPtr(102), 0, @"\\?\HID#VID_0001&PID_0002#1");
            }

            SdgManager manager = new SdgManager();
            SdgForm form = new SdgForm();
            form.Name = "form";
            form.Text = "SdgtExample";
            form.BackColor = Color.LightSteelBlue;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(100, 100, 400, 300);
            Panel child = new Panel();
            child.Name = "child";
            child.BackColor = Color.SteelBlue;
            child.Bounds = new Rectangle(50, 50, 200, 120);
            form.Controls.Add(child);
            form.SdgMouseDown += (s, e) => Print("down", s, e);
            form.SdgMouseUp += (s, e) => Print("up", s, e);
            form.SdgMouseClick += (s, e) => Print("click", s, e);

            form.Shown += delegate
            {
                // Started once the form shows, so the cursor windows open above it.
                manager.StartSdgManager();
                Console.WriteLine("{0} mice", manager.Mice.Count);
                manager.MouseWheel += (s, e) => Console.WriteLine("mouse {0} wheel {1}", e.ID, e.Delta);
                // Each cursor starts apart from the other: mouse 0 at the form's left, mouse 1 on the child.
                for (int i = 0; i < manager.Mice.Count; i++)
                    manager.Mice[i].LocationAbs = new Point(60 + 250 * i, 200 + 20 * i);
                if (StandIn && manager.Mice.Count > 1)
                {
                    // RI_MOUSE_LEFT_BUTTON_DOWN, RI_MOUSE_LEFT_BUTTON_UP, RI_MOUSE_WHEEL.
                    Deliver(SdgtStub_QueueMouseInput(new IntPtr(102), 0, 0, 0, -10, 5));
                    Deliver(SdgtStub_QueueMouseInput(new IntPtr(102), 0, 0x0001, 0, 0, 0));
                    Deliver(SdgtStub_QueueMouseInput(new IntPtr(102), 0, 0x0002, 0, 0, 0));
                    Deliver(SdgtStub_QueueMouseInput(new IntPtr(102), 0, 0x0400, 120, 0, 0));
                }
            };
            if (args.Length > 0)
            {
                Timer timer = new Timer();
                timer.Interval = (int)(double.Parse(args[0]) * 1000);
                timer.Tick += delegate { form.Close(); };
                timer.Start();
            }

            Application.Run(form);
            manager.Dispose();
        }

        /// <summary>
        /// Nothing posts WM_INPUT off Windows, so the record is handed to the registered window here.
        /// </summary>
        static void Deliver(IntPtr hRawInput)
        {
            Control target = Control.FromHandle(SdgtStub_MouseTarget());
            Message m = Message.Create(target.Handle, 0x00FF, IntPtr.Zero, hRawInput);
            target.WindowTarget.OnMessage(ref m);
        }

        static void Print(string what, object sender, SdgMouseEventArgs e)
        {
            Console.WriteLine("{0} mouse {1} {2} at {3},{4} on {5}", what, e.ID, e.Button, e.X, e.Y, ((Control)sender).Name);
        }
    }
}
