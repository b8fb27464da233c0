/*
 * Finds the user's downloads folder: through the shell's known-folder call on Windows versions 6
 * and later, otherwise by building the path beside the documents folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace HipaaCustomControls
{
    class DownloadPath
    {
        static Guid FolderDownloads = new Guid("374DE290-123F-4565-9164-39C4925E467B");
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern int SHGetKnownFolderPath(ref Guid id, int flags, IntPtr token, out IntPtr path);

        public static string GetDownloadsPath()
        {
            string pathResult = null;

            if (Environment.OSVersion.Version.Major >= 6)
            {
                IntPtr pathPtr;
                int hr = SHGetKnownFolderPath(ref FolderDownloads, 0, IntPtr.Zero, out pathPtr);
                if (hr == 0) //S_OK
                {
                    pathResult = Marshal.PtrToStringUni(pathPtr);
                    // The shell returns the string in memory from the COM allocator, so it is
                    // freed once copied.
                    Marshal.FreeCoTaskMem(pathPtr);
                    return pathResult;
                }
            }
            // Fallback, also used when the call fails: the parent of Documents plus Downloads, so
            // C:\Users\name\Documents gives C:\Users\name\Downloads.
            pathResult = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            pathResult = Path.Combine(pathResult, "Downloads");
            return pathResult;
        }
    }
}
