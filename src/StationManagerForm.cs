/*
 * Edits copies of a station list. Picking an entry loads it into the name and URL fields, SaveBt
 * adds or updates a station, and Aplicar returns the copies through Stations and SelectedStation
 * with DialogResult.OK. The editing field links both sides, and null means the fields describe a
 * new station. Every list change goes through RefreshList, whose reselection lets
 * SelectedIndexChanged reload the fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace StPlayer
{
    public class StationManagerForm : GraphiteForm
    {
        /// <summary>
        /// Working copies, kept sorted by RefreshList; Stations hands back this same list.
        /// </summary>
        private readonly List<StationInfo> stations = new List<StationInfo>();
        /// <summary>
        /// Null makes SaveEditor add a new station; otherwise SaveEditor rewrites this instance in
        /// place.
        /// </summary>
        private StationInfo editing;

        private System.ComponentModel.IContainer components;
        private Label TitleLabel;
        private Label SubtitleLabel;
        private GraphiteButton CloseBt;
        private ListBox StationList;
        private Label EditorTitle;
        private Label NameLabel;
        private Label UrlLabel;
        private Panel NamePanel;
        private Panel UrlPanel;
        private TextBox NameText;
        private TextBox UrlText;
        private Label ValidationLabel;
        private GraphiteButton NewBt;
        private GraphiteButton SaveBt;
        private GraphiteButton RemoveBt;
        private GraphiteButton ApplyBt;
        private GraphiteButton CancelBt;

        public StationManagerForm()
        {
            InitializeComponent();
        }

        internal StationManagerForm(IEnumerable<StationInfo> source, StationInfo selected)
            : this()
        {
            // Copying each station keeps edits made here off the caller's objects.
            stations.AddRange(source.Select(station => new StationInfo(station.Name, station.Url)));
            RefreshList(selected == null ? null : selected.Name);
            // If the passed selection matches nothing, the first station is chosen, and an empty
            // list opens straight into new-station mode.
            if (StationList.SelectedIndex < 0 && stations.Count > 0)
                StationList.SelectedIndex = 0;
            if (stations.Count == 0)
                NewStation();
        }

        internal IReadOnlyList<StationInfo> Stations
        {
            get { return stations; }
        }

        internal StationInfo SelectedStation
        {
            get { return StationList.SelectedItem as StationInfo; }
        }

        private void RefreshList(string selectedName)
        {
            // The list is sorted by name under the current culture, ignoring case, so the list
            // order and the item indexes stay the same.
            stations.Sort(delegate(StationInfo a, StationInfo b) { return StringComparer.CurrentCultureIgnoreCase.Compare(a.Name, b.Name); });
            StationList.BeginUpdate();
            StationList.Items.Clear();
            foreach (StationInfo station in stations)
                StationList.Items.Add(station);
            // Setting the selection raises SelectedIndexChanged, which reloads the fields. With no
            // matching name, Find returns null and nothing is selected.
            StationList.SelectedItem = stations.Find(station => station.Name.Equals(selectedName, StringComparison.OrdinalIgnoreCase));
            StationList.EndUpdate();
            RemoveBt.Enabled = SelectedStation != null;
        }

        private void NewStation()
        {
            // Clearing the selection fires SelectedIndexChanged, which nulls editing and returns
            // early, so the fields are cleared here instead.
            StationList.SelectedIndex = -1;
            editing = null;
            NameText.Clear();
            UrlText.Clear();
            EditorTitle.Text = "Nueva emisora";
            ValidationLabel.Text = string.Empty;
            RemoveBt.Enabled = false;
            NameText.Focus();
        }

        private void NewBt_Click(object sender, EventArgs e)
        {
            NewStation();
        }

        private void StationList_SelectedIndexChanged(object sender, EventArgs e)
        {
            editing = SelectedStation;
            RemoveBt.Enabled = editing != null;
            // A cleared selection leaves the fields' text in place, and a later save adds it as a
            // new station.
            if (editing == null) return;
            EditorTitle.Text = "Editar emisora";
            NameText.Text = editing.Name;
            UrlText.Text = editing.Url;
            ValidationLabel.Text = string.Empty;
        }

        /// <summary>
        /// Checks the trimmed name, then the URL, then duplicates, and stops at the first failure
        /// with a message and focus. It returns true only after adding or updating.
        /// </summary>
        private bool SaveEditor()
        {
            string name = NameText.Text.Trim();
            string url = UrlText.Text.Trim();

            if (string.IsNullOrEmpty(name))
            {
                ValidationLabel.Text = "Escribe un nombre para la emisora.";
                NameText.Focus();
                return false;
            }

            if (!ConfigurationStore.TryGetStationUri(url, out _))
            {
                ValidationLabel.Text = "Ingresa una URL de audio HTTP o HTTPS válida.";
                UrlText.Focus();
                return false;
            }

            // The edited station is skipped by reference, so renaming "Jazz" to "JAZZ" passes, but
            // taking another station's name in any case fails.
            if (stations.Any(station => !ReferenceEquals(station, editing) && station.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                ValidationLabel.Text = "Ya existe una emisora con ese nombre.";
                NameText.Focus();
                return false;
            }

            if (editing == null)
            {
                editing = new StationInfo(name, url);
                stations.Add(editing);
            }
            else
            {
                editing.Name = name;
                editing.Url = url;
            }

            // Reselecting by the new name makes SelectedIndexChanged set editing to this station
            // again.
            RefreshList(name);
            ValidationLabel.ForeColor = GraphiteTheme.Accent;
            ValidationLabel.Text = "Emisora agregada. Pulsa Aplicar para guardar los cambios.";
            return true;
        }

        private void SaveBt_Click(object sender, EventArgs e)
        {
            // A prior success leaves the label in the accent color, so the error color is restored
            // before each attempt.
            ValidationLabel.ForeColor = GraphiteTheme.Error;
            SaveEditor();
        }

        private void RemoveBt_Click(object sender, EventArgs e)
        {
            StationInfo selected = SelectedStation;
            if (selected == null) return;
            if (GraphiteMessageDialog.ShowMessage(this, $"¿Quitar «{selected.Name}» de la lista?", MessageBoxIcon.Warning, true) != DialogResult.Yes)
                return;
            // The old position is kept for the next selection: removing index 4 of five leaves
            // four items and selects Math.Min(4, 3) = 3.
            int index = StationList.SelectedIndex;
            stations.Remove(selected);
            RefreshList(null);
            if (stations.Count > 0)
                StationList.SelectedIndex = Math.Min(index, stations.Count - 1);
            else
                NewStation();
        }

        private void ApplyBt_Click(object sender, EventArgs e)
        {
            // An unsaved edit means any non-blank text in new mode, or trimmed text that differs
            // from the stored station. "Jazz " compared with "Jazz" does not count.
            bool hasUnsavedEdit = editing == null
                ? !string.IsNullOrWhiteSpace(NameText.Text) || !string.IsNullOrWhiteSpace(UrlText.Text)
                : NameText.Text.Trim() != editing.Name || UrlText.Text.Trim() != editing.Url;
            ValidationLabel.ForeColor = GraphiteTheme.Error;
            // A failed save keeps the dialog open with its message.
            if (hasUnsavedEdit && !SaveEditor())
                return;
            // SelectedStation is non-null whenever any stations remain.
            if (SelectedStation == null && stations.Count > 0)
                StationList.SelectedIndex = 0;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CloseBt_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void StationList_DrawItem(object sender, DrawItemEventArgs e)
        {
            // An index of -1 means there is no item to paint.
            if (e.Index < 0) return;
            bool selected = (e.State & DrawItemState.Selected) != 0;
            using (SolidBrush back = new SolidBrush(selected ? GraphiteTheme.Hover : GraphiteTheme.Surface))
            {
                e.Graphics.FillRectangle(back, e.Bounds);
                // The bar is 3 pixels wide and inset 8 pixels at the top and bottom, so a 40-pixel
                // item gets a 24-pixel bar.
                if (selected)
                    using (SolidBrush accent = new SolidBrush(GraphiteTheme.Accent))
                        e.Graphics.FillRectangle(accent, e.Bounds.Left, e.Bounds.Top + 8, 3, e.Bounds.Height - 16);
                Rectangle textBounds = Rectangle.Inflate(e.Bounds, -14, 0);
                TextRenderer.DrawText(e.Graphics, ((StationInfo)StationList.Items[e.Index]).Name, StationList.Font, textBounds,
                    selected ? GraphiteTheme.Text : GraphiteTheme.Muted, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// CancelBt has no Click handler; its DialogResult of Cancel closes the form when it is
        /// shown modally.
        /// </summary>
        private void InitializeComponent()
        {
            TitleLabel = new Label();
            SubtitleLabel = new Label();
            CloseBt = new GraphiteButton();
            StationList = new ListBox();
            EditorTitle = new Label();
            NameLabel = new Label();
            UrlLabel = new Label();
            NamePanel = new Panel();
            NameText = new TextBox();
            UrlPanel = new Panel();
            UrlText = new TextBox();
            ValidationLabel = new Label();
            NewBt = new GraphiteButton();
            SaveBt = new GraphiteButton();
            RemoveBt = new GraphiteButton();
            ApplyBt = new GraphiteButton();
            CancelBt = new GraphiteButton();
            NamePanel.SuspendLayout();
            UrlPanel.SuspendLayout();
            SuspendLayout();
            // 
            // TitleLabel
            // 
            TitleLabel.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            TitleLabel.Location = new Point(30, 12);
            TitleLabel.Margin = new Padding(4, 0, 4, 0);
            TitleLabel.Name = "TitleLabel";
            TitleLabel.Size = new Size(625, 32);
            TitleLabel.TabIndex = 0;
            TitleLabel.Text = "Emisoras";
            TitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            TitleLabel.MouseDown += DragWindow;
            // 
            // SubtitleLabel
            // 
            SubtitleLabel.ForeColor = Color.FromArgb(163, 179, 197);
            SubtitleLabel.Location = new Point(30, 64);
            SubtitleLabel.Margin = new Padding(4, 0, 4, 0);
            SubtitleLabel.Name = "SubtitleLabel";
            SubtitleLabel.Size = new Size(788, 28);
            SubtitleLabel.TabIndex = 1;
            SubtitleLabel.Text = "Selecciona una emisora o administra tus direcciones de audio.";
            SubtitleLabel.MouseDown += DragWindow;
            // 
            // CloseBt
            // 
            CloseBt.AccessibleName = "Cerrar";
            CloseBt.BackColor = Color.FromArgb(17, 25, 35);
            CloseBt.FlatStyle = FlatStyle.Flat;
            CloseBt.ForeColor = Color.FromArgb(163, 179, 197);
            CloseBt.Glyph = GraphiteGlyph.Close;
            CloseBt.Location = new Point(831, 12);
            CloseBt.Margin = new Padding(4);
            CloseBt.Name = "CloseBt";
            CloseBt.Quiet = true;
            CloseBt.Size = new Size(32, 32);
            CloseBt.TabIndex = 2;
            CloseBt.TabStop = false;
            CloseBt.UseVisualStyleBackColor = false;
            CloseBt.Click += CloseBt_Click;
            // 
            // StationList
            // 
            StationList.BackColor = Color.FromArgb(28, 39, 52);
            StationList.BorderStyle = BorderStyle.None;
            StationList.DisplayMember = "Name";
            StationList.DrawMode = DrawMode.OwnerDrawFixed;
            StationList.ForeColor = Color.FromArgb(237, 243, 250);
            StationList.IntegralHeight = false;
            StationList.ItemHeight = 40;
            StationList.Location = new Point(30, 112);
            StationList.Margin = new Padding(4);
            StationList.Name = "StationList";
            StationList.Size = new Size(288, 318);
            StationList.TabIndex = 3;
            StationList.TabStop = false;
            StationList.DrawItem += StationList_DrawItem;
            StationList.SelectedIndexChanged += StationList_SelectedIndexChanged;
            // 
            // EditorTitle
            // 
            EditorTitle.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            EditorTitle.Location = new Point(348, 112);
            EditorTitle.Margin = new Padding(4, 0, 4, 0);
            EditorTitle.Name = "EditorTitle";
            EditorTitle.Size = new Size(492, 30);
            EditorTitle.TabIndex = 4;
            EditorTitle.Text = "Nueva emisora";
            // 
            // NameLabel
            // 
            NameLabel.ForeColor = Color.FromArgb(163, 179, 197);
            NameLabel.Location = new Point(348, 160);
            NameLabel.Margin = new Padding(4, 0, 4, 0);
            NameLabel.Name = "NameLabel";
            NameLabel.Size = new Size(492, 25);
            NameLabel.TabIndex = 5;
            NameLabel.Text = "Nombre";
            // 
            // UrlLabel
            // 
            UrlLabel.ForeColor = Color.FromArgb(163, 179, 197);
            UrlLabel.Location = new Point(348, 258);
            UrlLabel.Margin = new Padding(4, 0, 4, 0);
            UrlLabel.Name = "UrlLabel";
            UrlLabel.Size = new Size(492, 25);
            UrlLabel.TabIndex = 6;
            UrlLabel.Text = "URL de audio (HTTP / HTTPS)";
            // 
            // NamePanel
            // 
            NamePanel.BackColor = Color.FromArgb(28, 39, 52);
            NamePanel.Controls.Add(NameText);
            NamePanel.Location = new Point(348, 189);
            NamePanel.Margin = new Padding(4);
            NamePanel.Name = "NamePanel";
            NamePanel.Size = new Size(492, 48);
            NamePanel.TabIndex = 7;
            // 
            // NameText
            // 
            NameText.BackColor = Color.FromArgb(28, 39, 52);
            NameText.BorderStyle = BorderStyle.None;
            NameText.ForeColor = Color.FromArgb(237, 243, 250);
            NameText.Location = new Point(15, 11);
            NameText.Margin = new Padding(4);
            NameText.MaxLength = 120;
            NameText.Name = "NameText";
            NameText.Size = new Size(462, 23);
            NameText.TabIndex = 0;
            // 
            // UrlPanel
            // 
            UrlPanel.BackColor = Color.FromArgb(28, 39, 52);
            UrlPanel.Controls.Add(UrlText);
            UrlPanel.Location = new Point(348, 286);
            UrlPanel.Margin = new Padding(4);
            UrlPanel.Name = "UrlPanel";
            UrlPanel.Size = new Size(492, 48);
            UrlPanel.TabIndex = 8;
            // 
            // UrlText
            // 
            UrlText.BackColor = Color.FromArgb(28, 39, 52);
            UrlText.BorderStyle = BorderStyle.None;
            UrlText.ForeColor = Color.FromArgb(237, 243, 250);
            UrlText.Location = new Point(15, 11);
            UrlText.Margin = new Padding(4);
            UrlText.MaxLength = 4096;
            UrlText.Name = "UrlText";
            UrlText.Size = new Size(462, 23);
            UrlText.TabIndex = 0;
            // 
            // ValidationLabel
            // 
            ValidationLabel.Font = new Font("Segoe UI", 9F);
            ValidationLabel.ForeColor = Color.FromArgb(250, 128, 110);
            ValidationLabel.Location = new Point(348, 352);
            ValidationLabel.Margin = new Padding(4, 0, 4, 0);
            ValidationLabel.Name = "ValidationLabel";
            ValidationLabel.Size = new Size(492, 78);
            ValidationLabel.TabIndex = 9;
            // 
            // NewBt
            // 
            NewBt.BackColor = Color.FromArgb(28, 39, 52);
            NewBt.FlatStyle = FlatStyle.Flat;
            NewBt.ForeColor = Color.FromArgb(237, 243, 250);
            NewBt.Glyph = GraphiteGlyph.Plus;
            NewBt.Location = new Point(30, 448);
            NewBt.Margin = new Padding(4);
            NewBt.Name = "NewBt";
            NewBt.Size = new Size(138, 45);
            NewBt.TabIndex = 10;
            NewBt.TabStop = false;
            NewBt.Text = "Nueva";
            NewBt.UseVisualStyleBackColor = false;
            NewBt.Click += NewBt_Click;
            // 
            // SaveBt
            // 
            SaveBt.BackColor = Color.FromArgb(28, 39, 52);
            SaveBt.FlatStyle = FlatStyle.Flat;
            SaveBt.ForeColor = Color.FromArgb(237, 243, 250);
            SaveBt.Location = new Point(348, 448);
            SaveBt.Margin = new Padding(4);
            SaveBt.Name = "SaveBt";
            SaveBt.Size = new Size(218, 45);
            SaveBt.TabIndex = 12;
            SaveBt.TabStop = false;
            SaveBt.Text = "Agregar emisora";
            SaveBt.UseVisualStyleBackColor = false;
            SaveBt.Click += SaveBt_Click;
            // 
            // RemoveBt
            // 
            RemoveBt.BackColor = Color.FromArgb(28, 39, 52);
            RemoveBt.FlatStyle = FlatStyle.Flat;
            RemoveBt.ForeColor = Color.FromArgb(250, 128, 110);
            RemoveBt.Glyph = GraphiteGlyph.Trash;
            RemoveBt.Location = new Point(180, 448);
            RemoveBt.Margin = new Padding(4);
            RemoveBt.Name = "RemoveBt";
            RemoveBt.Size = new Size(138, 45);
            RemoveBt.TabIndex = 11;
            RemoveBt.TabStop = false;
            RemoveBt.Text = "Quitar";
            RemoveBt.UseVisualStyleBackColor = false;
            RemoveBt.Click += RemoveBt_Click;
            // 
            // ApplyBt
            // 
            ApplyBt.BackColor = Color.FromArgb(28, 39, 52);
            ApplyBt.FlatStyle = FlatStyle.Flat;
            ApplyBt.ForeColor = Color.FromArgb(237, 243, 250);
            ApplyBt.Location = new Point(712, 529);
            ApplyBt.Margin = new Padding(4);
            ApplyBt.Name = "ApplyBt";
            ApplyBt.Primary = true;
            ApplyBt.Size = new Size(138, 48);
            ApplyBt.TabIndex = 14;
            ApplyBt.TabStop = false;
            ApplyBt.Text = "Aplicar";
            ApplyBt.UseVisualStyleBackColor = false;
            ApplyBt.Click += ApplyBt_Click;
            // 
            // CancelBt
            // 
            CancelBt.BackColor = Color.FromArgb(28, 39, 52);
            CancelBt.DialogResult = DialogResult.Cancel;
            CancelBt.FlatStyle = FlatStyle.Flat;
            CancelBt.ForeColor = Color.FromArgb(237, 243, 250);
            CancelBt.Location = new Point(558, 529);
            CancelBt.Margin = new Padding(4);
            CancelBt.Name = "CancelBt";
            CancelBt.Size = new Size(138, 48);
            CancelBt.TabIndex = 13;
            CancelBt.TabStop = false;
            CancelBt.Text = "Cancelar";
            CancelBt.UseVisualStyleBackColor = false;
            // 
            // StationManagerForm
            // 
            AutoScaleDimensions = new SizeF(120F, 120F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(875, 600);
            Controls.Add(TitleLabel);
            Controls.Add(SubtitleLabel);
            Controls.Add(CloseBt);
            Controls.Add(StationList);
            Controls.Add(EditorTitle);
            Controls.Add(NameLabel);
            Controls.Add(UrlLabel);
            Controls.Add(NamePanel);
            Controls.Add(UrlPanel);
            Controls.Add(ValidationLabel);
            Controls.Add(NewBt);
            Controls.Add(RemoveBt);
            Controls.Add(SaveBt);
            Controls.Add(CancelBt);
            Controls.Add(ApplyBt);
            Margin = new Padding(4);
            Name = "StationManagerForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Emisoras — SRPlayer";
            MouseDown += DragWindow;
            NamePanel.ResumeLayout(false);
            NamePanel.PerformLayout();
            UrlPanel.ResumeLayout(false);
            UrlPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
