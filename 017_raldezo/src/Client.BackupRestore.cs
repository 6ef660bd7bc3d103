using raldezo.ClientServices;
using System;
using System.Windows.Forms;

namespace raldezo
{
    public partial class Client
    {
        /// <summary>
        /// Záloha databáze s dialogem průběhu (ClientService.ShowBackup).
        /// </summary>
        public bool? ShowBackup(object owner, string targetFile, string backupType, Guid? dbid)
        {
            var progress = Backup(targetFile, backupType, dbid, out Guid jobid);
            return ShowProgress(owner, "Záloha databáze", progress, jobid);
        }

        /// <summary>
        /// Obnova databáze s dialogem průběhu (ClientService.ShowRestore).
        /// </summary>
        public bool? ShowRestore(object owner, string sourceFile, string restoreType, Guid? dbid)
        {
            var progress = Restore(sourceFile, restoreType, dbid, null, out Guid jobid);
            return ShowProgress(owner, "Obnova databáze", progress, jobid);
        }

        private bool? ShowProgress(object owner, string caption, IObservable<IProgress> progress, Guid jobid)
        {
            using (var form = new BackupRestoreForm(caption, progress, () => Cancel(jobid.ToString("N"))))
            {
                IWin32Window ownerWindow = owner as IWin32Window;
                if (ownerWindow == null && owner is int hwnd && hwnd != 0 && hwnd != -1)
                {
                    ownerWindow = (IWin32Window)NativeWindow.FromHandle(new IntPtr(hwnd)) ?? new AuthTest.WindowWrapper(new IntPtr(hwnd));
                }
                form.ShowDialog(ownerWindow);
                return form.Result;
            }
        }
    }
}
