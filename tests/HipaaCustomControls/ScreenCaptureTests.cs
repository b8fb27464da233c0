using HipaaCustomControls.ScreenCapture;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Mono's WinForms drives the one X display from each thread that shows a window, and two test
// threads showing windows at once can crash it: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ScreenCaptureTests
    {
        [Fact]
        public void ShowScreenCaptureOpensTheCaptureOfTheScreen()
        {
            // A failure shows a message box; closing it lets the assertions below fail.
            using (var timer = new Timer { Interval = 200 })
            using (var caller = new ScreenCaptureCaller(1, owner => { }))
            {
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
                timer.Start();
                caller.ShowScreenCapture();
                var form = Application.OpenForms.OfType<FrmScreenCapture>().Single();
                try
                {
                    Assert.True(form.Visible);
                    var picture = (PictureBox)form.Controls.Find("picCapture", true).Single();
                    Assert.Equal(Screen.PrimaryScreen.Bounds.Size, picture.Image.Size);
                }
                finally
                {
                    form.Close();
                }
            }
        }
    }
}
