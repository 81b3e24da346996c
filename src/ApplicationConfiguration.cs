using System.Windows.Forms;

namespace StPlayer
{
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Per-monitor DPI mode lets forms receive DpiChanged when moved between monitors with
            // different scaling.
            Application.SetHighDpiMode(HighDpiMode.PerMonitorV2);
        }
    }
}
