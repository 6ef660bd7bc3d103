/*
 * Shows the Windows credential dialog through a COM object created from a fixed CLSID. It keeps
 * showing the dialog until the LogonUserCallback accepts the entered name and password, or until
 * the dialog returns anything but success. Each attempt that gets past the dialog is reported to
 * CredUIConfirmCredentials for the same server name. A rejection shows the dialog again with the
 * incorrect-password flag and the name last typed. The last user name seen is kept for the User
 * property, and switch-controlled tracing marks entry, each result and exit.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace AuthTest
{
    /// <summary>
    /// Returns true when the given name and password are accepted; false makes PromptForPassword
    /// ask again.
    /// </summary>
    public delegate bool LogonUserCallback(string username,string password);

    public class AuthPrompt
    {
        Bitmap banner;
        string caption;
        LogonUserCallback logonUser;
        /// <summary>
        /// The switch is named after the lowercased class name and is enabled by default through
        /// the value 1 unless configuration sets it otherwise. It gates every trace line in
        /// PromptForPassword.
        /// </summary>
        private static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(AuthPrompt).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(AuthPrompt).ToString(), "1");
            
        string message;
        string serverName;
        private string _user;

        public AuthPrompt(string serverName, LogonUserCallback logonUser, Bitmap banner, string caption, string message)
        {
            this.serverName = serverName;
            this.logonUser = logonUser;
            this.banner = banner;
            this.caption = caption;
            this.message = message;
        }

        /// <summary>
        /// Null until PromptForPassword has run. After that it holds the name from the last dialog
        /// result, which may be null if the dialog returned no name.
        /// </summary>
        public string User
        {
            get
            {
                return _user;
            }
        }

        [DllImport("credui", EntryPoint = "CredUIPromptForCredentials")]
        private static extern CredUIReturnCodes CredUIPromptForCredentials(
                     ref CREDUI_INFO creditUR,
                     string targetName,
                     IntPtr reserved1,
                     int iError,
                     System.Text.StringBuilder userName,
                     int maxUserName,
                     System.Text.StringBuilder password,
                     int maxPassword,
                     [MarshalAs(UnmanagedType.Bool)] ref Boolean pfSave,
                     CREDUI_FLAGS flags
       );

        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("credui", EntryPoint = "CredUIConfirmCredentials")]
        private static extern CredUIReturnCodes CredUIConfirmCredentials
                    (string targetName,
                     [MarshalAs(UnmanagedType.Bool)] bool bConfirm
        );

        public struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hbmBanner;
            public IntPtr hwndParent;
            public string pszCaptionText;
            public string pszMessageText;
        }


        public enum CredUIReturnCodes
        {
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_NOT_FOUND = 1168,
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            ERROR_INSUFFICIENT_BUFFER = 122, // 0x0000007A
            ERROR_INVALID_PARAMETER = 87,    // 0x00000057
            ERROR_INVALID_FLAGS = 1004,      // 0x000003EC
        }

        [Flags]
        enum CREDUI_FLAGS
        {
            INCORRECT_PASSWORD = 0x1,
            DO_NOT_PERSIST = 0x2,
            REQUEST_ADMINISTRATOR = 0x4,
            EXCLUDE_CERTIFICATES = 0x8,
            REQUIRE_CERTIFICATE = 0x10,
            SHOW_SAVE_CHECK_BOX = 0x40,
            ALWAYS_SHOW_UI = 0x80,
            REQUIRE_SMARTCARD = 0x100,
            PASSWORD_ONLY_OK = 0x200,
            VALIDATE_USERNAME = 0x400,
            COMPLETE_USERNAME = 0x800,
            PERSIST = 0x1000,
            SERVER_CREDENTIAL = 0x4000,
            EXPECT_CONFIRMATION = 0x20000,
            GENERIC_CREDENTIALS = 0x40000,
            USERNAME_TARGET_CREDENTIALS = 0x80000,
            KEEP_USERNAME = 0x100000,
        }

        public bool PromptForPassword(IntPtr hwndParent)
        {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AuthPrompt.PromptForPassword|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwndParent));

            string credentialUser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            int ixA = credentialUser.IndexOf('\\');
            if (ixA != -1)
                credentialUser = credentialUser.Substring(ixA + 1);

            Type type1 = Type.GetTypeFromCLSID(new Guid("1DF86366-0A99-43CB-B878-E77265050A06"));
            object comobj;
            comobj = Activator.CreateInstance(type1);

            // banner must not be null, because its bitmap handle is passed to Init along with the
            // server name, texts and parent window.
            IntPtr hBanner = banner.GetHbitmap();
            type1.InvokeMember("Init", System.Reflection.BindingFlags.InvokeMethod, null, comobj,new object[] { serverName, message, caption, hwndParent,hBanner });

            string user = credentialUser;
            string pass = null;

            // EXPECT_CONFIRMATION is the reason each successful prompt below is followed by
            // CredUIConfirmCredentials.
            CREDUI_FLAGS flags =  CREDUI_FLAGS.DO_NOT_PERSIST | CREDUI_FLAGS.EXCLUDE_CERTIFICATES | CREDUI_FLAGS.ALWAYS_SHOW_UI |
                      CREDUI_FLAGS.EXPECT_CONFIRMATION | CREDUI_FLAGS.GENERIC_CREDENTIALS;
            CredUIReturnCodes pres = CredUIReturnCodes.NO_ERROR;

            while (true)
            {
                object[] parms = new object[] { (int)flags, user };
                // The COM result is one string of NUL-separated parts: status code, user name and
                // password. Splitting 0, user1, pw gives status NO_ERROR with that name and
                // password.
                string res = (type1.InvokeMember("PromptForCredentials", System.Reflection.BindingFlags.GetProperty, null, comobj, parms)) as string;
                string[] vals = res.Split(unchecked((char)0x00) /*c++ CHAR_SEPARATOR*/);

                int resParse;
                // A missing or non-numeric status counts as ERROR_INVALID_PARAMETER, which ends
                // the loop as a failure.
                pres = CredUIReturnCodes.ERROR_INVALID_PARAMETER;
                if (vals.Length >= 1 && Int32.TryParse(vals[0], out resParse))
                    pres = (CredUIReturnCodes)resParse;

                if (vals.Length > 1)
                    user = vals[1];
                else
                    user = null;

                if (vals.Length > 2)
                    pass = vals[2];
                else
                    pass = null;

                System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|resPromptCred|{1}", ssIntf.DisplayName, pres));

                // Cancel (1223) or any other error stops prompting, and the method then returns
                // false.
                if (pres != CredUIReturnCodes.NO_ERROR)
                    break;

                bool loggedOn = logonUser(user, pass);
                // The confirmation result is only traced and does not affect the loop.
                CredUIReturnCodes res2 = CredUIConfirmCredentials(serverName, loggedOn);

                System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|resConfirmCred|{1}", ssIntf.DisplayName, res2));

                // Acceptance ends the loop. Otherwise INCORRECT_PASSWORD is added, so the next
                // dialog shows the error and is pre-filled with the name just entered.
                if (loggedOn)
                    break;
                else
                    flags |= CREDUI_FLAGS.INCORRECT_PASSWORD;
            }


            DeleteObject(hBanner);

            // After the loop, a NO_ERROR status can only mean that logonUser accepted the
            // credentials.
            bool accepted = CredUIReturnCodes.NO_ERROR == pres;

            // This is stored even on failure, so User then holds whatever the last dialog
            // returned.
            _user = user;

            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AuthPrompt.PromptForPassword|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), accepted));

            return accepted;
        }


    }
}
