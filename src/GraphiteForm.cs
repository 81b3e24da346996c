using System.Drawing;
using System.Windows.Forms;

namespace StPlayer
{
    /// <summary>
    /// Borderless dark window; DragWindow lets a title or the form itself move it with the left
    /// button.
    /// </summary>
    public class GraphiteForm : Form
    {
        public GraphiteForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            BackColor = GraphiteTheme.Background;
            ForeColor = GraphiteTheme.Text;
        }

        protected void DragWindow(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !(sender is Control control))
                return;
            // The control keeps the mouse captured while the button is down, so its MouseMove
            // events follow the cursor even outside the window.
            Size grab = (Size)Cursor.Position - (Size)Location;
            void Release(object s, MouseEventArgs m)
            {
                control.MouseMove -= Follow;
                control.MouseUp -= Release;
            }
            void Follow(object s, MouseEventArgs m)
            {
                if (m.Button == MouseButtons.Left)
                    Location = Cursor.Position - grab;
                else
                    Release(s, m);
            }
            control.MouseMove += Follow;
            control.MouseUp += Release;
        }
    }

    public enum GraphiteGlyph
    {
        None,
        Radio,
        Play,
        Stop,
        Close,
        Minimize,
        Chevron,
        Stations,
        Plus,
        Trash,
        Information
    }

    internal enum PlaybackState
    {
        Stopped,
        Playing,
        Buffering
    }

    internal static class SupportClass
    {
        /// <summary>
        /// File name for the saved configuration.
        /// </summary>
        internal const string ConfigFileName = "Configuration.json";
    }
}
