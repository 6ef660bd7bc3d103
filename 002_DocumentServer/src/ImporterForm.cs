using MajorDetail;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace DocumentServer
{
    [ClassInterface(ClassInterfaceType.None)]
    internal partial class ImporterForm : Form, IDisposable
    {
        public Document Result;
        private string _directory;
        private string _execute;
        private int _no_preview_size;
        private string _syskeyprofile;

        public ImporterForm(string title = null, string profile = null)
        {
            this.InitializeComponent();
            if (title == null)
            {
                title = "Import pomocí externího programu";
            }
            this.Text = title;
            if (profile == null)
            {
                profile = "";
            }
            if (profile == "")
            {
                profile = "Default";
            }
            this.SystemKeyProfile = profile;
            this.EmptyPreview.BringToFront();
            this.EmptyPreview.Dock = DockStyle.Fill;
            ToolTip tip = new ToolTip();
            tip.SetToolTip(this.SelectExecBtn, "Vyhledání umístění předívacího programu");
            tip.SetToolTip(this.SaveSetupBtn, "Uložení nastavení");
            tip.SetToolTip(this.ExchangeBtn, "Vyhledání umístění předívacího souboru");
            tip.SetToolTip(this.SaveBtn, "Převzetí souboru");
        }

        public string Directory
        {
            get
            {
                return this._directory;
            }
            set
            {
                this._directory = value;
            }
        }

        public string Execute
        {
            get
            {
                return this._execute;
            }
            set
            {
                this._execute = value;
            }
        }

        public string File
        {
            get
            {
                try
                {
                    return System.IO.Directory.GetFiles(this.Directory)[0];
                }
                catch
                {
                    return "";
                }
            }
        }

        public string SystemKeyProfile
        {
            get
            {
                return this._syskeyprofile;
            }
            set
            {
                this._syskeyprofile = value;
            }
        }

        private string RegistryKeyNode
        {
            get
            {
                return @"HKEY_LOCAL_MACHINE\SOFTWARE\NORTHWIND SOFT INC.\Activex\DocumentImporter\" + this.SystemKeyProfile;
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

        private void DeleteFilesChck_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.DeleteFilesChck.Checked)
                {
                    if (MessageBox.Show("Přejete si aby byl obsah předávací složky před spuštěním vymazáván a poté přebírán první nalezený soubor?", "Externí import", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        this._delete_files();
                    }
                    else
                    {
                        this.DeleteFilesChck.Checked = false;
                    }
                }
                else
                {
                    MessageBox.Show("Složka nebude před spuštěním vymazána a bude přebírán první nalezený soubor.", "Externí import");
                }
            }
            catch
            {
            }
        }

        private void ExecuteBtn_Click(object sender, EventArgs e)
        {
            ProcessStartInfo startinfo = new ProcessStartInfo();
            startinfo.FileName = this.Execute;
            try
            {
                using (Process p = Process.Start(startinfo))
                {
                    p.WaitForExit();
                    int exit_code = p.ExitCode;
                }
            }
            catch
            {
                MessageBox.Show("Nelze spustit importovací program.\nPrověřte zda existuje, případně jeho nastavení.", "Externí import");
            }
            this._update_view();
            this._auto_save_test();
        }

        private void ImportForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Dispose();
        }

        private void ImportForm_Shown(object sender, EventArgs e)
        {
            this._read_registry();
            this._delete_files();
            this.BeginInvoke(new Func<bool>(this._auto_run_test));
        }

        private void LabelTxt_Validating(object sender, CancelEventArgs e)
        {
            if (this.Popiska.Text != "")
            {
                string label = this.Popiska.Text + "";
                label = label.Trim().Replace("~", "").Replace("<", "").Replace("<", "").Replace(">", "").Replace("%", "");
                if (label.Length > 0)
                {
                    label = label.Substring(0, 1).ToUpper() + label.Substring(1, (label.Length - 1));
                }
                this.Popiska.Text = label;
            }
        }

        private void NoPreviewChck_CheckedChanged(object sender, EventArgs e)
        {
            this._update_view();
        }

        private void PreviewBtn_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(this.File);
            }
            catch
            {
                MessageBox.Show("K souboru není žádný asociovaný prohlížeč.");
            }
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            string filename = this.File + "";
            try
            {
                if (System.IO.File.Exists(filename))
                {
                    Document doc = new Document(filename);
                    doc.Description = this.Popiska.Text + "";
                    doc.DocumentDate = this.Datumovka.Value;
                    this.Result = doc;
                    this.DialogResult = DialogResult.OK;
                    return;
                }
            }
            catch
            {
            }
            MessageBox.Show("Nelze najít soubor.\nPrověřte zda je zadán, případně zda existuje.", "Externí import");
        }

        private void SaveSetupBtn_Click(object sender, EventArgs e)
        {
            this._save_registry();
        }

        private void SelectExchangeBtn_Click(object sender, EventArgs e)
        {
            Type shellappicon = Type.GetTypeFromCLSID(new Guid("5CB25930-0036-4F87-97FE-020CC3B27B85"));
            object shellappicon_instance = Activator.CreateInstance(shellappicon);
            long owner = this.Handle.ToInt32();
            string directory = shellappicon.InvokeMember("BrowseForFolder", System.Reflection.BindingFlags.GetProperty, null, shellappicon_instance, new object[]
            {
                owner,
                "Výběr adresáře pro import",
                (long)0,
                ""
            }) as string;
            if (!string.IsNullOrWhiteSpace(directory))
            {
                this.Directory = directory;
                this._update_view();
            }
        }

        private void SelectExecBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog openfiledialog = new OpenFileDialog();
            openfiledialog.Filter = "Program (*.exe)|*.exe";
            openfiledialog.CheckFileExists = true;
            openfiledialog.Multiselect = false;
            openfiledialog.Title = "Zvolte importní program";
            openfiledialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (openfiledialog.ShowDialog() == DialogResult.OK)
            {
                string exec = openfiledialog.FileName;
                this.Execute = exec;
                if (exec != null)
                {
                    this._update_view();
                }
            }
        }

        private bool _auto_run_test()
        {
            if (this.AutoRunChck.Checked)
            {
                this.ExecuteBtn.PerformClick();
                return true;
            }
            return false;
        }

        private bool _auto_save_test()
        {
            bool fileready = false;
            try
            {
                fileready = System.IO.File.Exists(this.File);
            }
            catch
            {
            }
            if ((fileready)
            && this.AutoSaveChck.CheckState == CheckState.Checked)
            {
                this.SaveBtn.PerformClick();
                return true;
            }
            return false;
        }

        private void _delete_files()
        {
            try
            {
                if (this.DeleteFilesChck.Checked)
                {
                    string[] files = System.IO.Directory.GetFiles(this.Directory);
                    if (files.Length != 0
                    && MessageBox.Show("Vymazat složku " + this.Directory + " ?", "Externí import", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        foreach (string file in files)
                        {
                            System.IO.File.Delete(file);
                        }
                    }
                }
            }
            catch
            {
            }
            this._update_view();
        }

        private void _read_registry()
        {
            string result = (string)Registry.GetValue(RegistryKeyNode, "Program", "");
            this.Execute = (result == null ? "" : result);
            result = (string)Registry.GetValue(RegistryKeyNode, "Directory", "");
            this.Directory = (result == null ? "" : result);
            result = (string)Registry.GetValue(RegistryKeyNode, "Popiska", "");
            this.Popiska.Text = (result == null ? "" : result);
            result = (string)Registry.GetValue(RegistryKeyNode, "DeleteBefore", "False");
            if (result=="True")
            {
                this.DeleteFilesChck.CheckState = CheckState.Checked;
            }
            result = (string)Registry.GetValue(RegistryKeyNode, "AutoSave", "False");
            if (result=="True")
            {
                this.AutoSaveChck.CheckState = CheckState.Checked;
            }
            else
            {
                this.AutoSaveChck.CheckState = CheckState.Unchecked;
            }
            result = (string)Registry.GetValue(RegistryKeyNode, "AutoRun", "False");
            if (result=="True")
            {
                this.AutoRunChck.CheckState = CheckState.Checked;
            }
            else
            {
                this.AutoRunChck.CheckState = CheckState.Unchecked;
            }
            result = (string)Registry.GetValue(RegistryKeyNode, "NoPreview", "False");
            if (result=="True")
            {
                this.NoPreviewChck.CheckState = CheckState.Checked;
            }
            else
            {
                this.NoPreviewChck.CheckState = CheckState.Unchecked;
            }
        }

        private void _save_registry()
        {
            Registry.SetValue(RegistryKeyNode, "DeleteBefore", (this.DeleteFilesChck.CheckState == CheckState.Checked ? "True" : "False"));
            Registry.SetValue(RegistryKeyNode, "Directory", (this.Directory == null ? "" : this.Directory));
            Registry.SetValue(RegistryKeyNode, "Program", (this.Execute == null ? "" : this.Execute));
            Registry.SetValue(RegistryKeyNode, "Popiska", (this.Popiska.Text == null ? "" : this.Popiska.Text));
            Registry.SetValue(RegistryKeyNode, "AutoSave", (this.AutoSaveChck.CheckState == CheckState.Checked ? "True" : "False"));
            Registry.SetValue(RegistryKeyNode, "AutoRun", (this.AutoRunChck.CheckState == CheckState.Checked ? "True" : "False"));
            Registry.SetValue(RegistryKeyNode, "NoPreview", (this.NoPreviewChck.CheckState == CheckState.Checked ? "True" : "False"));
        }

        private void _update_view()
        {
            Cursor old_cursor;
            try
            {
                Icon icon = null;
                string filename = this.Execute;
                string file = this.File;
                icon = System.Drawing.Icon.ExtractAssociatedIcon(filename);
                this.ExecTxtBox.Text = Path.GetFileName(filename);
                this.ExecIconBox.Image = icon.ToBitmap();
            }
            catch
            {
                this.ExecTxtBox.Text = null;
                this.ExecIconBox.Image = null;
            }
            if (this.NoPreviewChck.CheckState == CheckState.Checked)
            {
                if (this._no_preview_size == 0)
                {
                    this._no_preview_size = this.PreviewBox.Height;
                    this.Size = new Size(this.Size.Width, (this.Size.Height - this.PreviewBox.Height));
                    this.PreviewBox.Visible = false;
                    return;
                }
            }
            else
            {
                if (this._no_preview_size != 0)
                {
                    this.Size = new Size(this.Size.Width, (this.Size.Height + this._no_preview_size));
                    this._no_preview_size = 0;
                    this.PreviewBox.Visible = true;
                }
            }
            old_cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string filename = this.File;
                bool acceptable = true;
                this.WaitPreview.Dock = DockStyle.Fill;
                this.WaitPreview.BringToFront();
                this.FileInfoTxt.Text = "";
                ShellInfo shell_info = new ShellInfo(filename);
                string extension = Path.GetExtension(filename);
                this.IconBox.Image = shell_info.Icon.ToBitmap();
                this.IconBox.BringToFront();
                Image thumbnail = shell_info.Thumbnail;
                if (thumbnail == null)
                {
                    switch (extension)
                    {
                        case ".txt":
                            this.TextPreview.Dock = DockStyle.Fill;
                            this.TextPreview.Text = System.IO.File.ReadAllText(filename, System.Text.Encoding.Default);
                            this.TextPreview.BringToFront();
                            break;
                        case ".html":
                            this.HtmlPreview.Dock = DockStyle.Fill;
                            this.HtmlPreview.Navigate(filename);
                            this.HtmlPreview.BringToFront();
                            break;
                        case ".rtf":
                            this.RichTextPreview.Dock = DockStyle.Fill;
                            this.RichTextPreview.LoadFile(filename);
                            this.RichTextPreview.BringToFront();
                            break;
                        default:
                            this.NoPreviewTxt.Dock = DockStyle.Fill;
                            this.NoPreviewTxt.BringToFront();
                            acceptable = false;
                            break;
                    }
                }
                if (thumbnail != null)
                {
                    this.ImagePreview.Dock = DockStyle.Fill;
                    this.ImagePreview.Image = thumbnail;
                    this.ImagePreview.BringToFront();
                }
                if (!acceptable)
                {
                    this.NoPreviewTxt.Text = "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\nK danému souboru není náhled." + "\r\n" + "Použijte asociovaný prohlížeč na tlačítku \"Prohlížeč...\"";
                    this.NoPreviewTxt.Dock = DockStyle.Fill;
                    this.NoPreviewTxt.BringToFront();
                }
                this.FileInfoTxt.Text = shell_info.GetTextFullInfo();
                this.PreviewBtn.Visible = true;
                this.SaveBtn.Enabled = true;
                this.PreviewBtn.BringToFront();
                Cursor.Current = old_cursor;
            }
            catch
            {
                this.NoPreviewTxt.Text = "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\nPředávací soubor není k dispozici." + "\r\n";
                this.NoPreviewTxt.Dock = DockStyle.Fill;
                this.NoPreviewTxt.BringToFront();
                if (this.File == "")
                {
                    this.FileInfoTxt.Text = "Umístění: " + this.Directory;
                }
                else
                {
                    this.FileInfoTxt.Text = this.File;
                }
                this.PreviewBtn.Visible = true;
                this.SaveBtn.Enabled = true;
                this.PreviewBtn.BringToFront();
                Cursor.Current = old_cursor;
            }
        }
    }
}
