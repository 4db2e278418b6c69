/*
 * Draws a software cursor as a borderless, topmost form with a transparent background that follows
 * a tracked screen point, with an optional text caption beside the image. The position lives in
 * m_Location. X, Y and ChangeXY update it only when the target lies inside the virtual screen, and
 * move the window when it is visible. DegreeRotation fills a 2x2 matrix that rotates movement
 * deltas in ChangeXY, the hotspot reads in the Mouse wrapper and the window bounds in
 * ResizeWindow. ResizeWindow also sets m_ShiftCursorAmount, which OnPaint applies as its
 * translation before rotating. Each constructor runs InitializeMouse, which sets m_Cursor before
 * the caption setter reads its size, shows the form and starts a 500 ms timer that clamps
 * m_Location.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace Sdgt
{
    public partial class Mouse
    {
        internal class MouseImpl : Form
        {
            public IntPtr m_hDevice = IntPtr.Zero;
            public bool m_RotateDelta = false;
            public int m_MouseButtonsOnWidget = 0;
            public int m_iLastMouseButton = 0;
            /// <summary>
            /// Placeholder only; both constructors replace it with the x, y they receive before
            /// InitializeMouse moves the window there.
            /// </summary>
            public Point m_Location = new Point(500, 500);
            /// <summary>
            /// Offset in window pixels at which OnPaint starts drawing. ResizeWindow sets it so
            /// that parts rotated into negative coordinates stay inside the window, and ChangeXY
            /// adds it to the target point in its bounds checks.
            /// </summary>
            public Point m_ShiftCursorAmount = new Point(0, 0);
            public Point m_lastPoint = new Point(0, 0);
            public int m_DegreeRotation;
            public bool m_fVisible = true;


            public Control m_Control = null;
            public ISdgMouseWidget m_Widget = null;
            public int m_iFrameIndex = 0;
            public int m_iTotalFrames = 0;
            public Point m_Hotspot = new Point(0, 0);
            public IntPtr m_hCursor = IntPtr.Zero;
            public Cursor m_Cursor = null;
            public Font m_Font = null;
            public StringFormat m_TextFormat = null;
            public CardinalDirections m_TextCardinal;
            public SolidBrush m_Brush = null;
            public string m_Text = null;
            /// <summary>
            /// Overwritten twice during InitializeMouse, first with (20, 30) and then by the
            /// caption position setter.
            /// </summary>
            public Point m_TextLocation = new Point(30, 30);
            public string m_sCursor = null;
            public Control m_RelativeControl = null;
            /// <summary>
            /// Screen rectangle of the RelativeTo control, filled in by the Mouse wrapper; it stays
            /// 1x1 at the origin until a control is assigned.
            /// </summary>
            public Rectangle m_ClientRect;
            /// <summary>
            /// Rotation stored as a flat 2x2 matrix: a point (x, y) maps to (x*[0] + y*[2], x*[1] +
            /// y*[3]). The initial values are the identity, so nothing rotates until DegreeRotation
            /// is set.
            /// </summary>
            public double[] m_dRotationMatrix = new double[4] { 1, 0, 0, 1 };
            /// <summary>
            /// Indexes 0 to 4 map to the flags reported by Button; the Mouse wrapper accepts writes
            /// to indexes 0 to 5.
            /// </summary>
            public bool[] m_fButtonState = new bool[6];
            /// <summary>
            /// Holding the timer in a field keeps it referenced; an unreferenced
            /// System.Threading.Timer can be collected and stop firing.
            /// </summary>
            internal System.Threading.Timer m_BoundsTimer = null;

            /// <summary>
            /// Both constructors store the start point before InitializeMouse, which shows the form
            /// at m_Location.
            /// </summary>
            public MouseImpl(IntPtr hDevice, int x, int y)
            {
                m_hDevice = hDevice;
                m_Location = new Point(x, y);

                InitializeMouse();
            }

            public MouseImpl(int x, int y)
            {
                m_hDevice = IntPtr.Zero;
                m_Location = new Point(x, y);

                InitializeMouse();
            }

            public Rectangle myClientRect
            {
                get { return m_ClientRect; }
                set { m_ClientRect = value; }
            }
            public Point myTranslation
            {
                get { return m_ShiftCursorAmount; }
                set { m_ShiftCursorAmount = value; }
            }
            public Point myHotspot
            {
                get { return m_Hotspot; }
                set { m_Hotspot = value; }
            }
            public MouseButtons Button
            {
                get
                {
                    // Starts with no flags, and each pressed state adds its own flag, so several
                    // buttons can be reported at once; for example, states 0 and 4 give Left |
                    // XButton2.
                    MouseButtons ret = new MouseButtons();
                    if (m_fButtonState[0])
                        ret |= MouseButtons.Left;
                    if (m_fButtonState[1])
                        ret |= MouseButtons.Right;
                    if (m_fButtonState[2])
                        ret |= MouseButtons.Middle;
                    if (m_fButtonState[3])
                        ret |= MouseButtons.XButton1;
                    if (m_fButtonState[4])
                        ret |= MouseButtons.XButton2;
                    return ret;
                }
            }
            /// <summary>
            /// Same backing field as myClientRect; either name reads and writes the one rectangle.
            /// </summary>
            public Rectangle ClientRect
            {
                get { return m_ClientRect; }
                set { m_ClientRect = value; }

            }
            /// <summary>
            /// Only stores the control; resize tracking and m_ClientRect updates are done by the
            /// Mouse wrapper's RelativeTo setter.
            /// </summary>
            public Control RelativeTo
            {
                get { return m_RelativeControl; }
                set
                {
                    m_RelativeControl = value;
                }
            }
            public int X
            {
                get
                {
                    return m_Location.X;
                }
                // A value outside the virtual screen is dropped without notice, leaving the old X.
                // When the cursor is visible, the form is moved and repainted at once; when it is
                // hidden, only m_Location changes.
                set
                {
                    if (CheckBounds(value, m_Location.Y))
                    {
                        m_Location.X = value;

                        if (m_fVisible)
                        {
                            Location = m_Location;
                            Refresh();
                        }
                    }


                }
            }
            public int Y
            {
                get
                {
                    return m_Location.Y;
                }
                set
                {
                    if (CheckBounds(m_Location.X, value))
                    {

                        m_Location.Y = value;
                        if (m_fVisible)
                        {
                            Location = m_Location;
                            Refresh();
                        }
                    }
                }
            }
            /// <summary>
            /// Applies the delta first, then passes MouseX and MouseY, which are independent of the
            /// delta, to Win32.SetCursorPos.
            /// </summary>
            public void ChangeXY(int deltaX, int deltaY, int MouseX, int MouseY)
            {
                ChangeXY(deltaX, deltaY);
                Win32.SetCursorPos(MouseX, MouseY);
            }
            /// <summary>
            /// Adds a movement delta to m_Location, rotating it first when m_RotateDelta is set.
            /// With DegreeRotation 90 the matrix is close to [0, 1, -1, 0], so a delta of (10, 0)
            /// becomes roughly (0, 10), and the int casts drop any fraction.
            /// </summary>
            public void ChangeXY(int deltaX, int deltaY)
            {
                double moveX, moveY;
                if (m_RotateDelta)
                {
                    moveX = deltaX * m_dRotationMatrix[0] + deltaY * m_dRotationMatrix[2];
                    moveY = deltaX * m_dRotationMatrix[1] + deltaY * m_dRotationMatrix[3];
                }
                else
                {
                    moveX = deltaX;
                    moveY = deltaY;
                }

                // The test point includes m_ShiftCursorAmount, but the stored location does not.
                // If the combined move leaves the virtual screen, each axis is tried on its own
                // with the other coordinate fixed at 50, so a move blocked on one axis can still
                // apply on the other.
                if (CheckBounds(m_Location.X + (int)moveX + m_ShiftCursorAmount.X, m_Location.Y + (int)moveY + m_ShiftCursorAmount.Y))
                    m_Location = new Point(m_Location.X + (int)moveX, m_Location.Y + (int)moveY);
                else
                {
                    if (CheckBounds(m_Location.X + (int)moveX + m_ShiftCursorAmount.X, 50))
                        m_Location.X = m_Location.X + (int)moveX;
                    if (CheckBounds(50, m_Location.Y + (int)moveY + m_ShiftCursorAmount.Y))
                        m_Location.Y = m_Location.Y + (int)moveY;
                }

                // A zero delta leaves the window where it is. Only Location is assigned here,
                // without the Refresh that the X and Y setters do.
                if (deltaX != 0 || deltaY != 0)
                {
                    if (m_fVisible)
                    {
                        Location = m_Location;
                    }
                }

            }
            /// <summary>
            /// Rectangle.Contains counts the left and top edges as inside and the right and bottom
            /// edges as outside, so an X equal to VirtualScreen.Right fails.
            /// </summary>
            private bool CheckBounds(int X, int Y)
            {
                if (SystemInformation.VirtualScreen.Contains(X, Y))
                {
                    return true;
                }
                return false;
            }
            public void InitializeMouse()
            {
                // A 1x1 placeholder until the Mouse wrapper assigns a RelativeTo control.
                m_ClientRect = new Rectangle(0, 0, 1, 1);

                //Initialize the hotspot based off of ICONINFO
                Win32.ICONINFO iconinfo = new Win32.ICONINFO();
                // The hotspot comes from Cursors.Default. m_Cursor is later assigned directly
                // rather than through myCursor, so this hotspot is kept even though the drawn
                // image is Cursors.Arrow.
                Win32.GetIconInfo(Cursors.Default.Handle, ref iconinfo);
                m_Hotspot = new Point(iconinfo.xHotspot, iconinfo.yHotspot);

                //initialize the drawing attributes to defaults
                m_Widget = null;
                m_MouseButtonsOnWidget = 0;
                m_lastPoint = new Point(0, 0);
                // 360 rather than 0 acts as "no rotation" here; DegreeRotation also maps 0 to 360.
                // It is stored negated, as DegreeRotation stores it. The matrix is still identity.
                m_DegreeRotation = -360;
                m_Font = new Font("Arial", 10); m_Brush = new SolidBrush(Color.Black);
                m_Text = null;
                m_TextLocation = new Point(20, 30);
                m_TextFormat = new StringFormat();
                m_TextFormat.Alignment = StringAlignment.Near;
                m_TextFormat.LineAlignment = StringAlignment.Near;
                m_TextFormat.Trimming = StringTrimming.None;
                m_TextFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                m_iTotalFrames = 1;
                m_iFrameIndex = 0;
                for (int i = 0; i < m_fButtonState.Length; i++)
                    m_fButtonState[i] = false;
                // Setting BackColor equal to TransparencyKey makes the form's background
                // transparent, so only what OnPaint draws is visible.
                BackColor = Color.AliceBlue;
                TransparencyKey = Color.AliceBlue;
                ForeColor = Color.Black;
                Cursor = null;
                //set the topmost attribute to true
                TopMost = true;
                //set the capture property to false
                Capture = false;
                //set the borderstyle to none
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                //set the form cursor to the standard arrow cursor
                m_Cursor = Cursors.Arrow;
                // Provisional size; ResizeWindow below replaces it with the rotated bounds of the
                // cursor and caption.
                Size = m_Cursor.Size;

                //use user32.dll to hide the cursor from this process
                Win32.ShowCursor(false);
                // This must come after the m_Cursor assignment, because the caption setter reads
                // m_Cursor.Size. It also replaces the StringFormat built above with a fresh one.
                myTextCardinalPosition = CardinalDirections.SouthEast;
                m_iLastMouseButton = 0;
                //show the form ( this will cause the form to be drawn on screen)
                Show();
                // Location is assigned after Show; ResizeWindow then sizes the window for the
                // cursor and the SouthEast caption layout.
                Location = m_Location;
                ResizeWindow();
                Refresh();
                // A disabled form takes no user input, so clicks and keys do not go to the overlay
                // window.
                Enabled = false;

                // Fires once at once and then every 500 ms on a thread-pool thread, not on the
                // form's UI thread.
                m_BoundsTimer = new System.Threading.Timer(BoundsTimer_Tick, null, 0, 500);
            }

            /// <summary>
            /// Clamps m_Location into the virtual screen, allowing the Right and Bottom edge
            /// values. It does not move the window, which only follows on the next X or Y
            /// assignment or nonzero ChangeXY.
            /// </summary>
            public void BoundsTimer_Tick(object state)
            {

                //Binding to the virtual screen of all monitors:
                if (m_Location.X > SystemInformation.VirtualScreen.Right)
                    m_Location.X = SystemInformation.VirtualScreen.Right;
                else if (m_Location.X < SystemInformation.VirtualScreen.Left)
                    m_Location.X = SystemInformation.VirtualScreen.Left;
                if (m_Location.Y > SystemInformation.VirtualScreen.Bottom)
                    m_Location.Y = SystemInformation.VirtualScreen.Bottom;
                else if (m_Location.Y < SystemInformation.VirtualScreen.Top)
                    m_Location.Y = SystemInformation.VirtualScreen.Top;
            }
            /// <summary>
            /// Sizes the window to hold the cursor image and caption after rotation. It builds one
            /// box around both, rotates its four corners and takes their bounding box. When that
            /// box reaches negative coordinates, it records the overhang in m_ShiftCursorAmount.
            /// The setters that change the image, text, format or angle call it.
            /// </summary>
            public void ResizeWindow()
            {

                Point location = new Point(0, 0);
                Point size = new Point(0, 0);
                Point[] rotatedCorners = new Point[4];

                Rectangle[] areas = new Rectangle[2];

                // Mono reports an empty size for the standard cursors; they take the fallback size.
                if (null != m_Cursor && !m_Cursor.Size.IsEmpty)
                {
                    areas[0].Location = new Point(0, 0);
                    areas[0].Size = new Size(m_Cursor.Size.Width, m_Cursor.Size.Height);
                }
                else
                {
                    areas[0].Location = new Point(0, 0);
                    // 32x32 is the fallback size used when no cursor image or size is known.
                    areas[0].Size = new Size(32, 32);
                }

                // Without text, the caption area is a 1x1 box at the origin, inside the cursor
                // area, so it does not widen the union.
                if (null == m_Text)
                {
                    areas[1].Location = new Point(0, 0);
                    areas[1].Size = new Size(1, 1);
                }
                else
                {
                    areas[1].Location = m_TextLocation;
                    Graphics graph = CreateGraphics();
                    // Measuring needs a Graphics from this form, which is disposed at the end of
                    // the branch; the measured size becomes the caption box size.
                    SizeF textSize = graph.MeasureString(m_Text, m_Font, new PointF(m_TextLocation.X, m_TextLocation.Y), m_TextFormat);

                    Point textLocation = new Point(m_TextLocation.X, m_TextLocation.Y);
                    //correct the string to be drawn southwest
                    if ((StringFormatFlags.DirectionRightToLeft & m_TextFormat.FormatFlags) > 0)
                        textLocation.X -= (int)textSize.Width;

                    //correct the string to be drawn appropriately
                    if (m_TextFormat.Alignment == StringAlignment.Center)
                        textLocation.X -= (int)(textSize.Width / 2);
                    // The origin is moved so the box covers where the text will be drawn: left by
                    // the full width for right-to-left text, left by half the width for centred
                    // alignment, and up by the full height for far line alignment. Centred line
                    // alignment gets no vertical shift.
                    if (m_TextFormat.LineAlignment == StringAlignment.Far)
                        textLocation.Y -= (int)textSize.Height;

                    areas[1].Location = textLocation;
                    areas[1].Size = new Size((int)textSize.Width, (int)textSize.Height);
                    graph.Dispose();
                }


                // Union of the two areas: location keeps the smallest Left and Top, and size,
                // despite its name, holds the largest Right and Bottom as a corner point.
                for (int i = 0; i < areas.Length; i++)
                {
                    if (i == 0)
                    {
                        location = new Point(areas[0].Left, areas[0].Top);
                        size = new Point(areas[0].Right, areas[0].Bottom);
                    }
                    else
                    {
                        if (areas[i].Left < location.X)
                            location.X = areas[i].Left;
                        if (areas[i].Top < location.Y)
                            location.Y = areas[i].Top;
                        if (areas[i].Right > size.X)
                            size.X = areas[i].Right;
                        if (areas[i].Bottom > size.Y)
                            size.Y = areas[i].Bottom;
                    }
                }

                // Each of the union's four corners goes through the rotation matrix: (left, top),
                // (right, top), (left, bottom) and (right, bottom).
                double newLocation_X = location.X * m_dRotationMatrix[0] + location.Y * m_dRotationMatrix[2];
                double newSize_X = size.X * m_dRotationMatrix[0] + size.Y * m_dRotationMatrix[2];
                double newLocation_X2 = size.X * m_dRotationMatrix[0] + location.Y * m_dRotationMatrix[2];
                double newSize_X2 = location.X * m_dRotationMatrix[0] + size.Y * m_dRotationMatrix[2];
                double newLocation_Y = location.X * m_dRotationMatrix[1] + location.Y * m_dRotationMatrix[3];
                double newSize_Y = size.X * m_dRotationMatrix[1] + size.Y * m_dRotationMatrix[3];
                double newLocation_Y2 = size.X * m_dRotationMatrix[1] + location.Y * m_dRotationMatrix[3];
                double newSize_Y2 = location.X * m_dRotationMatrix[1] + size.Y * m_dRotationMatrix[3];

                rotatedCorners[0] = new Point((int)newLocation_X, (int)newLocation_Y);
                rotatedCorners[1] = new Point((int)newLocation_X2, (int)newLocation_Y2);
                rotatedCorners[2] = new Point((int)newSize_X2, (int)newSize_Y2);
                rotatedCorners[3] = new Point((int)newSize_X, (int)newSize_Y);

                Point bottomRightRotate = new Point(0, 0);
                Point topLeftRotate = new Point(0, 0);
                // Bounding box of the rotated corners. For a 32x32 cursor with no text at 90
                // degrees, the box runs from about (-32, 0) to (0, 32).
                for (int i = 0; i < rotatedCorners.Length; i++)
                {
                    if (i == 0)
                    {
                        topLeftRotate = rotatedCorners[0];
                        bottomRightRotate = rotatedCorners[0];
                    }
                    else
                    {
                        if (topLeftRotate.X > rotatedCorners[i].X)
                            topLeftRotate.X = rotatedCorners[i].X;
                        if (topLeftRotate.Y > rotatedCorners[i].Y)
                            topLeftRotate.Y = rotatedCorners[i].Y;
                        if (bottomRightRotate.X < rotatedCorners[i].X)
                            bottomRightRotate.X = rotatedCorners[i].X;
                        if (bottomRightRotate.Y < rotatedCorners[i].Y)
                            bottomRightRotate.Y = rotatedCorners[i].Y;
                    }
                }
                // A negative corner is moved back into the window by shifting the drawing origin;
                // for example, a top-left of (-32, 0) gives a shift of (32, 0). A non-negative
                // corner leaves that axis of the shift at its previous value.
                if (topLeftRotate.X < 0 && m_sCursor == null)
                    m_ShiftCursorAmount.X = -1 * topLeftRotate.X;
                if (topLeftRotate.Y < 0 && m_sCursor == null)
                    m_ShiftCursorAmount.Y = -1 * topLeftRotate.Y;
                bottomRightRotate.X += m_ShiftCursorAmount.X;
                bottomRightRotate.Y += m_ShiftCursorAmount.Y;
                // The window's width and height are the far corner plus the shift, so in the
                // example the window stays about 32x32, with the image drawn 32 pixels in from the
                // left.
                Size = new Size(bottomRightRotate.X, bottomRightRotate.Y);

                Refresh();
            }
            /// <summary>
            /// The origin moves by m_ShiftCursorAmount first, and the rotation then turns about
            /// that moved point, so the image and caption turn together and land inside the window
            /// sized by ResizeWindow.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                //Draw things
                e.Graphics.TranslateTransform(m_ShiftCursorAmount.X, m_ShiftCursorAmount.Y);
                // m_DegreeRotation is stored negated, so this rotates by the DegreeRotation angle;
                // a stored -90 gives 90.
                e.Graphics.RotateTransform(-1 * m_DegreeRotation);
                // Under Mono a cursor handle is no icon, and Icon.FromHandle aborts in libgdiplus.
                if (m_sCursor == null && Type.GetType("Mono.Runtime") != null)
                    m_Cursor.Draw(e.Graphics, new Rectangle(new Point(0, 0), m_Cursor.Size));
                else if (m_sCursor == null)
                {
                    // On other runtimes the cursor handle is turned into an icon bitmap, so pixels
                    // can be recoloured before drawing.
                    Icon icon = Icon.FromHandle(m_Cursor.Handle);
                    Bitmap bmp = icon.ToBitmap();

                    // Change white pixels in Cursor to black
                    for (int i = 0; i < bmp.Size.Width; i++)
                    {
                        for (int j = 0; j < bmp.Size.Height; j++)
                        {
                            Color c = bmp.GetPixel(i, j);
                            // Only pixels with exactly this opaque ARGB value are replaced; every
                            // other colour, pure white (255, 255, 255) included, is drawn
                            // unchanged.
                            if (255 == c.A && 242 == c.R && 244 == c.G && 243 == c.B)
                            {
                                bmp.SetPixel(i, j, Color.Black);
                            }
                        }

                        e.Graphics.DrawImage(bmp, new Rectangle(new Point(0, 0), m_Cursor.Size));
                    }
                    bmp.Dispose();
                    icon.Dispose();
                }
                else
                    m_Cursor.Draw(e.Graphics, this.ClientRectangle);
                // The caption is drawn under the same translate and rotate transform as the image,
                // at m_TextLocation in unrotated coordinates.
                if (null != m_Text)
                {
                    e.Graphics.DrawString(m_Text, m_Font, m_Brush, new PointF(m_TextLocation.X, m_TextLocation.Y), m_TextFormat);
                }
            }
            /// <summary>
            /// Assigning a cursor picks up its hotspot. Re-applying DegreeRotation refreshes the
            /// rotation state, keeping delta rotation on or off as it was, and resizes the window
            /// for the new image. value must not be null, because its Handle is read at once.
            /// </summary>
            public Cursor myCursor
            {
                set
                {
                    Win32.ICONINFO iconinfo = new Win32.ICONINFO();

                    //get the icon hotspot from ICONINFO
                    Win32.GetIconInfo(value.Handle, ref iconinfo);
                    m_Hotspot = new Point(iconinfo.xHotspot, iconinfo.yHotspot);
                    m_Cursor = value;
                    // DegreeRotation's setter sets m_RotateDelta to true, so the flag is saved
                    // first and written back afterwards.
                    bool rotateDelta = m_RotateDelta;
                    // The getter returns the stored angle negated and the setter negates it again,
                    // so the same angle is re-applied; a stored -360 reads as 360 and is stored as
                    // -360 again.
                    DegreeRotation = DegreeRotation;
                    m_RotateDelta = rotateDelta;
                    // DegreeRotation resizes only when m_sCursor is null, so this call also covers
                    // the other case.
                    ResizeWindow();
                }
                get
                {
                    return m_Cursor;
                }
            }
            public string myText
            {
                get
                {
                    return m_Text;
                }
                set
                {
                    // Setting null shrinks the caption area in ResizeWindow to a 1x1 box; any
                    // other string is measured with the current font and format.
                    m_Text = value;
                    ResizeWindow();
                    Refresh();
                }
            }
            public CardinalDirections myTextCardinalPosition
            {
                // Replaces m_TextLocation and m_TextFormat together, working from the unrotated
                // cursor size, so m_Cursor must already be set. The new StringFormat starts from
                // defaults, so flags set earlier, such as NoWrap and NoClip from InitializeMouse,
                // are dropped.
                set
                {
                    //set the cardinal position
                    m_TextCardinal = value;

                    //create a stringformat class
                    StringFormat newFormat = new StringFormat();
                    //create the direction point based on icon dimensions
                    Point direction = new Point(m_Cursor.Size.Width / 2, m_Cursor.Size.Height / 2);
                    {
                        //fix the proper directions relative to cardinal position
                        switch (value)
                        {
                            // For a 32x32 cursor, North puts the anchor at (16, 0). Far line
                            // alignment makes ResizeWindow move the box up by the text height, and
                            // centre alignment moves it left by half its width, so the text sits
                            // centred above the image.
                            case CardinalDirections.North:
                                m_TextLocation = new Point(direction.X, 0);
                                newFormat.LineAlignment = StringAlignment.Far;
                                newFormat.Alignment = StringAlignment.Center;
                                break;
                            case CardinalDirections.NorthEast:
                                m_TextLocation = new Point(m_Cursor.Size.Width, 0);
                                newFormat.LineAlignment = StringAlignment.Far;
                                newFormat.Alignment = StringAlignment.Near;
                                break;
                            // The west-side cases set DirectionRightToLeft with near alignment, so
                            // ResizeWindow moves the caption box left by the text's width to end
                            // at the anchor.
                            case CardinalDirections.NorthWest:
                                m_TextLocation = new Point(0, 0);
                                newFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft; ;
                                newFormat.LineAlignment = StringAlignment.Far;
                                newFormat.Alignment = StringAlignment.Near;
                                break;
                            case CardinalDirections.East:
                                m_TextLocation = new Point(m_Cursor.Size.Width, direction.Y);
                                newFormat.LineAlignment = StringAlignment.Center;
                                newFormat.Alignment = StringAlignment.Near;
                                break;
                            // The default set by InitializeMouse: for a 32x32 cursor the anchor is
                            // (32, 32), and the text runs right and down from the image's
                            // bottom-right corner.
                            case CardinalDirections.SouthEast:
                                m_TextLocation = new Point(m_Cursor.Size.Width, m_Cursor.Size.Height);
                                newFormat.LineAlignment = StringAlignment.Near;
                                newFormat.Alignment = StringAlignment.Near;
                                break;
                            case CardinalDirections.South:
                                m_TextLocation = new Point(direction.X, m_Cursor.Size.Height);
                                newFormat.LineAlignment = StringAlignment.Near;
                                newFormat.Alignment = StringAlignment.Center;
                                break;
                            case CardinalDirections.SouthWest:
                                m_TextLocation = new Point(0, m_Cursor.Size.Height);
                                newFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft; ;
                                newFormat.LineAlignment = StringAlignment.Near;
                                newFormat.Alignment = StringAlignment.Near;
                                break;
                            case CardinalDirections.West:
                                m_TextLocation = new Point(0, direction.Y);
                                newFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft; ;
                                newFormat.LineAlignment = StringAlignment.Center;
                                newFormat.Alignment = StringAlignment.Near;
                                break;
                            // Normal centres the caption on the image's middle. A value matching
                            // no case keeps the old m_TextLocation but still gets the fresh
                            // default StringFormat.
                            case CardinalDirections.Normal:
                                m_TextLocation = new Point(direction.X, direction.Y);
                                newFormat.LineAlignment = StringAlignment.Center;
                                newFormat.Alignment = StringAlignment.Center;
                                break;
                        };

                        //Set the string's drawing direction of text according to cardinal position
                        m_TextFormat = newFormat;



                        ResizeWindow();
                        Refresh();
                    }
                }
                get
                {
                    return m_TextCardinal;
                }
            }
            public int RotateCursorImageOnly
            {
                // Reads the same stored angle as DegreeRotation, so after 0 is set it reads 360.
                get
                {
                    return DegreeRotation;
                }
                // Sets the angle through DegreeRotation, then clears m_RotateDelta, which that
                // setter has just turned on, so ChangeXY keeps moving the cursor unrotated while
                // the image turns. The flag is cleared even when m_sCursor is set and the angle
                // was not applied.
                set
                {
                    DegreeRotation = value;
                    m_RotateDelta = false;
                    ResizeWindow();
                    Refresh();
                }
            }
            public int DegreeRotation
            {
                get
                {
                    return -1 * m_DegreeRotation;
                }
                // Applies only when m_sCursor is null; otherwise the assignment is ignored, and
                // the old angle and matrix stay.
                set
                {
                    if (m_sCursor == null)
                    {
                        // 0 becomes 360, which gives a near-identity matrix and keeps 0 from ever
                        // being stored, so DegreeRotation reads 360 after 0 is assigned.
                        if (0 == value)
                            value = 360;
                        // Stored negated; the getter negates it back, so the property reads as set.
                        value *= -1;
                        m_DegreeRotation = value;
                        // Any applied angle turns on delta rotation, which RotateCursorImageOnly
                        // and myCursor then override.
                        m_RotateDelta = true;

                        // The angle is converted with this shortened value of pi, so matrix
                        // entries for angles such as 90 are close to, not exactly, 0 and 1. The
                        // int casts in ChangeXY and ResizeWindow can then truncate to one less.
                        double PIE = 3.1415926535;
                        double radians = value * PIE;
                        radians /= 180;

                        // For 90, the stored -90 gives radians of about -1.5708, so the matrix is
                        // about [0, 1, -1, 0].
                        m_dRotationMatrix[0] = Math.Cos(radians);
                        m_dRotationMatrix[1] = -1 * Math.Sin(radians);
                        m_dRotationMatrix[2] = Math.Sin(radians);
                        m_dRotationMatrix[3] = Math.Cos(radians);

                        ResizeWindow();
                        Refresh();
                    }
                }
            }
        }
    }
}
