/*
 * Wraps the Windows calls behind a low-level keyboard hook and window focus, guarding the ones
 * that would fail elsewhere. SetHook and UnhookWindows are meant as a pair: the id from one goes
 * to the other, and zero means no hook on either side. The caller's proc should pass each key on
 * through CallNextHookEx and must keep its delegate alive while hooked, since native code holds
 * only a pointer to it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace HipaaCustomControls.ScreenCapture
{
    /// <summary>
    /// The user32 and kernel32 calls of the Ctrl+I keyboard hook. Only Windows has them: elsewhere
    /// SetHook sets no hook and SetForegroundWindow does nothing.
    /// </summary>
    public static class ApiUtil
    {
        private const int WH_KEYBOARD_LL = 13;

        /// <summary>
        /// nint parameters match the native pointer width in both 32-bit and 64-bit processes.
        /// </summary>
        public delegate nint LowLevelKeyboardProc(int nCode, nint wParam, nint lParam);

        /// <summary>
        /// Under Mono on Linux or macOS the platform is not Win32NT, so the guarded calls return
        /// early.
        /// </summary>
        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Hooks every key press of the desktop to proc. Returns the hook id, or zero when no hook
        /// was set.
        /// </summary>
        public static nint SetHook(LowLevelKeyboardProc proc)
        {
            if (!IsWindows)
                return IntPtr.Zero;
            using (Process curProcess = Process.GetCurrentProcess())
            using (ProcessModule curModule = curProcess.MainModule)
            {
                // A thread id of 0 hooks every thread on the desktop. SetWindowsHookEx returns
                // zero on failure, so zero from SetHook means either failure or no Windows.
                return SetWindowsHookEx(WH_KEYBOARD_LL, proc, GetModuleHandle(curModule.ModuleName), 0);
            }
        }

        public static void UnhookWindows(nint hookId)
        {
            // Zero is skipped, so the result of SetHook can be passed back unchecked.
            if (hookId != IntPtr.Zero)
                UnhookWindowsHookEx(hookId);
        }

        public static bool SetForegroundWindow(nint hWnd)
        {
            // The && short-circuits, so the user32 entry point is never bound when not on Windows.
            return IsWindows && SetForegroundWindowNative(hWnd);
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern nint SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, nint hMod, uint dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UnhookWindowsHookEx(nint hhk);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern nint CallNextHookEx(nint hhk, int nCode, nint wParam, nint lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern nint GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Unlike SetForegroundWindow, this and GetWindowThreadProcessId have no platform check.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern nint GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(nint hWnd, out uint lpdwProcessId);

        /// <summary>
        /// The EntryPoint rename lets the guarded public wrapper keep the native name.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindowNative(nint hWnd);
    }
}
