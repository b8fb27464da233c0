using HIPAABase;
using HIPAABase.Messages;
using System;

namespace ComplianceEditorBase.Classes
{
    public class EdiEditorLog : ILog
    {
        public static EdiEditorLog Instance { get; } = new EdiEditorLog();

        /// <summary>
        /// The inverse of LogUtil.FormIsVisible: the command line sets it, and Main's catch then
        /// shows no message box either.
        /// </summary>
        public bool WithoutMessage
        {
            get => !LogUtil.FormIsVisible;
            set => LogUtil.FormIsVisible = !value;
        }

        /// <summary>
        /// Marks the run as failed, writes the error to the console and, with windows, shows it.
        /// </summary>
        public void ErrorMessage(string message, string caption)
        {
            LogUtil.ErrorsHappened = true;
            Console.WriteLine($"{caption}: {message}");
            if (!WithoutMessage)
            {
                HIPAAMessageBox.ShowError(message, caption);
            }
        }
    }
}
