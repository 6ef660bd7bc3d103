using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace conftool
{
	/// <summary>
	/// Okno, ktere zobrazuje trasovani behu (-g): text zapsany do Writer se pripisuje do viceradkoveho textoveho pole.
	/// </summary>
	public class TraceLogWindow : Form
	{
		private readonly TextBox logBox;
		private readonly TextWriter writer;

		public TraceLogWindow()
		{
			this.Text = "db3Updater";
			this.ClientSize = new Size(640, 400);
			this.logBox = new TextBox();
			this.logBox.Multiline = true;
			this.logBox.ReadOnly = true;
			this.logBox.ScrollBars = ScrollBars.Both;
			this.logBox.WordWrap = false;
			this.logBox.Dock = DockStyle.Fill;
			this.Controls.Add(this.logBox);
			this.writer = new TextBoxWriter(this.logBox);
		}

		/// <summary>
		/// Zapisovac, jehoz text se zobrazuje v okne
		/// </summary>
		public TextWriter Writer
		{
			get { return this.writer; }
		}

		private class TextBoxWriter : TextWriter
		{
			private readonly TextBox box;

			public TextBoxWriter(TextBox box)
			{
				this.box = box;
			}

			public override Encoding Encoding
			{
				get { return Encoding.Unicode; }
			}

			public override void Write(char value)
			{
				this.Write(value.ToString());
			}

			public override void Write(string value)
			{
				if (string.IsNullOrEmpty(value) || this.box.IsDisposed)
				{
					return;
				}
				if (this.box.InvokeRequired)
				{
					this.box.BeginInvoke(new Action<string>(this.box.AppendText), value);
				}
				else
				{
					this.box.AppendText(value);
				}
			}
		}
	}
}
