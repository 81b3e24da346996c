using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StPlayer.Tests;

/// <summary>
/// Finds controls by their designer names, pumps messages while waiting, and acts on modal
/// dialogs from a timer so that no test waits on a dialog that nothing closes.
/// </summary>
internal static class Ui {
    public static T Find<T>(Control root, string name) where T : Control
        => (T)root.Controls.Find(name, true).Single();

    public static void Click(Control root, string name)
        => Find<Button>(root, name).PerformClick();

    public static void ClickText(Form form, string text)
        => form.Controls.OfType<Button>().Single(button => button.Text == text).PerformClick();

    public static void WaitFor(Func<bool> condition, int seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition()) {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "Timed out waiting for the window.");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Runs act on the next open form of type T once it shows, then closes it if act did not.
    /// </summary>
    public static void WhenShown<T>(Action<T> act) where T : Form
    {
        System.Windows.Forms.Timer timer = new() { Interval = 50 };
        timer.Tick += (_, _) => {
            if (Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible) is not T form) {
                return;
            }
            timer.Dispose();
            act(form);
            if (form.Visible) {
                form.Close();
            }
        };
        timer.Start();
    }

    public static string TempFolder()
        => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "srplayer-" + Guid.NewGuid().ToString("N"))).FullName;
}
