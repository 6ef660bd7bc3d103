/*
 * Extends DataGridView so that a hint text is painted in the empty area below the displayed rows.
 * It turns a bare Enter key, or a double-click on a cell or row header, into a Confirmed event. It
 * also wraps every current-cell change that passes through SetCurrentCellAddressCore with a
 * cancelable RowDeactivating event and RowDeactivated/RowActivated events. Record access and
 * CurrentRowIndex go through the CurrencyManager that BindingContext keeps for DataSource and
 * DataMember, so they assume the grid is bound directly to a list. Column layout is captured into
 * a ColumnInfoCol stamped with the combined DPI. It is applied back with widths rescaled by the
 * ratio of the current DPI to the stored one, and ShowColumnSettings chains the two around a modal
 * dialog. The watermark is drawn inside PaintBackground into an off-screen bitmap. Property
 * setters and resizing invalidate only the region returned by GetRectangleUnderRows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;
using Helpers = VALVIVEX.Tools.Helpers;

namespace ETrzby.UI.GridSupport
{
    // This is a DataGridView with the following added features:
	// - adds a watermark that is rendered when a custom text is set or no rows are present
	// - renders the watermark with flicker-less rendering
	// - raises Confirmed event when Enter key is hit or a row is double-clicked; the Enter key is suppressed so that
	//   form does not commit dialog and close it
	// - new events RowDeactivating, RowDeactivated and RowActivated raised when the current row changes
	// - (de-)serializes settings of displayed columns + their order
	// - scales column widths together with the control
	// - adds other small helper methods

    internal class ETrzbyGrid : System.Windows.Forms.DataGridView
    {
        // string to be displayed when no rows are present & watermark is enabled
        private string _watermarkCustomText;

        /// <summary>
        /// ShouldSerializeWatermarkColor and ResetWatermarkColor compare against this value, so the
        /// designer writes a color only when it differs from the system Control color.
        /// </summary>
        private static readonly Color WATERMARK_DEFAULT_COLOR = Color.FromKnownColor(KnownColor.Control);

        // watermark's color
        private Color _watermarkColor = WATERMARK_DEFAULT_COLOR;

        #region Properties

		// row index of current row
         [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentRowIndex
        {
            // When the grid is bound, the getter returns the currency manager position; otherwise
            // it falls back to the row of CurrentCellAddress, which is -1 when there is no current
            // cell.
            get
            {
                // current weirdness:
				// - when no rows are present
				// - when CurrentCell is null
                if (DataSource != null && BindingContext != null)
                {
                    CurrencyManager cm = (CurrencyManager)(BindingContext[DataSource, DataMember]);
                    if (cm != null) return cm.Position;
                }

                return CurrentCellAddress.Y;
            }
            set
            {
                // The position moves only when the value differs, so assigning the index that is
                // already current causes no position change.
                if (CurrentRowIndex != value)
                {
                    CurrencyManager cm = (CurrencyManager)(BindingContext[DataSource, DataMember]);
                    if (cm != null)
                    {
                        cm.Position = value;
                    }
                }
            }
        }

		// column index of current cell
         [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentColumnIndex
        {
            get
            {
                // Returns -1 when there is no current cell, the same convention as
                // CurrentCellAddress; OnCellMouseDown uses this as its fallback column.
                return (CurrentCell != null) ? CurrentCell.ColumnIndex : -1;
            }
        }

        /// <summary>
		/// Text displayed when no rows are present in grid and WatermarkEnabled property is set to true. If assigned 'null' string, default watermark is used.
		/// </summary>
        [DefaultValue("")]
        [Localizable(true)]
        [Category("Appearance")]
        public string WatermarkCustomText
        {
            // The getter never returns null, so the setter comparison and GetWatermarkText treat
            // null and empty alike.
            get { return _watermarkCustomText ?? string.Empty; }
            set
            {
                // Null is stored as empty, and empty custom text makes GetWatermarkText fall back
                // to the default resource text while the grid has no rows.
                if (value == null)
                {
                    value = string.Empty;
                }
                if (value != WatermarkCustomText)
                {
                    _watermarkCustomText = value;
                    // Only the area under the rows can hold the watermark, so only that area is
                    // repainted; before the handle exists there is nothing to repaint.
                    if (IsHandleCreated)
                        Invalidate(GetRectangleUnderRows(ClientRectangle), false);
                }
            }
        }

		/// <summary>
		/// Custom text wins and is shown even when rows exist, in the free space below them.
		/// Without custom text, the resource text is used only when Rows.Count is 0. An empty
		/// result disables watermark painting: with no custom text and 3 rows, the result is empty
		/// and PaintBackground takes the plain path.
		/// </summary>
		private string GetWatermarkText()
		{
			string text = WatermarkCustomText;
			if (string.IsNullOrEmpty(text) && Rows.Count == 0)
				text = Properties.Resources.NO_ROWS_IN_LIST;
			return text;
		}

        [Category("Appearance")]
        public Color WatermarkColor
        {
            get { return _watermarkColor; }
            set
            {
                if (value != WatermarkColor)
                {
                    _watermarkColor = value;
                    if (IsHandleCreated)
                        Invalidate(GetRectangleUnderRows(ClientRectangle), false);
                }
            }
        }

        /// <summary>
        /// The designer finds this ShouldSerialize/Reset pair by its naming pattern and uses it to
        /// decide whether WatermarkColor is written and what Reset restores.
        /// </summary>
        private bool ShouldSerializeWatermarkColor()
        {
            return WatermarkColor != WATERMARK_DEFAULT_COLOR;
        }

        private void ResetWatermarkColor()
        {
            WatermarkColor = WATERMARK_DEFAULT_COLOR;
        }

        #endregion

        #region Methods

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Column widths are fixed pixel values that the base scaling does not touch, so they
            // are multiplied by the horizontal factor only. For example, a 75 px column at factor
            // 1.25 becomes Math.Round(93.75) = 94.
            if (factor.Width != 1f)
                // scale columns
                foreach (DataGridViewColumn item in Columns)
                    item.Width = (int)Math.Round(item.Width * factor.Width);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The region below the rows changes with the control size, so the centered text is
            // repainted in its new place; when there is no watermark text, nothing is invalidated.
            if (!string.IsNullOrEmpty(GetWatermarkText()))
                Invalidate(GetRectangleUnderRows(ClientRectangle), false);
        }

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			// set current cell before context menu appears
			if (e.Button == MouseButtons.Right && e.RowIndex >= 0)
			{
				// A right-click on a row header has column index -1, so the current column is
				// kept. The row is selected only when the move succeeded, which it does not if
				// RowDeactivating cancels it, and an existing multi-row selection is kept.
				int colIndex = e.ColumnIndex;
				if (colIndex < 0) colIndex = CurrentColumnIndex;
				if (SetCurrentCellWithoutClearSelection(colIndex, e.RowIndex))
				{
					Rows[e.RowIndex].Selected = true;
				}
			}

			base.OnCellMouseDown(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyData equals Keys.Return only for Enter without modifiers, so Shift+Enter or
			// Ctrl+Enter is not confirmed. Setting Handled before calling base keeps the grid from
			// moving to the next row, and Confirmed fires before base handling.
			if (e.KeyData == Keys.Return)
			{
				e.Handled = true;
				OnConfirmed(EventArgs.Empty);
			}
			base.OnKeyDown(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			// Double-click arguments carry no position, so the cursor position is converted to
			// client coordinates and hit-tested. Double-clicks on column headers, dividers or
			// empty space therefore do not confirm.
			Point p = Cursor.Position;
			p = this.PointToClient(p);
			HitTestInfo hi = HitTest(p.X, p.Y);
			if (hi.Type == DataGridViewHitTestType.Cell || hi.Type == DataGridViewHitTestType.RowHeader)
			{
				OnConfirmed(EventArgs.Empty);
			}

			base.OnDoubleClick(e);
		}

		protected override bool SetCurrentCellAddressCore(int newColumnIndex, int newRowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
		{
			// The old address is captured before the base call because the base call overwrites
			// CurrentCellAddress.
			int oldRowIndex = CurrentCellAddress.Y;
			int oldColIndex = CurrentCellAddress.X;

			// Only a change of row raises events; moving between columns of the same row raises
			// none. Cancelling RowDeactivating returns false and leaves the current cell
			// unchanged.
			if (oldRowIndex != newRowIndex && oldRowIndex > -1)
			{
				DataGridViewCellCancelEventArgs args = new DataGridViewCellCancelEventArgs(oldColIndex, oldRowIndex);
				OnRowDeactivating(args);
				if (args.Cancel) return false;
			}

			bool rv = base.SetCurrentCellAddressCore(newColumnIndex, newRowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);

			// After a successful move, the order is Deactivated for the old row, then Activated
			// for the new one. For example, moving from row 2 to row 5 gives Deactivating(2), the
			// base move, Deactivated(2), then Activated(5). Clearing the current cell (new row -1)
			// raises only Deactivated.
			if (rv && oldRowIndex != newRowIndex)
			{
				if (oldRowIndex > -1)
					OnRowDeactivated(new DataGridViewCellEventArgs(oldColIndex, oldRowIndex));
				if (newRowIndex > -1)
					OnRowActivated(new DataGridViewCellEventArgs(newColumnIndex, newRowIndex));
			}

			return rv;
		}

        public override void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
        {
			// A wait cursor is shown during a possibly long sort, and the finally block restores
			// the previous cursor even if the sort throws.
			Cursor origCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				base.Sort(dataGridViewColumn, direction);
			}
			finally
			{
				Cursor.Current = origCursor;
			}
        }

		#region Events

		/// <summary>
		/// Occurs when the current row is confirmed by Enter key or double click.
		/// </summary>
		public event EventHandler Confirmed;

		/// <summary>
		/// Raises the Confirmed event.
		/// </summary>
		protected virtual void OnConfirmed(EventArgs e) { if (Confirmed != null) Confirmed(this, e); }

		/// <summary>
		/// Occurs when current row is to be changed (row deactivation is cancelable).
		/// </summary>
		public event DataGridViewCellCancelEventHandler RowDeactivating;

		/// <summary>
		/// Raises the RowDeactivating event.
		/// </summary>
		protected virtual void OnRowDeactivating(DataGridViewCellCancelEventArgs e)
		{ if (RowDeactivating != null) RowDeactivating(this, e); }

		/// <summary>
		/// Occurs when active row has changed (signals that this row has been deactivated).
		/// </summary>
		public event DataGridViewCellEventHandler RowDeactivated;

		/// <summary>
		/// Raises the RowDeactivated event.
		/// </summary>
		protected virtual void OnRowDeactivated(DataGridViewCellEventArgs e)
		{ if (RowDeactivated != null) RowDeactivated(this, e); }

		/// <summary>
		/// Occurs when active row has changed (signals that this row has been activated).
		/// </summary>
		public event DataGridViewCellEventHandler RowActivated;

		/// <summary>
		/// Raises the RowActivated event.
		/// </summary>
		protected virtual void OnRowActivated(DataGridViewCellEventArgs e)
		{ if (RowActivated != null) RowActivated(this, e); }

		#endregion

		// get record with specified index - only supports direct DataBinding of dgrid
		public T GetRecord<T>(int rowIndex)
		{
			// Returns default(T) when unbound or when the list is empty. rowIndex is used as a
			// list index, which matches the grid row only when the grid shows that list directly;
			// a mismatched T throws InvalidCastException.
			if (DataSource != null)
			{
				CurrencyManager cm = (CurrencyManager)(BindingContext[DataSource, DataMember]);
				if (cm != null)
				{
					if (cm.List.Count > 0)
						return (T)(cm.List[rowIndex]);
				}
			}
			return default(T);
		}

		// get current record - only supports direct DataBinding of dgrid
		public T GetCurrentRecord<T>()
		{
        	// current.weirdness:
			// - empty list
			// - cm.Current == null
			if (DataSource != null && BindingContext != null)
			{
				CurrencyManager cm = (CurrencyManager)(BindingContext[DataSource, DataMember]);
				if (cm != null)
				{
					// CurrencyManager.Current throws when the list is empty (position -1), so the
					// count is checked first and default(T) is returned instead.
					if (cm.List.Count > 0)
						return (T)(cm.Current);
				}
			}
			return default(T);
		}

		// zero length array if no rows are selected
		public T[] GetSelectedRecords<T>()
		{
			DataGridViewSelectedRowCollection rows = this.SelectedRows;
			// An empty selection gives an empty array, never null. Records follow the order of the
			// SelectedRows collection, which is not sorted by row index.
			if (rows == null || rows.Count == 0)
				return new T[0];

			// only supports direct DataBinding of the dgrid
		    var cm = (CurrencyManager)(BindingContext[DataSource, DataMember]);
			T[] arr = new T[rows.Count];
			for (int i = 0; i < arr.Length; ++i)
			{
				DataGridViewRow r = rows[i];
				// The grid row index doubles as the list index, which holds only for direct
				// binding.
				arr[i] = (T)(cm.List[r.Index]);
			}
			return arr;
		}

		/// <summary>
		/// Seek whole DataSource for row which contains given uniqueID (in columnUniqueIDName column)
		/// and set this item as active in grid.
		/// May be slower for large DataSets.
		/// </summary>
		/// <param name="uniqueIDColumnName">Column name of unique row identifier.</param>
		/// <param name="uniqueIDValue">Value of unique row identifier.</param>
		/// <returns>True when unique item found.</returns>
		public bool SetActiveRecordByUniqueID(string uniqueIDColumnName, string uniqueIDValue)
		{
			// An empty string is rejected like null for both arguments.
			if (string.IsNullOrEmpty(uniqueIDColumnName))
				throw new ArgumentNullException("uniqueIDColumnName");
			if (string.IsNullOrEmpty(uniqueIDValue))
				throw new ArgumentNullException("uniqueIDValue");

			var cm = (CurrencyManager)(BindingContext[DataSource, DataMember]);
			if (cm != null && cm.List.Count > 0)
			{
				// The scan is linear over the whole list and compares each value's ToString() with
				// == (ordinal, case-sensitive), so an int id 42 matches "42". The first match
				// becomes the current position, which the bound grid follows.
				PropertyDescriptorCollection c = cm.GetItemProperties();
				for (int i = 0; i < cm.List.Count; i++)
				{
					if (c[uniqueIDColumnName].GetValue(cm.List[i]).ToString() == uniqueIDValue)
					{
						cm.Position = i;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the specified current cell without clearing selection. <see cref="DataGridView.CurrentCell"/> assignment also alters selection.
		/// </summary>
		/// <param name="columnIndex">Index of new current cell.</param>
		/// <param name="rowIndex">Index of new current cell.r</param>
		/// <returns>true if the specified cell is now the current cell; otherwise, false.</returns>
		public bool SetCurrentCellWithoutClearSelection(int columnIndex, int rowIndex)
		{
			// This passes false for the anchor and mouse-click flags but still validates the
			// current cell. The call goes through the override, so RowDeactivating can veto it and
			// the row events fire.
			return SetCurrentCellAddressCore(columnIndex, rowIndex, false, true, false);
		}

        /// <summary>
		/// Gets the combined Dpi (current system * current application scaling)
		/// </summary>
        protected virtual SizeF GetCombinedDpi()
        {
            // Multiplies the system DPI by the application scaling, whose setting is a percentage.
            // For example, 96 DPI at FormScalingFactor 125 gives 120 on both axes.
            SizeF ret = (SizeF)BaseFormTemplate<ETrzbyGuiParams>.GetCurrentSystemDpi();
            float factor = ModuleSettings.FormScalingFactor / 100f;
            ret.Width *= factor;
            ret.Height *= factor;
            return ret;
        }

        #region Persistence

        // Serialize/deserialize all displayed columns and column width/order (effectively - everything on DataGridView the designer serializes).
		public ColumnInfoCol GetColumnInfo()
		{
			// Snapshots every column, hidden ones too, with its current pixel width, and stamps
			// the DPI those pixels belong to so ApplyColumnInfo can rescale them later.
			ColumnInfoCol colInfos = new ColumnInfoCol()
			{
			    DPI = GetCombinedDpi()
			};

		    if (Columns != null)
			{
			    foreach (DataGridViewColumn dc in Columns)
					colInfos.Add(new ColumnInfoObj() {
                        Name = dc.Name,
                        HeaderName = dc.HeaderText,
						Visible = dc.Visible,
						Width = dc.Width,
						DisplayIndex = dc.DisplayIndex
					});
			}
			return colInfos;
		}

		// Deserialize all displayed columns and column width/order (effectively - everything on DataGridView the designer serializes).
		// Watch out - only names/indexes/widths of columns is serialized (!), not stylings etc.
		public void ApplyColumnInfo(ColumnInfoCol columnInfo)
		{
			if (columnInfo == null)
			    throw new ArgumentNullException("columnInfo");

            // scaling - to grid is app. scaling applied
		    float scale = 1;
		    // Without a stored DPI, widths are applied unscaled. Otherwise, widths saved at 96 and
		    // applied at 144 use a scale of 1.5, so 80 px becomes 120 px.
		    if (columnInfo.DPI != null)
		    {
		        var dpi = GetCombinedDpi();
		        scale = dpi.Width / columnInfo.DPI.Value.Width;
		    }

			foreach (ColumnInfoObj col in columnInfo)
			{
				// Entries are matched by column Name. Unknown names are ignored, and columns
				// without an entry keep their settings.
				DataGridViewColumn dc = Columns[col.Name];
				if (dc != null)
				{
					dc.Visible = col.Visible;
					// A Width or DisplayIndex of -1 means "not set" and leaves the column as it
					// is. Out-of-range indexes are also ignored. Because the grid shifts other
					// columns on each DisplayIndex assignment, the final order depends on the
					// order of the entries.
					if (col.Width > -1)
						dc.Width = (int)Math.Round(col.Width * scale);
					if (col.DisplayIndex > -1 && col.DisplayIndex < Columns.Count)
						dc.DisplayIndex = col.DisplayIndex;
				}
			}
		}

		/// <summary>
		/// Show popup dialog to change columns visibility, order and width.
		/// </summary>
		/// <param name="owner">Form that owns ColumnSettingsFrm modal dialog.</param>
		public DialogResult ShowColumnSettings(IWin32Window owner)
		{
			// Returns None when no snapshot is available. The dialog edits the snapshot, and the
			// grid changes only when the dialog returns OK.
			DialogResult result = System.Windows.Forms.DialogResult.None;
			ColumnInfoCol cic = GetColumnInfo();
			if (cic != null)
			{
				using (ColumnSettingsFrm dlg = new ColumnSettingsFrm())
				{
					dlg.ColumnInfoCollection = cic;
					result = dlg.ShowDialog(owner);
					if (result == DialogResult.OK)
						ApplyColumnInfo(dlg.ColumnInfoCollection);
				}
			}
			return result;
		}

		#endregion

		protected override void PaintBackground(Graphics graphics, Rectangle clipBounds, Rectangle gridBounds)
        {
            // With no text, the base background is painted directly. Otherwise the base background
            // and the text are composed in a bitmap the size of gridBounds and drawn in one call,
            // so the screen never shows the background without the text.
            string watermarkText = GetWatermarkText();

            // original algorithm + flicker-less rendering of the watermark
            if (string.IsNullOrEmpty(watermarkText))
            {
                base.PaintBackground(graphics, clipBounds, gridBounds);
                return;
            }

            // Double buffering for avoiding screen flicker :-)
            using (Bitmap bmp = new Bitmap(gridBounds.Width, gridBounds.Height))
            {
                using (Graphics bmpGraphics = Graphics.FromImage(bmp))
                {
                    // The bitmap has its own origin, so the watermark area is computed in bitmap
                    // coordinates from bmpRectangle.
                    Rectangle bmpRectangle = new Rectangle(Point.Empty, bmp.Size);
                    base.PaintBackground(bmpGraphics, bmpRectangle, bmpRectangle);
                    PaintWatermarkText(bmpGraphics, bmpRectangle, watermarkText);
                }
                graphics.DrawImage(bmp, gridBounds.Location);
            }
        }

		private void PaintWatermarkText(Graphics graphics, Rectangle bounds, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // An empty rectangle means the rows fill the visible area, and nothing is drawn.
                Rectangle watermarkTextBounds = GetRectangleUnderRows(bounds);
                if (!watermarkTextBounds.Equals(Rectangle.Empty))
                {
                    // The text is kept 5 px from each edge, centered both ways, in bold at 1.5
                    // times the grid font size; an 8.25 pt font gives 12.375 pt.
                    watermarkTextBounds.Inflate(-5, -5);
                    using (StringFormat sf = new StringFormat())
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;

                        // the following recommendation from http://msdn.microsoft.com/en-us/library/ycxh63zf(VS.71).aspx
                        // enables DrawString methods to paint all characters in text, even when the specified layout rectangle
                        // does not entirely contain the bounding rectangle for the characters in text
                        // The primary scenario in which the NoClip element is required arises when text is composited
                        // with another graphics having a non-rectangular clip region
                        sf.FormatFlags = StringFormatFlags.NoClip;

                        using (Brush brush = new SolidBrush(WatermarkColor))
                        using (var font = new Font(Font.FontFamily, 1.5f * Font.Size, FontStyle.Bold, GraphicsUnit.Point))
                            graphics.DrawString(text, font, brush, watermarkTextBounds, sf);
                    }
                }
            }
        }

		private Rectangle GetRectangleUnderRows(Rectangle bounds)
        {
            // Starts from the bounds and removes the column header band, the summed height of the
            // displayed rows (partly shown rows included), one pixel on the right and bottom, and
            // any visible scroll bar. For example, 400x300 bounds, a 23 px header and 5 rows of 22
            // px give Y+133 and 399x166.
            Rectangle watermarkTextBounds = bounds;
            if (ColumnHeadersVisible)
            {
                watermarkTextBounds.Y += ColumnHeadersHeight;
                watermarkTextBounds.Height -= ColumnHeadersHeight;
            }
            int rowsHeight = Rows.GetRowsHeight(DataGridViewElementStates.Displayed);
            watermarkTextBounds.Y += rowsHeight;
            watermarkTextBounds.Height -= rowsHeight;
            watermarkTextBounds.Width -= 1;
            watermarkTextBounds.Height -= 1;
            if (HorizontalScrollBar.Visible)
                watermarkTextBounds.Height -= HorizontalScrollBar.Height;
            if (VerticalScrollBar.Visible)
                watermarkTextBounds.Width -= VerticalScrollBar.Width;
            // If nothing positive is left, Rectangle.Empty is returned, which callers treat as "no
            // room for the watermark".
            return (watermarkTextBounds.Width > 0 && watermarkTextBounds.Height > 0) ? watermarkTextBounds : Rectangle.Empty;
        }

        #endregion
    }
}
