using System;
using System.Drawing;
using System.Windows.Forms;
using HipaaCustomControls;
using HipaaCustomControls.ScreenCapture;

// A form with a DatePickerWithNull and a button opening the screen capture, as a host would use them.
class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        var form = new Form { Text = "HipaaCustomControls example", ClientSize = new Size(360, 110) };
        var datePicker = new DatePickerWithNull { Location = new Point(10, 10) };
        var result = new Label { Location = new Point(10, 45), AutoSize = true };
        var showDate = new Button { Text = "Show date", Location = new Point(140, 8), Width = 90 };
        var capture = new Button { Text = "Screen capture", Location = new Point(240, 8), Width = 110 };
        form.Controls.AddRange(new Control[] { datePicker, result, showDate, capture });

        // The caller sets the Ctrl+I hook (on Windows) and opens FrmScreenCapture; the host supplies the help.
        var screenCapture = new ScreenCaptureCaller(1, owner => MessageBox.Show(owner, "Draw on the picture, then save it.", "Help"));
        showDate.Click += (s, e) => result.Text = $"Text: \"{datePicker.Text}\"  FormattedText: \"{datePicker.FormattedText}\"";
        capture.Click += (s, e) => screenCapture.ShowScreenCapture();
        form.FormClosed += (s, e) => screenCapture.Dispose();
        Application.Run(form);
    }
}
