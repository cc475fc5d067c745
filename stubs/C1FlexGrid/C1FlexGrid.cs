// Stand-in for the C1FlexGrid grid control: a WinForms DataGridView bound to a DataTable (or
// DataView), seen through rows, columns by name, a selection range, Select and a column sort.
// Rows[], Select and Selection all use the grid's row index (0 = first data row).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    [Flags]
    public enum SortFlags { None = 0, Ascending = 1, Descending = 2, UseColSort = 4 }

    public class C1FlexGrid : DataGridView
    {
        public C1FlexGrid()
        {
            Rows = new RowCollection(this);
            Cols = new ColumnCollection(this);
        }

        /// <summary>
        /// Rows[0] is the first data row here, whereas C1FlexGrid counts its fixed header row
        /// (Rows.Fixed is 1 by default) as Rows[0] and includes it in Rows.Count.
        /// </summary>
        public new RowCollection Rows { get; }
        /// <summary>
        /// Cols[0] is the first data column here, whereas in C1FlexGrid the fixed column
        /// (Cols.Fixed is 1 by default) is Cols[0].
        /// </summary>
        public ColumnCollection Cols { get; }

        internal DataGridViewRowCollection GridRows => base.Rows;

        public CellRange Selection
        {
            get
            {
                var rows = SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).ToList();
                if (rows.Count > 0)
                    return new CellRange(this, rows.Min(), 0, rows.Max(), Columns.Count - 1);
                if (CurrentCell != null)
                    return new CellRange(this, CurrentCell.RowIndex, CurrentCell.ColumnIndex, CurrentCell.RowIndex, CurrentCell.ColumnIndex);
                return new CellRange(this, -1, -1, -1, -1);
            }
        }

        /// <summary>Sorts the bound view by the columns col1..col2 (their own Sort flags with UseColSort).</summary>
        public void Sort(SortFlags flags, int col1, int col2)
        {
            DataView view = DataSource as DataView ?? (DataSource as DataTable)?.DefaultView;
            if (view == null)
                return;
            var keys = new List<string>();
            for (int c = col1; c <= col2 && c < Columns.Count; c++)
            {
                SortFlags f = (flags & SortFlags.UseColSort) != 0 ? Cols[c].Sort : flags;
                if ((f & (SortFlags.Ascending | SortFlags.Descending)) != 0)
                    keys.Add("[" + Columns[c].DataPropertyName + "]" + ((f & SortFlags.Descending) != 0 ? " DESC" : " ASC"));
            }
            // The selected data rows stay selected after the sort.
            var selected = SelectedRows.Cast<DataGridViewRow>().Select(r => (r.DataBoundItem as DataRowView)?.Row).ToList();
            view.Sort = string.Join(", ", keys);
            foreach (DataGridViewRow r in base.Rows)
                if (selected.Contains((r.DataBoundItem as DataRowView)?.Row))
                    Select(r.Index, 0, r.Index, Columns.Count - 1, true);
        }

        /// <summary>Selects rows r1..r2 and makes r1 the current row (scrolled into view when show).</summary>
        public void Select(int r1, int c1, int r2, int c2, bool show)
        {
            ClearSelection();
            var col = Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible && c.Index >= c1 && c.Index <= c2);
            if (col != null)
                CurrentCell = base.Rows[r1].Cells[col.Index];
            for (int r = r1; r <= r2; r++)
                base.Rows[r].Selected = true;
            if (show && !base.Rows[r1].Displayed)
                try { FirstDisplayedScrollingRowIndex = r1; } catch (InvalidOperationException) { }
        }
    }

    public struct CellRange
    {
        private readonly C1FlexGrid _grid;
        public int r1, c1, r2, c2;

        internal CellRange(C1FlexGrid grid, int r1, int c1, int r2, int c2)
        {
            _grid = grid; this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2;
        }

        public bool IsValid => _grid != null && r1 >= 0 && r1 < _grid.GridRows.Count && c1 >= 0;
    }

    public class Row
    {
        private readonly DataGridViewRow _row;
        internal Row(DataGridViewRow row) { _row = row; }

        public int Index => _row.Index;

        /// <summary>The cell of the named column, typed as in the data; DBNull when empty.</summary>
        public object this[string columnName]
        {
            get
            {
                if (_row.DataBoundItem is DataRowView drv)
                    return drv[_row.DataGridView.Columns[columnName].DataPropertyName];
                return _row.Cells[columnName].Value ?? DBNull.Value;
            }
        }
    }

    public class RowCollection : IEnumerable
    {
        private readonly C1FlexGrid _grid;
        internal RowCollection(C1FlexGrid grid) { _grid = grid; }

        public int Count => _grid.GridRows.Count;
        public Row this[int index] => new Row(_grid.GridRows[index]);

        public IEnumerator GetEnumerator()
        {
            foreach (DataGridViewRow r in _grid.GridRows)
                if (!r.IsNewRow)
                    yield return new Row(r);
        }
    }

    public class Column
    {
        internal Column(DataGridViewColumn col) { GridColumn = col; }
        internal DataGridViewColumn GridColumn { get; }
        public string Name => GridColumn.Name;
        public SortFlags Sort { get; set; }
    }

    public class ColumnCollection
    {
        private readonly C1FlexGrid _grid;
        private readonly Dictionary<DataGridViewColumn, Column> _cols = new Dictionary<DataGridViewColumn, Column>();
        internal ColumnCollection(C1FlexGrid grid) { _grid = grid; }

        public int Count => _grid.Columns.Count;
        public Column this[string name] => Get(_grid.Columns[name]);
        public Column this[int index] => Get(_grid.Columns[index]);

        private Column Get(DataGridViewColumn col)
        {
            if (!_cols.TryGetValue(col, out Column c))
                _cols[col] = c = new Column(col);
            return c;
        }
    }
}
