/*
 * Static shared settings for screen capture: login defaults, main window size, and the project id
 * that ScreenCaptureCaller sets.
 */
using System.Drawing.Imaging;

namespace HipaaCustomControls.ScreenCapture {
    public static class Settings {

        public static string username = "guest";
        public static string password = "<password>";

        public static string domain;
        public static string EmailAddress;

        public static int main_window_width = 1200;
        public static int main_window_height = 800;

        public static int project_id;
    }
}
