/*
 * Switches the process to per-monitor DPI awareness through Shcore.dll when that library can be
 * loaded, and does nothing otherwise. Failures are ignored.
 */
using System;
using System.Runtime.InteropServices;

namespace EdiComplianceEditor
{
    public static class HDPIWrapper
    {
        private enum DpiAwareness
        {
            None = 0,
            SystemAware = 1,
            PerMonitorAware = 2,
        }

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern IntPtr LoadLibrary(
           [MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        [DllImport("Shcore.dll")]
        private static extern int SetProcessDpiAwareness(int PROCESS_DPI_AWARENESS);

        /// <summary>
        /// Loading the library is the existence test: a zero handle means it is absent, and then
        /// the Shcore import is not called.
        /// </summary>
        private static bool LibraryExists(string fileName) => LoadLibrary(fileName) != IntPtr.Zero;

        public static void SetHDPI()
        {
            try
            {
                if (LibraryExists("Shcore.dll"))
                    SetProcessDpiAwareness((int)DpiAwareness.PerMonitorAware);
            }
            catch
            {

            }

        }

         
    }
}
