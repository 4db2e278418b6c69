/*
 * Wraps a native document-scanner library in one shared instance that is created lazily.
 * GetInstance builds the instance under a lock and runs native initialization once. The mReady
 * flag, set by Initialize, guards every wrapper method, so no native call is made until
 * initialization has succeeded. Release clears the flag, and the finalizer releases the device
 * only while the flag is still set.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace mivaVel.Legacy
{
    internal class MPDocumentCameraWrapper
    {
        private static MPDocumentCameraWrapper theInstance = null;
        /// <summary>
        /// Serializes GetInstance so that two threads racing on first use cannot both construct the
        /// instance or both run native initialization.
        /// </summary>
        private static readonly object threadlock = new object();

        /// <summary>
        /// True only between a successful native init and the first Release. Every public method
        /// checks it before calling into the DLL.
        /// </summary>
        private bool mReady;

        private const string DLLNAME = "libDocumentScannerWrapper.dll";

        #region MSDK dll functions
        /// <summary>
        /// The I1 return marshalling reads a one-byte C++ bool instead of the default four-byte
        /// Win32 BOOL, so the native success flags are read correctly.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "fnInitDocumentScanner")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnInitDocumentScanner();
        [DllImport(DLLNAME, EntryPoint = "fnGrabImage")]
        private static extern System.IntPtr fnGrabImage(out int length);
        [DllImport(DLLNAME, EntryPoint = "fnGetFPS")]
        private static extern int fnGetFPS();
        [DllImport(DLLNAME, EntryPoint = "fnZoomIn")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnZoomIn();
        [DllImport(DLLNAME, EntryPoint = "fnZoomOut")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnZoomOut();
        [DllImport(DLLNAME, EntryPoint = "fnFocusIn")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnFocusIn();
        [DllImport(DLLNAME, EntryPoint = "fnFocusOut")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnFocusOut();
        [DllImport(DLLNAME, EntryPoint = "fnAutoFocus")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnAutoFocus();
        [DllImport(DLLNAME, EntryPoint = "fnBrightnessUp")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnBrightnessUp();
        [DllImport(DLLNAME, EntryPoint = "fnBrightnessDown")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnBrightnessDown();
        [DllImport(DLLNAME, EntryPoint = "fnGetDocumentCameraStatus")]
        private static extern int fnGetDocumentCameraStatus();
        [DllImport(DLLNAME, EntryPoint = "fnReleaseDocumentScanner")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool fnReleaseDocumentScanner();
        #endregion

        private MPDocumentCameraWrapper() { }
        /// <summary>
        /// Releases the device only if initialization had succeeded and Release has not run.
        /// </summary>
        ~MPDocumentCameraWrapper()
        {
            if (mReady)
                fnReleaseDocumentScanner();
        }
        public static MPDocumentCameraWrapper GetInstance()
        {
            lock (threadlock)
            {
                if (theInstance == null)
                {
                    theInstance = new MPDocumentCameraWrapper();
                    // When initialization fails this call returns null, but theInstance stays
                    // assigned.
                    if (!theInstance.Initialize())
                        return null;
                }
                return theInstance;
            }
        }
        private bool Initialize()
        {
            try
            {
                // An exception here, for example when the DLL or an entry point cannot be loaded,
                // is caught below and leaves mReady false instead of escaping GetInstance.
                mReady = fnInitDocumentScanner();
            }
            catch (System.Exception e)
            {
                mReady = false;
                Debug.WriteLine(e.Message);
            }
            return mReady;
        }
        /// <summary>
        /// FocusIn and the other control methods below return false without touching the DLL while
        /// the scanner is not ready. Otherwise they pass through the native success flag.
        /// </summary>
        public bool FocusIn()
        {
            if (!mReady)
                return false;
            else
                return fnFocusIn();
        }
        public bool FocusOut()
        {
            if (!mReady)
                return false;
            else
                return fnFocusOut();
        }
        public bool AutoFocus()
        {
            if (!mReady)
                return false;
            else
                return fnAutoFocus();
        }
        public bool BrightnessUp()
        {
            if (!mReady)
                return false;
            else
                return fnBrightnessUp();
        }
        public bool BrightnessDown()
        {
            if (!mReady)
                return false;
            else
                return fnBrightnessDown();
        }
        public bool ZoomIn()
        {
            if (!mReady)
                return false;
            else
                return fnZoomIn();
        }
        public bool ZoomOut()
        {
            if (!mReady)
                return false;
            else
                return fnZoomOut();
        }
        public int GetFPS()
        {
            // -1 stands for not initialized, as in GetStatus.
            if (!mReady)
                return -1;
            else
                return fnGetFPS();
        }
        public bool Release()
        {
            if (!mReady)
                return false;
            // The flag is cleared before the native call, so even a failed native release stops
            // later calls and the finalizer from reaching the DLL. A second Release therefore
            // returns false at once.
            mReady = false;
            return fnReleaseDocumentScanner();
        }
        /// <summary>
        /// The -1 returned when the scanner is not ready is the same sentinel that GetFPS uses.
        /// </summary>
        public int GetStatus()
        {
            if (!mReady)
                return -1;
            else
                return fnGetDocumentCameraStatus();
        }
        /// <summary>
        /// Returns null when the scanner is not ready, when the native length is zero or negative,
        /// or when the pointer is null. Otherwise it returns a managed copy of len bytes.
        /// </summary>
        public byte[] GetImage()
        {
            byte[] imageArray = null;
            if (!mReady)
                return null;
            else
            {
                IntPtr ip = (IntPtr)(0);
                int len = 0;
                ip = fnGrabImage(out len);
                if (len > 0 && ip != IntPtr.Zero)
                {
                    imageArray = new byte[len];
                    try
                    {
                        Marshal.Copy(ip, imageArray, 0, len);
                        // The buffer is freed only after the copy has finished, so the managed
                        // array never refers to freed native memory.
                        Marshal.FreeHGlobal(ip);
                    }
                    catch (Exception e)
                    {
                        // The exception is logged, and the array allocated above is still returned
                        // to the caller.
                        Debug.WriteLine("error at getting image " + e.ToString());
                    }
                }
                return imageArray;
            }
        }
    }
}
