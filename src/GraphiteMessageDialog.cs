#nullable enable

using System;
using System.Drawing;
using System.Windows.Forms;

namespace StPlayer;

/// <summary>
/// Themed stand-in for MessageBox: a glyph, the text, and "Sí" / "No" for a question or one
/// "Aceptar".
/// </summary>
internal sealed class GraphiteMessageDialog : GraphiteForm {
    private readonly Color glyphColor;

    private GraphiteMessageDialog(string text, MessageBoxIcon icon, bool question)
    {
        // Error and Warning share their values with Hand, Stop and Exclamation.
        glyphColor = icon is MessageBoxIcon.Error or MessageBoxIcon.Warning ? GraphiteTheme.Error : GraphiteTheme.Accent;
        Font = new Font("Segoe UI", 10F);
        Label message = new() {
            Location = new Point(64, 24),
            Text = text,
            UseMnemonic = false
        };
        message.Size = TextRenderer.MeasureText(text, Font, new Size(340, int.MaxValue), TextFormatFlags.WordBreak);
        message.MouseDown += DragWindow;
        Controls.Add(message);

        int top = Math.Max(message.Bottom, 56) + 24;
        int right = 420;
        foreach ((string caption, DialogResult result) in question
            ? new[] { ("No", DialogResult.No), ("Sí", DialogResult.Yes) }
            : new[] { ("Aceptar", DialogResult.OK) }) {
            GraphiteButton button = new() {
                DialogResult = result,
                Location = new Point(right - 110, top),
                Primary = result != DialogResult.No,
                Text = caption
            };
            Controls.Add(button);
            right -= 122;
        }

        ClientSize = new Size(440, top + 56);
        ShowInTaskbar = false;
        Text = "SRPlayer";
        MouseDown += DragWindow;
    }

    internal static DialogResult ShowMessage(IWin32Window? owner, string text, MessageBoxIcon icon, bool question)
    {
        using GraphiteMessageDialog dialog = new(text, icon, question);
        dialog.StartPosition = owner is null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
        return dialog.ShowDialog(owner);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        GraphiteTheme.DrawGlyph(e.Graphics, GraphiteGlyph.Information, new RectangleF(24, 24, 24, 24), glyphColor);
    }
}
