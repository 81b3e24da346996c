#nullable enable

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace StPlayer;

/// <summary>
/// Main window: plays the selected station, opens the station manager and the About dialog, and
/// keeps the configuration in the portable folder or, failing that, in the user folder.
/// </summary>
public class MainForm : GraphiteForm {
    private readonly ConfigurationStore store;
    private ConfigData config = new();
    private StreamPlayer? player;

    public MainForm()
        : this(new ConfigurationStore(Path.Combine(Application.StartupPath, SupportClass.ConfigFileName),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SRPlayer",
                SupportClass.ConfigFileName)))
    {
    }

    internal MainForm(ConfigurationStore store)
    {
        this.store = store;
        InitializeComponent();
    }

    private StationInfo? SelectedStation
        => config.StationList.Find(station => station.Name.Equals(config.Selected, StringComparison.OrdinalIgnoreCase));

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        config = store.Load(out string? notice);
        // The saved position is used only while it still lies on one of the screens.
        if (Screen.AllScreens.Any(screen => screen.WorkingArea.Contains(config.WinPos))) {
            StartPosition = FormStartPosition.Manual;
            Location = config.WinPos;
        }
        ShowSelectedStation();
        ShowNotice(notice);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        StopPlayback();
        // A minimized window reports a placeholder Location, so its restored position is saved.
        config.WinPos = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
        Save();
        base.OnFormClosed(e);
    }

    private void Save()
    {
        store.Save(config, out string? notice);
        ShowNotice(notice);
    }

    private void ShowNotice(string? notice)
    {
        if (notice is not null) {
            GraphiteMessageDialog.ShowMessage(this, notice, MessageBoxIcon.Warning, false);
        }
    }

    private void ShowSelectedStation()
        => StationBt.Text = SelectedStation?.Name ?? "Elige una emisora";

    private void StationBt_Click(object? sender, EventArgs e)
    {
        using StationManagerForm manager = new(config.StationList, SelectedStation);
        if (manager.ShowDialog(this) != DialogResult.OK) {
            return;
        }
        StationInfo? previous = SelectedStation;
        config.StationList = manager.Stations.ToList();
        config.Selected = manager.SelectedStation?.Name ?? string.Empty;
        if (previous?.Name != SelectedStation?.Name || previous?.Url != SelectedStation?.Url) {
            StopPlayback();
        }
        Save();
        ShowSelectedStation();
    }

    private void PlayBt_Click(object? sender, EventArgs e)
    {
        if (player is not null) {
            StopPlayback();
            return;
        }
        if (!ConfigurationStore.TryGetStationUri(SelectedStation?.Url, out Uri? address)) {
            GraphiteMessageDialog.ShowMessage(this, "Elige una emisora para reproducir.", MessageBoxIcon.Information, false);
            return;
        }
        player = new StreamPlayer(address!, BufferLed.Maximum);
        ShowState(player.State);
        PlaybackTimer.Start();
    }

    private void PlaybackTimer_Tick(object? sender, EventArgs e)
    {
        if (player is null) {
            return;
        }
        string? error = player.Update();
        if (player.State == PlaybackState.Stopped) {
            StopPlayback();
        } else {
            BufferLed.Value = player.BufferedMilliseconds;
            ShowState(player.State);
        }
        if (error is not null) {
            GraphiteMessageDialog.ShowMessage(this, error, MessageBoxIcon.Error, false);
        }
    }

    private void StopPlayback()
    {
        PlaybackTimer.Stop();
        player?.Stop();
        player = null;
        BufferLed.Value = 0;
        ShowState(PlaybackState.Stopped);
    }

    private void ShowState(PlaybackState state)
    {
        PlayBt.Glyph = state == PlaybackState.Stopped ? GraphiteGlyph.Play : GraphiteGlyph.Stop;
        PlayBt.Text = state == PlaybackState.Stopped ? "Reproducir" : "Detener";
        StatusLabel.Text = state switch {
            PlaybackState.Playing => "Reproduciendo",
            PlaybackState.Buffering => "Cargando búfer…",
            _ => "Detenido"
        };
    }

    private void AboutBt_Click(object? sender, EventArgs e)
    {
        using AboutForm about = new();
        about.ShowDialog(this);
    }

    private void MinimizeBt_Click(object? sender, EventArgs e)
        => WindowState = FormWindowState.Minimized;

    private void CloseBt_Click(object? sender, EventArgs e)
        => Close();

    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Código generado por el Diseñador de Windows Forms

    private IContainer? components = null;

    private Label TitleLabel = null!;
    private GraphiteButton MinimizeBt = null!;
    private GraphiteButton CloseBt = null!;
    private Label StationCaption = null!;
    private GraphiteButton StationBt = null!;
    private GraphiteButton PlayBt = null!;
    private Label StatusLabel = null!;
    private BufferPositionLed BufferLed = null!;
    private GraphiteButton AboutBt = null!;
    private Timer PlaybackTimer = null!;

    private void InitializeComponent()
    {
        TitleLabel = new Label();
        MinimizeBt = new GraphiteButton();
        CloseBt = new GraphiteButton();
        StationCaption = new Label();
        StationBt = new GraphiteButton();
        PlayBt = new GraphiteButton();
        StatusLabel = new Label();
        BufferLed = new BufferPositionLed();
        AboutBt = new GraphiteButton();
        components = new Container();
        PlaybackTimer = new Timer(components);
        SuspendLayout();
        //
        // TitleLabel
        //
        TitleLabel.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
        TitleLabel.Location = new Point(30, 12);
        TitleLabel.Margin = new Padding(4, 0, 4, 0);
        TitleLabel.Name = "TitleLabel";
        TitleLabel.Size = new Size(400, 32);
        TitleLabel.TabIndex = 0;
        TitleLabel.Text = "Streaming Radio Player";
        TitleLabel.TextAlign = ContentAlignment.MiddleLeft;
        TitleLabel.UseMnemonic = false;
        TitleLabel.MouseDown += DragWindow;
        //
        // MinimizeBt
        //
        MinimizeBt.AccessibleName = "Minimizar";
        MinimizeBt.BackColor = Color.FromArgb(17, 25, 35);
        MinimizeBt.FlatStyle = FlatStyle.Flat;
        MinimizeBt.ForeColor = Color.FromArgb(163, 179, 197);
        MinimizeBt.Glyph = GraphiteGlyph.Minimize;
        MinimizeBt.Location = new Point(435, 12);
        MinimizeBt.Margin = new Padding(4);
        MinimizeBt.Name = "MinimizeBt";
        MinimizeBt.Quiet = true;
        MinimizeBt.Size = new Size(32, 32);
        MinimizeBt.TabIndex = 1;
        MinimizeBt.TabStop = false;
        MinimizeBt.UseVisualStyleBackColor = false;
        MinimizeBt.Click += MinimizeBt_Click;
        //
        // CloseBt
        //
        CloseBt.AccessibleName = "Cerrar";
        CloseBt.BackColor = Color.FromArgb(17, 25, 35);
        CloseBt.FlatStyle = FlatStyle.Flat;
        CloseBt.ForeColor = Color.FromArgb(163, 179, 197);
        CloseBt.Glyph = GraphiteGlyph.Close;
        CloseBt.Location = new Point(475, 12);
        CloseBt.Margin = new Padding(4);
        CloseBt.Name = "CloseBt";
        CloseBt.Quiet = true;
        CloseBt.Size = new Size(32, 32);
        CloseBt.TabIndex = 2;
        CloseBt.TabStop = false;
        CloseBt.UseVisualStyleBackColor = false;
        CloseBt.Click += CloseBt_Click;
        //
        // StationCaption
        //
        StationCaption.Font = new Font("Segoe UI", 8F);
        StationCaption.ForeColor = Color.FromArgb(163, 179, 197);
        StationCaption.Location = new Point(30, 64);
        StationCaption.Margin = new Padding(4, 0, 4, 0);
        StationCaption.Name = "StationCaption";
        StationCaption.Size = new Size(477, 22);
        StationCaption.TabIndex = 3;
        StationCaption.Text = "EMISORA";
        StationCaption.MouseDown += DragWindow;
        //
        // StationBt
        //
        StationBt.BackColor = Color.FromArgb(28, 39, 52);
        StationBt.FlatStyle = FlatStyle.Flat;
        StationBt.Font = new Font("Segoe UI", 11F);
        StationBt.ForeColor = Color.FromArgb(237, 243, 250);
        StationBt.Glyph = GraphiteGlyph.Chevron;
        StationBt.GlyphOnRight = true;
        StationBt.Location = new Point(30, 90);
        StationBt.Margin = new Padding(4);
        StationBt.Name = "StationBt";
        StationBt.Size = new Size(477, 52);
        StationBt.TabIndex = 4;
        StationBt.TabStop = false;
        StationBt.TextAlign = ContentAlignment.MiddleLeft;
        StationBt.UseVisualStyleBackColor = false;
        StationBt.Click += StationBt_Click;
        //
        // PlayBt
        //
        PlayBt.BackColor = Color.FromArgb(28, 39, 52);
        PlayBt.FlatStyle = FlatStyle.Flat;
        PlayBt.ForeColor = Color.FromArgb(237, 243, 250);
        PlayBt.Glyph = GraphiteGlyph.Play;
        PlayBt.Location = new Point(30, 164);
        PlayBt.Margin = new Padding(4);
        PlayBt.Name = "PlayBt";
        PlayBt.Primary = true;
        PlayBt.Size = new Size(160, 48);
        PlayBt.TabIndex = 5;
        PlayBt.TabStop = false;
        PlayBt.Text = "Reproducir";
        PlayBt.UseVisualStyleBackColor = false;
        PlayBt.Click += PlayBt_Click;
        //
        // StatusLabel
        //
        StatusLabel.ForeColor = Color.FromArgb(163, 179, 197);
        StatusLabel.Location = new Point(210, 164);
        StatusLabel.Margin = new Padding(4, 0, 4, 0);
        StatusLabel.Name = "StatusLabel";
        StatusLabel.Size = new Size(240, 26);
        StatusLabel.TabIndex = 6;
        StatusLabel.Text = "Detenido";
        StatusLabel.MouseDown += DragWindow;
        //
        // BufferLed
        //
        BufferLed.AccessibleName = "Búfer";
        BufferLed.Location = new Point(212, 196);
        BufferLed.Margin = new Padding(4);
        BufferLed.Name = "BufferLed";
        BufferLed.Size = new Size(25, 12);
        BufferLed.TabIndex = 7;
        //
        // PlaybackTimer
        //
        PlaybackTimer.Interval = 100;
        PlaybackTimer.Tick += PlaybackTimer_Tick;
        //
        // AboutBt
        //
        AboutBt.AccessibleName = "Acerca de";
        AboutBt.BackColor = Color.FromArgb(17, 25, 35);
        AboutBt.FlatStyle = FlatStyle.Flat;
        AboutBt.ForeColor = Color.FromArgb(163, 179, 197);
        AboutBt.Glyph = GraphiteGlyph.Information;
        AboutBt.Location = new Point(475, 170);
        AboutBt.Margin = new Padding(4);
        AboutBt.Name = "AboutBt";
        AboutBt.Quiet = true;
        AboutBt.Size = new Size(32, 32);
        AboutBt.TabIndex = 8;
        AboutBt.TabStop = false;
        AboutBt.UseVisualStyleBackColor = false;
        AboutBt.Click += AboutBt_Click;
        //
        // MainForm
        //
        AutoScaleDimensions = new SizeF(120F, 120F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(537, 230);
        Controls.Add(TitleLabel);
        Controls.Add(MinimizeBt);
        Controls.Add(CloseBt);
        Controls.Add(StationCaption);
        Controls.Add(StationBt);
        Controls.Add(PlayBt);
        Controls.Add(StatusLabel);
        Controls.Add(BufferLed);
        Controls.Add(AboutBt);
        Margin = new Padding(4);
        Name = "MainForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "SRPlayer";
        MouseDown += DragWindow;
        ResumeLayout(false);
    }

    #endregion
}
