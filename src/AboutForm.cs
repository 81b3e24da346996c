/*
 * Builds the about dialog. The constructor first runs the designer layout. It then overwrites the
 * label texts with values read from the assembly's attributes and loads an embedded logo image.
 * Both close buttons share one handler that returns OK. Dispose releases the logo bitmap that the
 * constructor created. A mouse press on the title, logo, brand label or form background goes to
 * DragWindow.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace StPlayer;

/// <summary>
/// "Acerca de" dialog: logo, product details and attribution.
/// </summary>
public class AboutForm : GraphiteForm {
    public AboutForm()
    {
        InitializeComponent();
        Assembly assembly = typeof(AboutForm).Assembly;
        // The Product attribute wins. If it is absent, the assembly's simple name replaces the
        // designer's placeholder text.
        BrandLabel.Text = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
        ProductLabel.Text = "SRPlayer";
        CompanyLabel.Text = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;
        // Takes the first AssemblyMetadata entry whose key is "Author". If there is none, the
        // label is left empty.
        AuthorLabel.Text = assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(attribute => attribute.Key == "Author")?.Value ?? string.Empty;
        CopyrightLabel.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        // Prefers the informational version, then the numeric assembly version, then an empty
        // string.
        string version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? assembly.GetName().Version?.ToString()
            ?? string.Empty;
        // Drops build metadata after '+': "1.2.0+abc123" is shown as "Versión 1.2.0". A string
        // with no '+' is kept whole.
        VersionLabel.Text = "Versión " + version.Split('+')[0];

        using Stream logoStream = assembly.GetManifestResourceStream("SRPlayer.Assets.Logo")
            ?? throw new InvalidOperationException("No se encontró el logo integrado de SRPlayer.");
        using Image source = Image.FromStream(logoStream);
        // The image is copied into a new Bitmap because Image.FromStream needs its stream open for
        // the image's lifetime, and here both the stream and the source image are disposed when
        // the constructor ends.
        LogoPicture.Image = new Bitmap(source);
    }

    private void CloseBt_Click(object? sender, EventArgs e)
    {
        // AcceptBt and CloseBt both land here, so either one ends the dialog with OK.
        DialogResult = DialogResult.OK;
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            // Disposes the bitmap made in the constructor and clears the reference, so the
            // PictureBox never holds a disposed image.
            LogoPicture?.Image?.Dispose();
            if (LogoPicture is not null) {
                LogoPicture.Image = null;
            }
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Código generado por el Diseñador de Windows Forms

    private IContainer? components = null;

    private Label TitleLabel = null!;
    private GraphiteButton CloseBt = null!;
    private PictureBox LogoPicture = null!;
    private Label BrandLabel = null!;
    private Label ProductLabel = null!;
    private Label VersionLabel = null!;
    private Label CompanyLabel = null!;
    private Label AuthorCaption = null!;
    private Label AuthorLabel = null!;
    private Label CopyrightLabel = null!;
    private GraphiteButton AcceptBt = null!;

    private void InitializeComponent()
    {
        TitleLabel = new Label();
        CloseBt = new GraphiteButton();
        LogoPicture = new PictureBox();
        BrandLabel = new Label();
        ProductLabel = new Label();
        VersionLabel = new Label();
        CompanyLabel = new Label();
        AuthorCaption = new Label();
        AuthorLabel = new Label();
        CopyrightLabel = new Label();
        AcceptBt = new GraphiteButton();
        ((ISupportInitialize)LogoPicture).BeginInit();
        SuspendLayout();
        //
        // TitleLabel
        //
        TitleLabel.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
        TitleLabel.Location = new Point(30, 12);
        TitleLabel.Margin = new Padding(4, 0, 4, 0);
        TitleLabel.Name = "TitleLabel";
        TitleLabel.Size = new Size(462, 32);
        TitleLabel.TabIndex = 0;
        TitleLabel.Text = "Acerca de…";
        TitleLabel.TextAlign = ContentAlignment.MiddleLeft;
        TitleLabel.MouseDown += DragWindow;
        //
        // CloseBt
        //
        CloseBt.AccessibleName = "Cerrar acerca de";
        CloseBt.BackColor = Color.FromArgb(17, 25, 35);
        CloseBt.FlatStyle = FlatStyle.Flat;
        CloseBt.ForeColor = Color.FromArgb(163, 179, 197);
        CloseBt.Glyph = GraphiteGlyph.Close;
        CloseBt.Location = new Point(527, 12);
        CloseBt.Margin = new Padding(4);
        CloseBt.Name = "CloseBt";
        CloseBt.Quiet = true;
        CloseBt.Size = new Size(32, 32);
        CloseBt.TabIndex = 1;
        CloseBt.TabStop = false;
        CloseBt.UseVisualStyleBackColor = false;
        CloseBt.Click += CloseBt_Click;
        //
        // LogoPicture
        //
        LogoPicture.AccessibleName = "Logo de SRPlayer";
        LogoPicture.Location = new Point(30, 75);
        LogoPicture.Margin = new Padding(4);
        LogoPicture.Name = "LogoPicture";
        LogoPicture.Size = new Size(120, 120);
        LogoPicture.SizeMode = PictureBoxSizeMode.Zoom;
        LogoPicture.TabIndex = 2;
        LogoPicture.TabStop = false;
        LogoPicture.MouseDown += DragWindow;
        //
        // BrandLabel
        //
        BrandLabel.Font = new Font("Segoe UI", 17F, FontStyle.Bold);
        BrandLabel.Location = new Point(175, 71);
        BrandLabel.Margin = new Padding(4, 0, 4, 0);
        BrandLabel.Name = "BrandLabel";
        BrandLabel.Size = new Size(370, 48);
        BrandLabel.TabIndex = 3;
        BrandLabel.Text = "Streaming Radio Player";
        BrandLabel.UseMnemonic = false;
        BrandLabel.MouseDown += DragWindow;
        //
        // ProductLabel
        //
        ProductLabel.Font = new Font("Segoe UI", 10F);
        ProductLabel.Location = new Point(175, 122);
        ProductLabel.Margin = new Padding(4, 0, 4, 0);
        ProductLabel.Name = "ProductLabel";
        ProductLabel.Size = new Size(370, 28);
        ProductLabel.TabIndex = 4;
        ProductLabel.UseMnemonic = false;
        //
        // VersionLabel
        //
        VersionLabel.Font = new Font("Segoe UI", 9F);
        VersionLabel.ForeColor = Color.FromArgb(100, 216, 237);
        VersionLabel.Location = new Point(175, 154);
        VersionLabel.Margin = new Padding(4, 0, 4, 0);
        VersionLabel.Name = "VersionLabel";
        VersionLabel.Size = new Size(370, 25);
        VersionLabel.TabIndex = 5;
        //
        // CompanyLabel
        //
        CompanyLabel.Font = new Font("Segoe UI", 9F);
        CompanyLabel.ForeColor = Color.FromArgb(163, 179, 197);
        CompanyLabel.Location = new Point(175, 184);
        CompanyLabel.Margin = new Padding(4, 0, 4, 0);
        CompanyLabel.Name = "CompanyLabel";
        CompanyLabel.Size = new Size(370, 28);
        CompanyLabel.TabIndex = 6;
        CompanyLabel.UseCompatibleTextRendering = true;
        CompanyLabel.UseMnemonic = false;
        //
        // AuthorCaption
        //
        AuthorCaption.Font = new Font("Segoe UI", 8F);
        AuthorCaption.ForeColor = Color.FromArgb(163, 179, 197);
        AuthorCaption.Location = new Point(30, 229);
        AuthorCaption.Margin = new Padding(4, 0, 4, 0);
        AuthorCaption.Name = "AuthorCaption";
        AuthorCaption.Size = new Size(515, 22);
        AuthorCaption.TabIndex = 7;
        AuthorCaption.Text = "DESARROLLADO POR";
        //
        // AuthorLabel
        //
        AuthorLabel.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
        AuthorLabel.Location = new Point(30, 255);
        AuthorLabel.Margin = new Padding(4, 0, 4, 0);
        AuthorLabel.Name = "AuthorLabel";
        AuthorLabel.Size = new Size(515, 30);
        AuthorLabel.TabIndex = 8;
        AuthorLabel.UseMnemonic = false;
        //
        // CopyrightLabel
        //
        CopyrightLabel.Font = new Font("Segoe UI", 9F);
        CopyrightLabel.ForeColor = Color.FromArgb(163, 179, 197);
        CopyrightLabel.Location = new Point(30, 291);
        CopyrightLabel.Margin = new Padding(4, 0, 4, 0);
        CopyrightLabel.Name = "CopyrightLabel";
        CopyrightLabel.Size = new Size(515, 25);
        CopyrightLabel.TabIndex = 9;
        CopyrightLabel.UseMnemonic = false;
        //
        // AcceptBt
        //
        AcceptBt.BackColor = Color.FromArgb(28, 39, 52);
        AcceptBt.FlatStyle = FlatStyle.Flat;
        AcceptBt.ForeColor = Color.FromArgb(237, 243, 250);
        AcceptBt.Location = new Point(412, 330);
        AcceptBt.Margin = new Padding(4);
        AcceptBt.Name = "AcceptBt";
        AcceptBt.Primary = true;
        AcceptBt.Size = new Size(132, 42);
        AcceptBt.TabIndex = 10;
        AcceptBt.TabStop = false;
        AcceptBt.Text = "Cerrar";
        AcceptBt.UseVisualStyleBackColor = false;
        AcceptBt.Click += CloseBt_Click;
        //
        // AboutForm
        //
        AutoScaleDimensions = new SizeF(120F, 120F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(575, 392);
        Controls.Add(TitleLabel);
        Controls.Add(CloseBt);
        Controls.Add(LogoPicture);
        Controls.Add(BrandLabel);
        Controls.Add(ProductLabel);
        Controls.Add(VersionLabel);
        Controls.Add(CompanyLabel);
        Controls.Add(AuthorCaption);
        Controls.Add(AuthorLabel);
        Controls.Add(CopyrightLabel);
        Controls.Add(AcceptBt);
        Margin = new Padding(4);
        Name = "AboutForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Acerca de SRPlayer";
        MouseDown += DragWindow;
        ((ISupportInitialize)LogoPicture).EndInit();
        ResumeLayout(false);
    }

    #endregion
}
