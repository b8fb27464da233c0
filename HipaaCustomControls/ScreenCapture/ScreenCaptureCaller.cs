using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace HipaaCustomControls.ScreenCapture
{

    /// <summary>
    /// Holds one drawn stroke: its drawing mode and the points it passes through.
    /// </summary>
    class Stroke
    {
        public DrawingMode drawingMode;
        public List<System.Drawing.Point> points = new List<System.Drawing.Point>();

        public enum DrawingMode
        {
            RedArrow = 0,
            RedMarker = 1,
            YellowHighlighter = 2
        }
    }
    public class ScreenCaptureCaller : IDisposable
    {
        private const int WM_KEYDOWN = 0x0100;

        private readonly int _projectId;
        private readonly Action<Control> _showHelp;
        /// <summary>
        /// The hook callback delegate is kept in a field so it stays referenced for as long as this
        /// instance lives.
        /// </summary>
        private readonly ApiUtil.LowLevelKeyboardProc _proc;

        public ScreenCaptureCaller(int projectId, Action<Control> showHelp)
        {
            _projectId = projectId;
            _showHelp = showHelp;
            _proc = HookCallback;
            if (_hookID == IntPtr.Zero)
            {
                _hookID = ApiUtil.SetHook(_proc);
            }
        }

        private static nint _hookID = IntPtr.Zero;

        private nint HookCallback(
            int nCode,
            nint wParam,
            nint lParam
        )
        {
            if (nCode >= 0 && wParam == WM_KEYDOWN)
            {
                // For key-down events, the first 32-bit field that lParam points to is read as the
                // virtual-key code.
                int key = Marshal.ReadInt32(lParam);
                // The exact Control match excludes Shift and Alt.
                if ((int)Keys.I == key && Keys.Control == Control.ModifierKeys)
                {
                    var foregroundWindow = ApiUtil.GetForegroundWindow();
                    ApiUtil.GetWindowThreadProcessId(
                        foregroundWindow,
                        out uint fPid
                    );
                    // Keystrokes are acted on only when the foreground window belongs to this
                    // process.
                    if (Process.GetCurrentProcess().Id == fPid)
                    {
                        ShowScreenCapture();
                    }
                }
            }

            // Every event is passed on to the next hook, whether or not it was handled, so other
            // hooks still see the key.
            return ApiUtil.CallNextHookEx(_hookID, nCode, wParam, lParam);
        }

        public void ShowScreenCapture()
        {
            try
            {
                var frmScreenCapture = new FrmScreenCapture(_showHelp);
                Settings.project_id = _projectId;
                frmScreenCapture.Show();
                ApiUtil.SetForegroundWindow(frmScreenCapture.Handle);
            }
            catch (Exception exp)
            {
                MessageBoxWithException(exp);
            }
        }

        public static string MessageFromException(Exception ex)
        {
            // Produces the message, a blank line, a label line, then the stack trace.
            return ex.Message + Environment.NewLine + Environment.NewLine + "Error occurs:" + Environment.NewLine + ex.StackTrace;
        }

        public static void MessageBoxWithException(Exception ex)
        {
            MessageBox.Show(MessageFromException(ex), ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void Dispose()
        {
            ApiUtil.UnhookWindows(_hookID);
            // The next caller installs the hook again.
            _hookID = IntPtr.Zero;
        }
    }
}
