/*
 * Owner-drawn flat button. It paints a rounded fill whose colour depends on Primary, Quiet, hover
 * and press state, plus an optional glyph and single-line text. Mouse overrides keep the hover and
 * pressed flags current and invalidate, so OnPaint always redraws from them. Key events and
 * mnemonics are swallowed before the base button sees them. Sizes scale from 96-DPI values by the
 * Graphics DPI.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace StPlayer;

public sealed class GraphiteButton : Button {
    private bool hover;
    /// <summary>
    /// Set only by the left button. It is cleared on mouse up, on lost capture and when Enabled
    /// changes.
    /// </summary>
    private bool pressed;
    private GraphiteGlyph glyph = GraphiteGlyph.None;
    private bool primary;
    private bool quiet;
    private bool glyphOnRight;

    public GraphiteButton()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
            | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        FlatStyle = FlatStyle.Flat;
        FlatAppearance.BorderSize = 0;
        BackColor = GraphiteTheme.Surface;
        ForeColor = GraphiteTheme.Text;
        UseVisualStyleBackColor = false;
        Cursor = Cursors.Hand;
        TabStop = false;
        Size = new Size(110, 36);
    }

    [Category("Appearance")]
    [DefaultValue(GraphiteGlyph.None)]
    public GraphiteGlyph Glyph {
        get => glyph;
        set { glyph = value; Invalidate(); }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool Primary {
        get => primary;
        set { primary = value; Invalidate(); }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool Quiet {
        get => quiet;
        set { quiet = value; Invalidate(); }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool GlyphOnRight {
        get => glyphOnRight;
        set { glyphOnRight = value; Invalidate(); }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        hover = true;
        Invalidate();
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        hover = false;
        Invalidate();
        base.OnMouseLeave(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        pressed = e.Button == MouseButtons.Left;
        Invalidate();
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        pressed = false;
        Invalidate();
        base.OnMouseUp(e);
    }

    protected override void OnMouseCaptureChanged(EventArgs e)
    {
        // If capture is lost mid-press, the button would otherwise stay drawn pressed.
        if (!Capture) {
            pressed = false;
        }
        Invalidate();
        base.OnMouseCaptureChanged(e);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        // Clears both flags so a re-enabled button shows no stale highlight.
        pressed = hover = false;
        Invalidate();
        base.OnEnabledChanged(e);
    }

    /// <summary>
    /// An '&amp;' in Text never triggers the button. Because DrawText also uses NoPrefix, the
    /// '&amp;' is shown literally.
    /// </summary>
    protected override bool ProcessMnemonic(char charCode)
        => false;

    /// <summary>
    /// Every key is marked handled and the base handler is not called, for key down and key up
    /// alike.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
        => e.Handled = e.SuppressKeyPress = true;

    protected override void OnKeyUp(KeyEventArgs e)
        => e.Handled = e.SuppressKeyPress = true;

    protected override bool ShowFocusCues
        => false;

    protected override void OnPaint(PaintEventArgs e)
    {
        float scale = e.Graphics.DpiX / 96f;                // Larger glyph and text at 125/150%.
        // Clears to the parent's background so the corners outside the rounded path blend in;
        // without a parent, the theme background is used.
        e.Graphics.Clear(Parent?.BackColor ?? GraphiteTheme.Background);
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // Primary takes precedence over Quiet. Quiet keeps the button's own BackColor, and plain
        // buttons use Surface.
        Color fill = Primary ? GraphiteTheme.Accent : Quiet ? BackColor : GraphiteTheme.Surface;
        // Hover and press change the fill only when the button is enabled. Primary uses fixed
        // lighter or darker shades; the others use Hover, or Surface while pressed.
        if (Enabled && (hover || pressed)) {
            fill = Primary
                ? Color.FromArgb(pressed ? 73 : 125, pressed ? 183 : 230, pressed ? 205 : 245)
                : pressed ? GraphiteTheme.Surface : GraphiteTheme.Hover;
        }

        using GraphicsPath path = GraphiteTheme.RoundedRectangle(
            new RectangleF(0, 0, Width, Height), 9f * scale);
        using SolidBrush brush = new(fill);
        e.Graphics.FillPath(brush, path);

        Color foreColor = !Enabled ? GraphiteTheme.Muted : Primary ? GraphiteTheme.AccentText : ForeColor;
        // The padding at 96 DPI is 3 for Quiet, 7 for Primary and 12 otherwise. At 120 DPI (scale
        // 1.25) these become 4, 9 and 15.
        int inset = (int)Math.Round((Quiet ? 3 : Primary ? 7 : 12) * scale);
        int glyphSize = (int)Math.Round(16f * scale);
        int gap = string.IsNullOrEmpty(Text) ? 0 : (int)Math.Round(7f * scale);
        // The width is at least 1 so that a very narrow button still yields a usable rectangle.
        Rectangle contentRect = new(inset, 0, Math.Max(1, Width - inset * 2), Height);
        TextFormatFlags textFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
            | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis;
        bool contentAtLeft = TextAlign is ContentAlignment.TopLeft or ContentAlignment.MiddleLeft
            or ContentAlignment.BottomLeft;

        if (Glyph != GraphiteGlyph.None) {
            // Measures the text without padding and caps it to the room left after the glyph and
            // the gap.
            int textWidth = string.IsNullOrEmpty(Text) ? 0
                : Math.Min(contentRect.Width - glyphSize - gap,
                    TextRenderer.MeasureText(e.Graphics, Text, Font, new Size(int.MaxValue, int.MaxValue),
                        TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Width);
            // The glyph sits at the right edge, at the left edge for left alignments, or at the
            // start of a centred glyph+gap+text block. For example, with content 86 wide, glyph
            // 16, gap 7 and text 40, glyphX = 12 + (86−63)/2 = 23.
            int glyphX = GlyphOnRight ? contentRect.Right - glyphSize
                : contentAtLeft ? contentRect.X
                : contentRect.X + Math.Max(0, (contentRect.Width - glyphSize - gap - textWidth) / 2);
            GraphiteTheme.DrawGlyph(e.Graphics, Glyph,
                new RectangleF(glyphX, (Height - glyphSize) / 2f, glyphSize, glyphSize), foreColor);

            // With the glyph on the right, the text keeps its left start and loses the glyph and
            // gap width. Otherwise the text starts just after the glyph and is exactly as wide as
            // measured.
            if (GlyphOnRight) {
                contentRect.Width -= glyphSize + gap;
            } else {
                contentRect.X = glyphX + glyphSize + gap;
                contentRect.Width = Math.Max(1, textWidth);
            }
            textFlags |= TextFormatFlags.Left;
        } else {
            // Without a glyph, every non-left alignment is centred, including the right ones.
            textFlags |= contentAtLeft ? TextFormatFlags.Left : TextFormatFlags.HorizontalCenter;
        }

        TextRenderer.DrawText(e.Graphics, Text, Font, contentRect, foreColor,
            textFlags | TextFormatFlags.NoPadding);
    }
}
