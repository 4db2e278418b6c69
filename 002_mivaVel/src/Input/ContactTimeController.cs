/*
 * Lazily created singleton, built under a double-checked lock on a volatile field, that reports
 * milliseconds elapsed since StartTimer was last called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace mivaVel.Input
{
    public sealed class ContactTimeController
    {
        //The startup time, controlling all contacts that are reported...
        private int m_startTime;

        private static volatile ContactTimeController m_Instance;
        private static object m_SyncRoot = new Object();

        private ContactTimeController()
        {
            m_startTime = 0;
        }

        public static ContactTimeController Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    lock (m_SyncRoot)
                    {
                        if (m_Instance == null)
                            m_Instance = new ContactTimeController();
                    }
                }

                return m_Instance;
            }
        }

        public void StartTimer()
        {
            m_startTime = Environment.TickCount;
        }

        public int GetCurrentTime()
        {
            // Before any StartTimer call the start is 0, so this returns the raw
            // Environment.TickCount. In unchecked arithmetic the int subtraction stays correct
            // across a TickCount wraparound.
            return (Environment.TickCount - m_startTime);
        }
    }
}
