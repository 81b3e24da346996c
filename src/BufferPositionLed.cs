/*
 * Draws a one-pixel vertical marker over a track, placed horizontally at Value as a fraction of
 * Maximum. Both setters clamp so that 0 ≤ Value ≤ Maximum, and they repaint only when the stored
 * value actually changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace StPlayer;

public sealed class BufferPositionLed : Control {
    private int currentValue;
    /// <summary>
    /// Kept at 1 or more by the setter, so the division in OnPaint never divides by zero.
    /// </summary>
    private int maximum = 20000;

    public BufferPositionLed()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
            | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        BackColor = GraphiteTheme.Track;
        ForeColor = GraphiteTheme.Accent;
        Size = new Size(25, 12);
        TabStop = false;
    }

    [Category("Behavior")]
    [DefaultValue(20000)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Maximum {
        get => maximum;
        set {
            if (value < 1) {
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
            if (maximum == value) {
                return;
            }
            maximum = value;
            // Lowering the maximum pulls the value down with it, so the marker stays inside the
            // track.
            currentValue = Math.Min(currentValue, maximum);
            Invalidate();
        }
    }

    [Category("Behavior")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Value {
        get => currentValue;
        set {
            // Out-of-range input is clamped rather than rejected: -5 becomes 0, and 25000 with a
            // maximum of 20000 becomes 20000.
            int next = Math.Min(Math.Max(value, 0), maximum);
            if (next == currentValue) {
                return;
            }
            currentValue = next;
            Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        e.Graphics.Clear(BackColor);
        // Leaves no room for the marker inside the one-pixel border, so only the background is
        // drawn.
        if (ClientSize.Width <= 2 || ClientSize.Height <= 2) {
            return;
        }

        // Maps the value onto x from 1 to Width-2. With a width of 25 and a value of 10000 out of
        // 20000, x = 1 + round(0.5 × 22) = 12. A full value gives 23.
        int x = 1 + (int)Math.Round((double)currentValue / maximum * (ClientSize.Width - 3));
        using SolidBrush brush = new(ForeColor);
        e.Graphics.FillRectangle(brush, x, 1, 1, ClientSize.Height - 2);
    }
}
