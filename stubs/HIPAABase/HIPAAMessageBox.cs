// Stand-in for the base library's message boxes (HIPAABase.Messages.HIPAAMessageBox): plain MessageBox wrappers.
using System.Windows.Forms;

namespace HIPAABase.Messages
{
    public static class HIPAAMessageBox
    {
        public static void ShowError(string message, string caption) =>
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

        public static void ShowWarning(string message, string caption) =>
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        public static void ShowSuccess(string message, string caption) =>
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
}
