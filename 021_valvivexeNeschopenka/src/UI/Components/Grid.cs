using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Components {
  [ComVisible(false)]
  class Grid : DataGridView {
    public ColumnInfoCol GetColumnInfo() {
      var col = new ColumnInfoCol();

      if (Columns != null) {
          foreach (DataGridViewColumn column in Columns)
          {
              col.Add(new ColumnInfoObj()
              {
                  Name = column.Name,
                  HeaderName = column.HeaderText,
                  Visible = column.Visible,
                  Width = column.Width,
                  DisplayIndex = column.DisplayIndex
              });
          }
      }
      return col;
    }

    /// <summary>
    /// Applies stored column widths to the grid columns
    /// </summary>
    /// <param name="columnInfo">The column information.</param>
    /// <exception cref="ArgumentNullException">columnInfo</exception>
    public void ApplyColumnInfo(ColumnInfoCol columnInfo) {
      if (columnInfo == null) {
        throw new ArgumentNullException(nameof(columnInfo));
      }

      foreach (var item in columnInfo) {
        DataGridViewColumn gridColumn = Columns[item.Name];
        if (gridColumn != null) {
          if (item.Width > -1) {
            gridColumn.Width = item.Width;
          }
        }
      }
    }

    /// <summary>
    /// Sorts the grid by the given column
    /// </summary>
    /// <param name="sortColumn">name of columns to sort</param>
    /// <param name="sortOrder">set order how to sort</param>
    /// <param name="sortColumnDefault">column used when no column of the given name is found</param>
    public void Sort(string sortColumn, SortOrder sortOrder, DataGridViewColumn sortColumnDefault)
    {
      ListSortDirection loSortOrder = (sortOrder == SortOrder.Descending)
        ? ListSortDirection.Descending
        : ListSortDirection.Ascending;

      DataGridViewColumn loSortColumn = sortColumnDefault == null ? Columns[1] : sortColumnDefault;

      if (!string.IsNullOrEmpty(sortColumn)) {
          foreach (DataGridViewColumn column in Columns)
          {
              if (column.Name == sortColumn)
              {
                  loSortColumn = column;
                  break;
              }
          }
      }

      if (this != null)
        Sort(loSortColumn, loSortOrder);
    }
  }

}
