using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DocumentServer
{
    /// <summary>
    /// Výběr souboru k importu s náhledem, popiskou a datem dokumentu
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal partial class ImportForm : Form, IDisposable
    {
        public Document Result;
        private string _directory;
        private string[] _patterns;

        public ImportForm(string title = null, string filter = null, string dir = null)
        {
            this.InitializeComponent();
            if (title == null)
            {
                title = "Import souboru";
            }
            this.Text = title;
            this._patterns = _parse_filter(filter);
            if (string.IsNullOrEmpty(dir) || !System.IO.Directory.Exists(dir))
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            this.Datumovka.Value = DateTime.Today;
            this.Directory = dir;
        }

        /// <summary>
        /// Aktuální složka, jejíž soubory nabízím
        /// </summary>
        public string Directory
        {
            get
            {
                return this._directory;
            }
            set
            {
                this._directory = value;
                this._fill_files();
            }
        }

        /// <summary>
        /// Vybraný soubor nebo ""
        /// </summary>
        public string File
        {
            get
            {
                string name = this.FilesList.SelectedItem as string;
                if (name == null || name.StartsWith("["))
                {
                    return "";
                }
                return Path.Combine(this.Directory, name);
            }
        }

        public new void Dispose()
        {
            base.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        internal new DialogResult ShowDialog(IWin32Window owner = null)
        {
            return base.ShowDialog(owner);
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void FilesList_DoubleClick(object sender, EventArgs e)
        {
            string name = this.FilesList.SelectedItem as string;
            if (name == null)
            {
                return;
            }
            if (name.StartsWith("["))
            {
                this.Directory = Path.GetFullPath(Path.Combine(this.Directory, name.Substring(1, name.Length - 2)));
            }
            else
            {
                this.SaveBtn.PerformClick();
            }
        }

        private void FilesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._update_view();
        }

        private void ImportForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Dispose();
        }

        private void LabelTxt_Validating(object sender, CancelEventArgs e)
        {
            if (this.Popiska.Text != "")
            {
                string label = this.Popiska.Text + "";
                label = label.Trim().Replace("~", "").Replace("<", "").Replace(">", "").Replace("%", "");
                if (label.Length > 0)
                {
                    label = label.Substring(0, 1).ToUpper() + label.Substring(1, (label.Length - 1));
                }
                this.Popiska.Text = label;
            }
        }

        private void PlacesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.PlacesList.SelectedItems.Count == 0)
            {
                return;
            }
            ShellInfo place = this.PlacesList.SelectedItems[0].Tag as ShellInfo;
            string path = place == (object)null ? null : place.Path;
            if (path != null && System.IO.Directory.Exists(path))
            {
                this.Directory = path;
            }
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            string filename = this.File;
            if (filename != "" && System.IO.File.Exists(filename))
            {
                Document doc = new Document(filename);
                doc.Description = this.Popiska.Text + "";
                doc.DocumentDate = this.Datumovka.Value;
                this.Result = doc;
                this.DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show("Nebyl vybrán soubor k importu.", "Import souboru");
        }

        private void UpBtn_Click(object sender, EventArgs e)
        {
            DirectoryInfo parent = System.IO.Directory.GetParent(this.Directory);
            if (parent != null)
            {
                this.Directory = parent.FullName;
            }
        }

        /// <summary>
        /// Masky souborů z filtru ve tvaru dialogu "Popis|*.pdf;*.jpg|..." (platí první dvojice) nebo "*.pdf;*.jpg"
        /// </summary>
        internal static string[] _parse_filter(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return new[] { "*" };
            }
            string[] parts = filter.Split('|');
            string patterns = parts.Length > 1 ? parts[1] : parts[0];
            List<string> ret = new List<string>();
            foreach (string p in patterns.Split(';'))
            {
                if (p.Trim() != "") ret.Add(p.Trim());
            }
            return ret.Count == 0 ? new[] { "*" } : ret.ToArray();
        }

        private void _fill_files()
        {
            this.DirTxt.Text = this._directory;
            this.FilesList.BeginUpdate();
            this.FilesList.Items.Clear();
            try
            {
                List<string> dirs = new List<string>();
                foreach (string d in System.IO.Directory.GetDirectories(this._directory))
                {
                    dirs.Add("[" + Path.GetFileName(d) + "]");
                }
                dirs.Sort(StringComparer.CurrentCultureIgnoreCase);
                SortedSet<string> files = new SortedSet<string>(StringComparer.CurrentCultureIgnoreCase);
                foreach (string pattern in this._patterns)
                {
                    foreach (string f in System.IO.Directory.GetFiles(this._directory, pattern))
                    {
                        files.Add(Path.GetFileName(f));
                    }
                }
                foreach (string d in dirs) this.FilesList.Items.Add(d);
                foreach (string f in files) this.FilesList.Items.Add(f);
            }
            catch
            {
            }
            this.FilesList.EndUpdate();
            this._update_view();
        }

        private void _update_view()
        {
            string filename = this.File;
            this.SaveBtn.Enabled = filename != "";
            this.ImagePreview.Image = null;
            if (filename == "")
            {
                this.NoPreviewTxt.Text = "\r\n\r\n\r\n\r\nVyberte soubor k importu.";
                this.NoPreviewTxt.BringToFront();
                this.FileInfoTxt.Text = "Umístění: " + this.Directory;
                return;
            }
            Cursor old_cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            ShellInfo shell_info = new ShellInfo(filename);
            try
            {
                Image thumbnail = shell_info.Thumbnail;
                switch (thumbnail == null ? Path.GetExtension(filename).ToLower() : "")
                {
                    case "":
                        this.ImagePreview.Image = thumbnail;
                        this.ImagePreview.BringToFront();
                        break;
                    case ".txt":
                        this.TextPreview.Text = System.IO.File.ReadAllText(filename, System.Text.Encoding.Default);
                        this.TextPreview.BringToFront();
                        break;
                    case ".rtf":
                        this.RichTextPreview.LoadFile(filename);
                        this.RichTextPreview.BringToFront();
                        break;
                    default:
                        this.NoPreviewTxt.Text = "\r\n\r\n\r\n\r\nK danému souboru není náhled.";
                        this.NoPreviewTxt.BringToFront();
                        break;
                }
            }
            catch
            {
                this.NoPreviewTxt.Text = "\r\n\r\n\r\n\r\nK danému souboru není náhled.";
                this.NoPreviewTxt.BringToFront();
            }
            try
            {
                this.FileInfoTxt.Text = shell_info.GetTextFullInfo();
            }
            catch
            {
                this.FileInfoTxt.Text = filename;
            }
            Cursor.Current = old_cursor;
        }
    }
}
