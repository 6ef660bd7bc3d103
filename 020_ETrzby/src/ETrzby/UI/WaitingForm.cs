/*
 * Shows a modal dialog while an asynchronous function runs on the thread pool, and lets the user
 * request cancellation. InvokeFunction attaches the caller's CancellationTokenSource, then
 * InvokeFunctionBase starts the task once the form is shown and blocks in ShowDialog until the
 * task's continuation closes the form. The Cancel button only signals the shared token source, and
 * the timer enables that button after a delay.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ETrzby.UI;

internal class WaitingForm : ETrzbyFormBase
{
    private IContainer components;
    private Label label1;
    private PictureBox pictureBox1;
    private Button btCancel;
    private System.Windows.Forms.Timer timer;

    public WaitingForm()
    {
        InitializeComponent();
        base.AutoPersistBounds = false;
    }

    private CancellationTokenSource Canceller { get; set; }

    private TResult InvokeFunctionBase<TResult>(IWin32Window dlgOwner, Func<Task<TResult>> function)
    {
        if (function == null)
        {
            throw new ArgumentNullException("function");
        }

        // Created on the UI thread so the continuation, which runs on a pool thread, can post
        // Close back to the form's thread.
        WindowsFormsSynchronizationContext syncContext = new WindowsFormsSynchronizationContext();
        var localCanceller = Canceller;
        Task<TResult> task = null;
        // Starting the task from Shown means the form exists on screen before the task can finish,
        // so the posted Close cannot run before ShowDialog.
        base.Shown += (object s, EventArgs e) =>
        {
            task = Task.Run(function, localCanceller?.Token ?? CancellationToken.None);
            // The continuation runs whether the task succeeds, faults or is cancelled, so the
            // dialog always closes.
            task.ContinueWith(delegate(Task<TResult> m)
            {
                syncContext.Post(delegate
                {
                    Close();
                }, null);
            }, TaskScheduler.Default);
            timer.Start();
        };
        if (dlgOwner == null)
        {
            base.ShowInTaskbar = true;
            base.StartPosition = FormStartPosition.CenterScreen;
        }
        Cursor currentCursor = Cursor.Current;
        ShowDialog(dlgOwner);
        Cursor.Current = currentCursor;
        // Cancellation counts only if the task did not run to completion; a task that finished
        // anyway still returns its result.
        if (task.Status != TaskStatus.RanToCompletion && localCanceller != null && localCanceller.IsCancellationRequested)
        {
            throw new UserCancelledException();
        }
        // Throws an AggregateException wrapping the function's exception if the task faulted.
        return task.Result;
    }

    private void AbortAndClose()
    {
        // Only signals the token; the form stays open until the running task ends and its
        // continuation closes it.
        CancellationTokenSource obj = Canceller ?? throw new InvalidOperationException("Cannot abort when canceller is null");
        obj.Cancel();
        base.Cursor = Cursors.WaitCursor;
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
        Cursor.Current = Cursors.WaitCursor;
        try
        {
            AbortAndClose();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Fires once, 2000 ms after showing, because the timer is stopped on the first tick; the
    /// button stays disabled if cancellation was already requested.
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
        timer.Stop();
        btCancel.Enabled = Canceller != null && !Canceller.IsCancellationRequested;
    }

    /// <summary>
    /// Both function and canceller are required; the form is disposed once the dialog closes.
    /// </summary>
    public static TResult InvokeFunction<TResult>(IWin32Window dlgOwner, Func<Task<TResult>> function, CancellationTokenSource canceller)
    {
        if (function == null)
        {
            throw new ArgumentNullException("function");
        }
        if (canceller == null)
        {
            throw new ArgumentNullException("canceller");
        }
        using WaitingForm obj = new WaitingForm();
        obj.Canceller = canceller;
        return obj.InvokeFunctionBase(dlgOwner, function);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.label1 = new Label();
        this.pictureBox1 = new PictureBox();
        this.btCancel = new Button();
        this.timer = new System.Windows.Forms.Timer(this.components);
        ((ISupportInitialize)this.pictureBox1).BeginInit();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((byte)(238)));
        this.label1.ForeColor = Color.Green;
        this.label1.Location = new Point(81, 9);
        this.label1.Name = "label1";
        this.label1.Size = new Size(156, 48);
        this.label1.TabIndex = 3;
        this.label1.Text = "Odesílám tržbu...";
        this.label1.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // pictureBox1
        // 
        this.pictureBox1.Image = ETrzby.Properties.Resources.Working48x48;
        this.pictureBox1.Location = new Point(12, 9);
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.Size = new Size(48, 48);
        this.pictureBox1.TabIndex = 2;
        this.pictureBox1.TabStop = false;
        // 
        // btCancel
        // 
        this.btCancel.BackColor = SystemColors.Control;
        this.btCancel.Cursor = Cursors.Hand;
        this.btCancel.Enabled = false;
        this.btCancel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
        this.btCancel.ForeColor = Color.Black;
        this.btCancel.Location = new Point(85, 62);
        this.btCancel.Name = "btCancel";
        this.btCancel.Size = new Size(120, 32);
        this.btCancel.TabIndex = 4;
        this.btCancel.Text = "Zrušit";
        this.btCancel.UseVisualStyleBackColor = false;
        this.btCancel.Click += new EventHandler(this.btCancel_Click);
        // 
        // timer
        // 
        this.timer.Interval = 2000;
        this.timer.Tick += new EventHandler(this.timer_Tick);
        // 
        // WaitingForm
        // 
        this.AutoScaleDimensions = new SizeF(96F, 96F);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.BackColor = Color.FromArgb(237, 244, 255);
        this.ClientSize = new Size(271, 106);
        this.ControlBox = false;
        this.Controls.Add(this.btCancel);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.pictureBox1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.HelpEnabled = false;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WaitingForm";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Prosím čekejte...";
        ((ISupportInitialize)this.pictureBox1).EndInit();
        this.ResumeLayout(false);
    }
}
