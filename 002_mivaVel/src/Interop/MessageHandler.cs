/*
 * Hooks the root window's Win32 message loop and passes each message to subscribers of OnMessage.
 * Send and Post wrap SendMessage and PostMessage. Initialize registers a message ID for a fixed
 * string, then installs the hook on the root's HwndSource, either right away or once the root
 * loads. Later calls only log and return.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Diagnostics;
using mivaVel.Table;

namespace mivaVel.Interop
{
  public static class MessageHandler
  {

      private const string APPLICATION_MSG_STRING = "TABLE SOFTWARE";

      /// <summary>
      /// Zero until Initialize runs. After that it holds the ID RegisterWindowMessage returned,
      /// which is the same in every process that registers the same string.
      /// </summary>
      public static int APPLICATION_MSG = 0;


      [DllImport("user32.dll")]
      private static extern IntPtr RegisterWindowMessage(string lpProcName);

      [DllImport("user32.dll")]
      private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

      [DllImport("user32.dll")]
      private static extern IntPtr PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

      private static Boolean m_Initialized = false;

      public delegate IntPtr WndProcHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);
      private static WndProcHandler m_messageHandlers;
      /// <summary>
      /// The custom accessors update the delegate field with a compare-and-swap loop. Each pass
      /// combines or removes the handler against the value just read, and stores the result only if
      /// the field still holds that value, retrying otherwise. This way concurrent subscriptions
      /// are not lost and no lock is needed.
      /// </summary>
      public static event WndProcHandler OnMessage
      {
          add
          {
              WndProcHandler oldHandler;
              WndProcHandler currentHandler = m_messageHandlers;

              do
              {
                  oldHandler = currentHandler;
                  WndProcHandler newHandler =
                        (WndProcHandler)Delegate.Combine(oldHandler, value);
                  currentHandler =
                         System.Threading.Interlocked.CompareExchange(ref m_messageHandlers,
                                                newHandler, oldHandler);
              } while (currentHandler != oldHandler);
          }
          remove
          {
              WndProcHandler oldHandler;
              WndProcHandler currentHandler = m_messageHandlers;

              do
              {
                  oldHandler = currentHandler;
                  WndProcHandler newHandler =
                        (WndProcHandler)Delegate.Remove(oldHandler, value);
                  currentHandler =
                         System.Threading.Interlocked.CompareExchange(ref m_messageHandlers,
                                                newHandler, oldHandler);
              } while (currentHandler != oldHandler);
          }
      }

      public static void Initialize()
      {

          if (m_Initialized)
          {
              Debug.WriteLine("MessageHandler already initialized.");
              return;
          }

          // The flag is set before the hook is installed, so later calls never add a second hook.
          m_Initialized = true;

          APPLICATION_MSG = RegisterWindowMessage(APPLICATION_MSG_STRING).ToInt32();

          if (TableManager.RootControl.IsLoaded)
          {
              Control_Loaded(null, null);
          }
          else
          {
              TableManager.RootControl.Loaded += new RoutedEventHandler(Control_Loaded);
          }
      }

      static void Control_Loaded(object sender, RoutedEventArgs e)
      {
          // The cast assumes the root is shown through an HwndSource, which is the case for a WPF
          // Window.
          System.Windows.Interop.HwndSource source = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(TableManager.RootControl);
          source.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));
      }

      /// <summary>
      /// All subscribers run in turn and share one handled flag. Their return values are dropped,
      /// and zero is always returned to WPF.
      /// </summary>
      private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
      {
          if (m_messageHandlers != null)
          {
              m_messageHandlers(hwnd, msg, wParam, lParam, ref handled);
          }

          return IntPtr.Zero;
      }

      /// <summary>
      /// Send waits until the target window has processed the message, while Post queues it and
      /// returns at once.
      /// </summary>
      public static IntPtr Send(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
      {
          return SendMessage(hwnd, msg, wParam, lParam);
      }

      public static IntPtr Post(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
      {
          return PostMessage(hwnd, msg, wParam, lParam);
      }
  }
}
