/*
 * Provides a lookup dialog: typing into a list box searches users on the server, and the chosen
 * row maps back to its record. ListForm only routes keys and selection into ListFormModel and
 * shows what the model pushes back. The model collects typed characters, waits one second after
 * the last key, then calls the login client's List asynchronously. Results arrive on pool threads,
 * so the form's callbacks marshal onto the UI thread with Invoke. Keys typed while a call is
 * running mark the result as stale, and a new search with the current text starts when the reply
 * arrives.
 */
using valvivex.lib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace raldezo
{
    class ListForm : Form
    {
        public ListForm(ILoginClient loginClient)
        {
            InitializeComponent();

            // Each callback checks InvokeRequired because the model calls it from timer and
            // async-callback threads; on the UI thread the method is called directly.
            this.model = new ListFormModel(loginClient, delegate (string s)
            {
                if (this.InvokeRequired) this.Invoke(new ListFormModel.StringSetCallback(this.SetLabel), new object[] { s });
                else this.SetLabel(s);
            },delegate (string s)
            {
                if (this.InvokeRequired) this.Invoke(new ListFormModel.StringSetCallback(this.SetState), new object[] { s });
                else this.SetState(s);
            }, delegate (string[] lines)
            {
                if (this.InvokeRequired) this.Invoke(new ListFormModel.fillListCallback(this.FillLines), new object[] { lines });
                else this.FillLines(lines);
            });
        }

        ListFormModel model;
        public ListFormModel Model { get => model; }


        private void FillLines(string[] lines)
        {
            lList.Items.Clear();
            lList.Items.AddRange(lines);
            // A new list invalidates the old selection, so the model's index is reset to none.
            // From then on, indexes line up with the new result's Auths.
            model.SelectItem(-1);
        }

        private void ListForm_Load(object sender, EventArgs e)
        {
            this.ActiveControl = lList;
        }

        private void lList_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Letters, digits and backspace (char 8) feed the search. Every key press is marked
            // handled, so the list box's own type-ahead never moves the selection.
            if (Char.IsLetterOrDigit(e.KeyChar) || e.KeyChar == 8) // backspace
            {
                model.CharacterKeyPressed(e.KeyChar);
            }
            e.Handled = true;
        }

        private void lList_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.PageDown:
                case Keys.PageUp:
                    // Navigation keys cancel any pending search and clear the typed text, so
                    // moving through the results never starts a new query.
                    model.CursorKeyPressed();
                    break;
            }
        }

        private void lList_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.model.SelectItem(lList.SelectedIndex);
        }

        private void SetLabel(string s)
        {
            this.lLookup.Text = s;
        }

        private void SetState(string s)
        {
            this.toolStripStatusState.Text = s;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lLookup = new System.Windows.Forms.Label();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusState = new System.Windows.Forms.ToolStripStatusLabel();
            this.botomPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panel = new System.Windows.Forms.Panel();
            this.lList = new System.Windows.Forms.ListBox();
            this.statusStrip.SuspendLayout();
            this.botomPanel.SuspendLayout();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lLookup
            // 
            this.lLookup.AutoSize = true;
            this.lLookup.Dock = System.Windows.Forms.DockStyle.Top;
            this.lLookup.Location = new System.Drawing.Point(0, 0);
            this.lLookup.Name = "lLookup";
            this.lLookup.Size = new System.Drawing.Size(0, 17);
            this.lLookup.TabIndex = 0;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusState});
            this.statusStrip.Location = new System.Drawing.Point(0, 357);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(493, 23);
            this.statusStrip.TabIndex = 2;
            this.statusStrip.Text = "statusStrip1";
            // 
            // toolStripStatusState
            // 
            this.toolStripStatusState.Name = "toolStripStatusState";
            this.toolStripStatusState.Size = new System.Drawing.Size(134, 18);
            this.toolStripStatusState.Text = "toolStripStatusState";
            // 
            // botomPanel
            // 
            this.botomPanel.Controls.Add(this.cancelButton);
            this.botomPanel.Controls.Add(this.okButton);
            this.botomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.botomPanel.Location = new System.Drawing.Point(0, 303);
            this.botomPanel.Name = "botomPanel";
            this.botomPanel.Size = new System.Drawing.Size(493, 54);
            this.botomPanel.TabIndex = 3;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(370, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(111, 46);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(12, 3);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(111, 46);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // panel
            // 
            this.panel.Controls.Add(this.lList);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 17);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(493, 286);
            this.panel.TabIndex = 4;
            // 
            // lList
            // 
            this.lList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lList.FormattingEnabled = true;
            this.lList.ItemHeight = 16;
            this.lList.Location = new System.Drawing.Point(0, 0);
            this.lList.Name = "lList";
            this.lList.Size = new System.Drawing.Size(493, 286);
            this.lList.TabIndex = 1;
            this.lList.SelectedIndexChanged += new System.EventHandler(this.lList_SelectedIndexChanged);
            this.lList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lList_KeyPress);
            this.lList.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.lList_PreviewKeyDown);
            // 
            // ListForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(493, 380);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.botomPanel);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.lLookup);
            this.Name = "ListForm";
            this.Text = "LDAP LOOKUP";
            this.Load += new System.EventHandler(this.ListForm_Load);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.botomPanel.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lLookup;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusState;
        private System.Windows.Forms.Panel botomPanel;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.ListBox lList;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
    }



    /// <summary>
    /// Holds search state shared by the UI thread, the timer thread and the async reply. The form
    /// owns the display, while the model owns the text buffer, the last response and the selected
    /// index.
    /// </summary>
    class ListFormModel
    {
        public delegate void StringSetCallback(string s);
        public delegate void fillListCallback(string[] lines);


        fillListCallback fillList;
        StringSetCallback setLabel;
        StringSetCallback setState;

        ILoginClient loginClient;

        StringBuilder keyBuffer = new StringBuilder();
        System.Threading.Timer keyTimer;
        serverCallback serverDeleg;
        object stateLock = new object();

        IListResponse res = null;
        public IListResponse ListResponse { get => res; }

        IAuthInfo[] auths;

        /// <summary>
        /// -1 means nothing is selected. Any other value is an index into auths, in the same order
        /// as the lines shown.
        /// </summary>
        int selectedItem = -1;

        /// <summary>
        /// Set when the timer fires during a call, so the reply handler starts another search with
        /// the newest text.
        /// </summary>
        bool dirty;


        public ListFormModel(ILoginClient loginClient, StringSetCallback setLabel, StringSetCallback setState, fillListCallback fillList) {
            this.loginClient = loginClient;
            this.setLabel = (s) =>
            {
                System.Diagnostics.Trace.WriteLine("setLabel|" + s);
                setLabel(s);
            };
            this.setState = (s) =>
            {
                System.Diagnostics.Trace.WriteLine("setState|" + s);
                setState(s);
            };
            this.fillList = (lines) =>
            {
                System.Diagnostics.Trace.WriteLine("setState|" + string.Join(", ", lines));
                fillList(lines);
            };
            this.state = State.Idle;


            // Created disabled (due time -1). Each keystroke re-arms it for a single shot one
            // second later, so a burst of typing produces one search. A call starts only when no
            // call is running; while Calling the request is deferred through dirty.
            keyTimer = new System.Threading.Timer(delegate (object state) {
                lock (stateLock) {
                    if (this.state != State.Calling) {
                        string key;
                        lock (keyBuffer) key = keyBuffer.ToString();
                        if (key.Length > 0) this.beginServerCall(key);
                    } else {
                        dirty = true;
                    }
                }
            }, null, -1, -1);

            serverDeleg = new serverCallback(this.loginClient.List);
        }

        private enum State { Idle, Calling, Error };

        private State _state;
        /// <summary>
        /// Every state change is shown in the status strip through setState.
        /// </summary>
        private State state { get => _state; set {
                _state = value;
                this.setState(value.ToString());
            }
            }

        public void CharacterKeyPressed(char c) {
            lock (keyBuffer) {
                if (c == 8) {
                    // Backspace drops the last character and does nothing on an empty buffer.
                    if (keyBuffer.Length > 0) keyBuffer.Length += -1; // erase last
                } else {
                    keyBuffer.Append(c);
                }
            }

            // Example: typing "a" then "b" re-arms the timer twice, and one search for "ab" runs a
            // second after "b". Erasing down to empty clears the list instead; a timer that is
            // already armed then finds an empty buffer and starts nothing.
            if (keyBuffer.Length > 0) keyTimer.Change(1000, -1);
            else this.fillList(new string[] { });


            setLabel(keyBuffer.ToString());
        }

        public void CursorKeyPressed() {
            keyTimer.Change(-1, -1);
            lock (keyBuffer) keyBuffer.Length = 0;
            setLabel(keyBuffer.ToString());
        }

        public IAuthInfo GetSelectedAuthId() {
            IAuthInfo auth = null;

            // Returns null when nothing is selected. The index is assumed to point into the auths
            // array from the last successful reply.
            if (this.selectedItem != -1) {
                auth = auths[selectedItem];
            }

            return auth;
        }

        internal void SelectItem(int selectedItem)
        {
            this.selectedItem = selectedItem;
        }


        delegate IListResponse serverCallback(string filter, int count, int maxDocumentAge);
        private void beginServerCall(string key)
        {
            Trace.WriteLine(string.Format(@"Calling|"+key));
            // Runs List on a thread-pool thread with the typed filter, 10 as count and 60000 as
            // maxDocumentAge. serverResponse runs when the call finishes.
            state = State.Calling;
            serverDeleg.BeginInvoke(key, 10, 60000, new AsyncCallback(this.serverResponse), null);
        }

        private void serverResponse(IAsyncResult ar)
        {
            try
            {
                // EndInvoke rethrows any exception from List; the catch below logs it and moves
                // the model to Error.
                res = serverDeleg.EndInvoke(ar);
                if (res != null)
                {
                    // Only a successful reply replaces auths. A failed reply clears the displayed
                    // list but keeps the earlier auths.
                    if (!res.IsFailure)
                    {
                        auths = res.Auths;
                        string[] sa = Array.ConvertAll(res.Auths, a => { return string.Format("{0} {1}", a.FullName, a.Email); });
                        fillList(sa);
                    } else {
                        fillList(new string[] { });
                    }
                    // Example: a search for "ab" is running and the user types "c". The timer sets
                    // dirty, so when the "ab" reply arrives, a search for "abc" starts at once
                    // instead of the model going Idle.
                    lock (stateLock) {
                        if (dirty) {
                            dirty = false;
                            string key;
                            lock (keyBuffer) key = keyBuffer.ToString();
                            if (key.Length > 0) this.beginServerCall(key);
                            else this.state = State.Idle;
                        } else {
                            this.state = State.Idle;
                        }
                    }
                } else {
                    // A null response sets Error; the next search the timer fires starts a new call.
                    this.state = State.Error;
                }
            }
            catch (Exception e)
            {
                this.state = State.Error;
                ValvivexContainer.LogException(e, "selhal serverResponse", new StackTrace(true), null);
            }
        }
    }
}
