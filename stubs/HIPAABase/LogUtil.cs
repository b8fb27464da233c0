// Stand-in for the base library's logging state and log interface (HIPAABase.LogUtil, HIPAABase.ILog).
namespace HIPAABase
{
    public static class LogUtil
    {
        /// <summary>
        /// True while the program runs with windows; false on the command line, where errors are
        /// written but not shown.
        /// </summary>
        public static bool FormIsVisible { get; set; }

        /// <summary>
        /// Set by any error logged during the run; Main then exits with -1.
        /// </summary>
        public static bool ErrorsHappened { get; set; }
    }

    /// <summary>
    /// The program's log, as the licence classes take it.
    /// </summary>
    public interface ILog
    {
        void ErrorMessage(string message, string caption);
    }
}
