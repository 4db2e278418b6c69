/*
 * Lets touch pointers drive stock WPF controls that have no multi-touch handling, by wrapping them
 * in MultiTouchClient adapters. GetMultipointHandlerForPrimitive picks the handler for a hit
 * element: an element or ancestor that already implements MultiTouchClient, else a ScrollViewer
 * adapter for hits in its RepeatButton or Track, else adapters for a combo box toggle button, a
 * context menu or a menu item, else null. The popup adapters count pointers, close on the last
 * pointer up, and hand later pointers' hits to HandleClickDirectly. The static helpers walk the
 * visual tree by exact type.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Windows.Threading;

namespace mivaVel.Legacy 
{
    public class PrimitiveOverrides
    {
        public class MPComboBoxToggleButton : MultiTouchClient
        {
            /// <summary>
            /// Set on the first pointer down; moves force the drop-down's open state to this value.
            /// </summary>
            bool bMouseInButton;

            /// <summary>
            /// ID of the first pointer, or -1 before one arrives; only that case opens the
            /// drop-down.
            /// </summary>
            int m_pointerid;
            ToggleButton m_ToggleButton = null;
            ComboBox myCombo = null;
            /// <summary>
            /// Pointers currently down on this adapter; the drop-down closes when this count
            /// returns to zero.
            /// </summary>
            int m_iTotalPointers = 0;

            public MPComboBoxToggleButton(ToggleButton t)
            {
                m_pointerid = -1;
                m_ToggleButton = t;
                // GetMultipointHandlerForPrimitive makes this adapter only for a toggle button with
                // an ancestor whose type is exactly ComboBox, so this is never null.
                myCombo = GetParentOfType(t, typeof(ComboBox)) as ComboBox;
            }
            /// <summary>
            /// True only when the combo's PART_Popup template part exists, is open, and has an
            /// element under the screen point.
            /// </summary>
            public bool IsContactOnPopup(Point ptScreen)
            {
                Popup popup = myCombo.Template.FindName("PART_Popup", myCombo) as Popup;
                if (popup == null || popup.IsOpen == false)
                    return false;

                Point pt = popup.Child.PointFromScreen(ptScreen);
                UIElement element = popup.Child.InputHitTest(pt) as UIElement;

                return !(element == null);
            }

            public UIElement GetRelatedUIElement()
            {
                return m_ToggleButton;
            }
            /// <summary>
            /// E.g. a first finger opens the list, a second finger on an item toggles that item's
            /// selection through HandleClickDirectly, and lifting both fingers closes the list.
            /// </summary>
            public PointerType OnPointerDown(int ID, Point pt)
            {
                m_iTotalPointers++;

                if (m_pointerid == -1)
                {
                    m_pointerid = ID;

                    if (myCombo != null)
                    {
                        bMouseInButton = true;

                        myCombo.IsDropDownOpen = true;
                    }
                }
                else
                {
                    Popup popup = myCombo.Template.FindName("PART_Popup", myCombo) as Popup;
                    Debug.Assert(popup != null);

                    if (popup != null)
                    {
                        // pt is in the toggle button's coordinates, so it goes through screen
                        // space into the popup child's coordinates before hit testing.
                        Point ptHit = popup.Child.PointFromScreen(m_ToggleButton.PointToScreen(pt));
                        UIElement element = popup.Child.InputHitTest(ptHit) as UIElement;

                        HandleClickDirectly(element);
                    }
                }

                return PointerType.PT_DEFAULT;
            }
            public bool HandlesElement(UIElement el)
            {
                // Claims elements that are visual descendants of the combo box.
                return myCombo.IsAncestorOf(el);
            }
            public void OnPointerUp(int ID, Point pt, bool PointStillOn)
            {
                m_iTotalPointers--;

                if (m_iTotalPointers == 0)
                {
                    myCombo.IsDropDownOpen = false;
                }
            }

            public PointerType OnPointerMove(int ID, Point pt, bool PointStillOn)
            {
                // When the reported on-state differs from bMouseInButton, the drop-down's open
                // state is set to bMouseInButton; the assignment to PointStillOn only changes the
                // local copy.
                if (PointStillOn != bMouseInButton)
                {
                    PointStillOn = bMouseInButton;

                    myCombo.IsDropDownOpen = PointStillOn;
                }

                return PointerType.PT_DEFAULT;
            }
        }

        public class MPContextMenu : MultiTouchClient
        {
            ContextMenu m_myContextMenu = null;
            /// <summary>
            /// Pointers down on the menu; the menu closes when this count returns to zero.
            /// </summary>
            int m_iTotalPointers = 0;

            public MPContextMenu(ContextMenu mi)
            {
                m_myContextMenu = mi;
            }

            public bool IsContactOnPopup(Point ptScreen)
            {
                Popup popup = m_myContextMenu.Template.FindName("PART_Popup", m_myContextMenu) as Popup;
                if (popup == null || popup.IsOpen == false)
                    return false;

                Point pt = popup.Child.PointFromScreen(ptScreen);
                UIElement element = popup.Child.InputHitTest(pt) as UIElement;

                return !(element == null);
            }

            public UIElement GetRelatedUIElement()
            {
                return m_myContextMenu;
            }

            public bool HandlesElement(UIElement el)
            {
                return m_myContextMenu.IsAncestorOf(el);
            }
            public PointerType OnPointerDown(int ID, Point pt)
            {
                m_iTotalPointers++;

                UIElement el = m_myContextMenu.InputHitTest(pt) as UIElement;

                MenuItem mi = GetParentOfType(el, typeof(MenuItem)) as MenuItem;

                return PointerType.PT_DEFAULT;
            }
            /// <summary>
            /// Closing waits for the last pointer, so lifting one of two fingers keeps the menu
            /// open.
            /// </summary>
            public void OnPointerUp(int ID, Point pt, bool PointStillOn)
            {
                m_iTotalPointers--;

                if (m_iTotalPointers == 0)
                {
                    MenuItem item = m_myContextMenu.Items.CurrentItem as MenuItem;

                    m_myContextMenu.IsOpen = false;
                }
            }
            public PointerType OnPointerMove(int ID, Point pt, bool PointStillOn)
            {
                return PointerType.PT_DEFAULT;
            }
        }
        public class MPMenuItem : MultiTouchClient
        {
            MenuItem m_myMenuItem = null;
            int m_iTotalPointers = 0;
            
            public MPMenuItem(MenuItem mi)
            {
                m_myMenuItem = mi;
            }

            public bool IsContactOnPopup(Point ptScreen)
            {
                Popup popup = m_myMenuItem.Template.FindName("PART_Popup", m_myMenuItem) as Popup;
                if (popup == null || popup.IsOpen == false)
                    return false;

                Point pt = popup.Child.PointFromScreen(ptScreen);
                UIElement element = popup.Child.InputHitTest(pt) as UIElement;

                return !(element == null);
            }

            public UIElement GetRelatedUIElement()
            {
                return m_myMenuItem;
            }

            public bool HandlesElement(UIElement el)
            {
                return m_myMenuItem.IsAncestorOf(el);
            }
            /// <summary>
            /// The pointer that brings the count to 1 opens the submenu. Each later pointer, while
            /// earlier ones stay down, is hit-tested against the popup and handled as a click. E.g.
            /// two downs take the count to 1 and then 2, and the second lands on the submenu item
            /// under it.
            /// </summary>
            public PointerType OnPointerDown(int ID, Point pt)
            {
                m_iTotalPointers++;

                if (m_iTotalPointers == 1)
                {
                    m_myMenuItem.IsSubmenuOpen = true;
                }
                else
                {
                    Popup popup = m_myMenuItem.Template.FindName("PART_Popup", m_myMenuItem) as Popup;
                    Debug.Assert(popup != null);

                    if (popup != null)
                    {
                        // Maps the point from the menu item's coordinates through screen space
                        // into the popup child's coordinates before hit testing.
                        Point ptHit = popup.Child.PointFromScreen(m_myMenuItem.PointToScreen(pt));
                        UIElement element = popup.Child.InputHitTest(ptHit) as UIElement;

                        HandleClickDirectly(element);
                    }
                }
                
                return PointerType.PT_DEFAULT;
            }
            public void OnPointerUp(int ID, Point pt, bool PointStillOn)
            {
                m_iTotalPointers--;

                if (m_iTotalPointers == 0)
                {
                    m_myMenuItem.IsSubmenuOpen = false;
                }
            }
            public PointerType OnPointerMove(int ID, Point pt, bool PointStillOn)
            {
                return PointerType.PT_DEFAULT;
            }
        }

        public class MPScrollViewer : MultiTouchClient
        {
            /// <summary>
            /// ID of the pointer driving the scroll, or -1 when none; a new action starts only
            /// while no pointer holds it.
            /// </summary>
            int m_pointerid;
            /// <summary>
            /// Last pointer position in track coordinates, used to turn each move into a value
            /// change.
            /// </summary>
            Point m_ptLast;
            /// <summary>
            /// Whether the pointer is still on the repeat button; ButtonTick scrolls only while
            /// this is true.
            /// </summary>
            bool bMouseInButton;
            DispatcherTimer myTimer;

            Track m_track = null;
            /// <summary>
            /// True when the press landed on the thumb, so later moves drag it; a press elsewhere
            /// on the track jumps once and does not drag.
            /// </summary>
            bool bDragThumb = false;

            RepeatButton m_button = null;
            ScrollViewer m_viewer = null;

            public MPScrollViewer(ScrollViewer viewer)
            {
                m_pointerid = -1;
                m_viewer = viewer;
            }

            public UIElement GetRelatedUIElement()
            {
                return m_viewer;
            }

            public bool IsContactOnPopup(Point ptScreen)
            {
                return false;
            }

            /// <summary>
            /// Runs every RepeatButton.Interval milliseconds while the pointer stays on the button.
            /// It runs the button's own command, as a click does, so each scroll bar button
            /// scrolls its own way.
            /// </summary>
            public void ButtonTick(object sender, EventArgs e)
            {
                // A button whose Command is not a RoutedCommand makes each tick do nothing.
                System.Windows.Input.RoutedCommand command = m_button.Command as System.Windows.Input.RoutedCommand;
                if (bMouseInButton && null != command)
                    command.Execute(m_button.CommandParameter, m_button);
            }
            public PointerType OnPointerDown(int ID, Point pt)
            {
                // Walking up from the hit element, the nearest RepeatButton or Track, matched by
                // exact type, decides what the press does.
                if (m_pointerid == -1)
                {
                    m_pointerid = ID;

                    UIElement element = m_viewer.InputHitTest(pt) as UIElement;

                    while (element != null)
                    {
                        if (element.GetType() == typeof(RepeatButton))
                        {
                            m_button = (RepeatButton)element;

                            bMouseInButton = true;

                            // Fires once right away, then the timer repeats at the button's
                            // Interval in milliseconds until the pointer lifts.
                            ButtonTick(this, EventArgs.Empty);

                            myTimer = new DispatcherTimer();
                            myTimer.Interval = new TimeSpan(0, 0, 0, 0, m_button.Interval);
                            myTimer.Tick += new EventHandler(ButtonTick);
                            myTimer.IsEnabled = true;

                            return PointerType.PT_DEFAULT;
                        }

                        if (element.GetType() == typeof(Track))
                        {
                            m_track = (Track)element;

                            // pt arrives in the viewer's coordinates, but Track methods need the
                            // track's own coordinates.
                            pt = m_viewer.TranslatePoint(pt, m_track);

                            m_ptLast = pt;

                            // A press away from the thumb sets the offset to the track value at
                            // that point, taking track values as scroll offsets.
                            if (GetParentOfType(m_track.InputHitTest(pt) as UIElement, typeof(Thumb)) == null)
                            {
                                double dT = m_track.ValueFromPoint(pt);

                                if (m_track.Orientation == Orientation.Horizontal)
                                    m_viewer.ScrollToHorizontalOffset(dT);
                                else
                                    m_viewer.ScrollToVerticalOffset(dT);

                                // Snap it

                                bDragThumb = false;
                            }
                            else
                            {
                                bDragThumb = true;
                            }

                            return PointerType.PT_DEFAULT;
                        }

                        element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
                    }

                    // Reached when no RepeatButton or Track lies above the hit element;
                    // GetScrollViewerFromItemHit creates this adapter only for hits under one of
                    // them.
                    Debug.Assert(false);
                }

                return PointerType.PT_DEFAULT;
            }
            public bool HandlesElement(UIElement el)
            {
                return m_viewer.IsAncestorOf(el);
            }
            public void OnPointerUp(int ID, Point pt, bool PointStillOn)
            {
                // Only the pointer that started the action can end it; stopping the timer ends the
                // repeat scrolling.
                if (ID != m_pointerid)
                    return;

                m_pointerid = -1;

                if (myTimer != null)
                {
                    myTimer.Stop();
                    myTimer = null;
                }
            }
            public PointerType OnPointerMove(int ID, Point pt, bool PointStillOn)
            {
                if (m_track != null)
                {
                    pt = m_viewer.TranslatePoint(pt, m_track);

                    // Moves from other pointers, or after a press that missed the thumb, are
                    // reported as ignored.
                    if (ID != m_pointerid || bDragThumb == false)
                    {
                        return PointerType.PT_IGNORED;
                    }

                    // ValueFromDistance turns the pixel change into a value change, and the sum is
                    // clamped to the track's range. E.g. Minimum 0, Maximum 100, Value 95 and a
                    // change of 10 give 105, clamped to 100.
                    double dNew = m_track.ValueFromDistance(pt.X - m_ptLast.X, pt.Y - m_ptLast.Y);

                    double d = m_track.Value + dNew;

                    m_ptLast = pt;

                    d = Math.Max(d, m_track.Minimum);
                    d = Math.Min(d, m_track.Maximum);

                    if (m_track.Orientation == Orientation.Horizontal)
                        m_viewer.ScrollToHorizontalOffset(d);
                    else
                        m_viewer.ScrollToVerticalOffset(d);
                }

                if (m_button != null)
                {
                    // Pauses or resumes ButtonTick's scrolling as the pointer leaves or returns to
                    // the button, without stopping the timer.
                    bMouseInButton = PointStillOn;
                }


                return PointerType.PT_DEFAULT;
            }
        }
        
        /// <summary>
        /// Starts with the element itself and climbs the visual tree, matching the exact runtime
        /// type only, so subclasses don't match. A null element, or a parent that is not a
        /// UIElement, ends the walk with null.
        /// </summary>
        public static UIElement GetParentOfType(UIElement element, Type t)
        {
            while (element != null)
            {
                if (element.GetType() == t)
                {
                    return element;
                }
                element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
            }
                return null;
        }

        /// <summary>
        /// Returns the element itself or its nearest visual ancestor implementing MultiTouchClient,
        /// or null.
        /// </summary>
        public static MultiTouchClient FindMultitouchClient(UIElement element)
        {
            while (element != null)
            {
                MultiTouchClient touch = element as MultiTouchClient;

                if (touch != null)
                    return touch;

                element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
            }

            return null;
        }

        /// <summary>
        /// RepeatButtons are checked first: a hit inside one returns its enclosing ScrollViewer, or
        /// null, without checking for a Track. Otherwise a hit inside a Track returns that Track's
        /// ScrollViewer.
        /// </summary>
        public static ScrollViewer GetScrollViewerFromItemHit(UIElement element)
        {
            UIElement button = GetParentOfType(element, typeof(RepeatButton));

            if (button != null)
                return GetParentOfType(button, typeof(ScrollViewer)) as ScrollViewer;

            UIElement track = GetParentOfType(element, typeof(Track));

            if (track != null)
            {
                return GetParentOfType(track, typeof(ScrollViewer)) as ScrollViewer;
            }

            return null;
        }

        /// <summary>
        /// Flips the nearest enclosing CheckBox, leaving an indeterminate (null) state as null, and
        /// returns whether a CheckBox was found.
        /// </summary>
        public static bool HandleReleaseDirectly(UIElement element)
        {
            CheckBox t = GetParentOfType(element, typeof(CheckBox)) as CheckBox;

            if (t != null)
            {
                t.IsChecked = t.IsChecked == null ? null : !t.IsChecked;
               
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the enclosing controls in a fixed order. A RepeatButton counts as handled with no
        /// change, a RadioButton or CheckBox has IsChecked flipped with null left as is, and a
        /// ComboBoxItem has IsSelected flipped. Returns false when none encloses the element,
        /// including for null.
        /// </summary>
        public static bool HandleClickDirectly(UIElement element)
        {
            RepeatButton b = GetParentOfType(element, typeof(RepeatButton)) as RepeatButton;

            if (b != null)
            {
                return true;
            }

            RadioButton r = GetParentOfType(element, typeof(RadioButton)) as RadioButton;

            if (r != null)
            {
                r.IsChecked = r.IsChecked == null ? null : !r.IsChecked;

                return true;
            }

            CheckBox t = GetParentOfType(element, typeof(CheckBox)) as CheckBox;

            if (t != null)
            {
                t.IsChecked = t.IsChecked == null ? null : !t.IsChecked;

                return true;
            }

            ComboBoxItem item = GetParentOfType(element, typeof(ComboBoxItem)) as ComboBoxItem;

            if (item != null)
            {
                item.IsSelected = !item.IsSelected;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Order matters: an existing MultiTouchClient wins, then scroll bar parts, so a scroll bar
        /// inside a combo drop-down or a menu goes to the ScrollViewer adapter. Each call creates a
        /// new adapter, so pointer counts belong to that instance only.
        /// </summary>
        public static MultiTouchClient GetMultipointHandlerForPrimitive(UIElement element)
        {
            MultiTouchClient touchElement = FindMultitouchClient(element);

            if (touchElement != null)
                return touchElement;

            ScrollViewer s = GetScrollViewerFromItemHit(element);

            if (s != null)
            {
                return new MPScrollViewer(s);
            }

            //Find Combobox parent

            ToggleButton t = GetParentOfType(element, typeof(ToggleButton)) as ToggleButton;

            // Only a ToggleButton in a combo box matches here, since the adapter needs the combo.
            if (t != null && GetParentOfType(t, typeof(ComboBox)) != null)
            {
                return new MPComboBoxToggleButton(t);
            }

            ContextMenu c = GetParentOfType(element, typeof(ContextMenu)) as ContextMenu;

            if (c != null)
            {
                return new MPContextMenu(c);
            }

            MenuItem menuItem = GetParentOfType(element, typeof(MenuItem)) as MenuItem;

            if (menuItem != null)
            {
                return new MPMenuItem(menuItem);
            }

            return null;
        }

    }
}
