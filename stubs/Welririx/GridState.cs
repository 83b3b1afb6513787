// Stand-in for the web framework's grid state (Welririx.UI.Web): the rows a grid shows, read from
// its bound collection, and the rows that the user added, changed, deleted or selected.
using System.Collections;
using System.Collections.Generic;
using Welririx.Core.Business;

namespace Welririx.UI.Web
{
    public class GridState
    {
        public class GridColumn
        {
            public string ID, Bind, LookupRule;
        }

        public class GridCell
        {
            public GridColumn Column;
            public object Value;
        }

        public class GridRow
        {
            public object Key;
            public GridCells Cells = new GridCells();
        }

        public class GridCells : IEnumerable<GridCell>
        {
            internal readonly List<GridCell> m_cells = new List<GridCell>();

            public GridCell this[string columnId]
            {
                get { return m_cells.Find(cell => cell.Column.ID == columnId); }
            }

            public IEnumerator<GridCell> GetEnumerator() { return m_cells.GetEnumerator(); }

            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        public string ID, DataSource, KeyBind, AddRule, UpdateRule, DeleteRule;
        public List<GridColumn> Columns = new List<GridColumn>();
        public List<GridRow> Rows = new List<GridRow>();
        public List<GridRow> AddedRows = new List<GridRow>();
        public List<GridRow> UpdatedRows = new List<GridRow>();
        public List<GridRow> SelectedRows = new List<GridRow>();
        public List<object> DeletedKeys = new List<object>();
        public object SelectedKey;
        /// <summary>The row last added or edited: "grid!column" reads and writes its cell.</summary>
        public GridRow CurrentRow;
        internal VisualApplet Applet;

        /// <summary>Reads the rows again from the bound collection and empties the change lists.</summary>
        public void Refresh(bool reload)
        {
            Rows.Clear();
            IEnumerable source = Applet.CompList.GetByID(DataSource) as IEnumerable;
            foreach (object item in source ?? new object[0])
            {
                GridRow row = NewRow();
                row.Key = BusinessObject.GetValue(item, KeyBind);
                foreach (GridCell cell in row.Cells)
                    cell.Value = BusinessObject.GetValue(item, cell.Column.Bind);
                Rows.Add(row);
            }
            AddedRows.Clear();
            UpdatedRows.Clear();
            DeletedKeys.Clear();
            CurrentRow = null;
        }

        internal GridRow NewRow()
        {
            GridRow row = new GridRow();
            foreach (GridColumn column in Columns)
                row.Cells.m_cells.Add(new GridCell { Column = column, Value = "" });
            return row;
        }

        /// <summary>Writes a cell of the current row; a loaded row becomes an updated row.</summary>
        internal void SetCell(string columnId, string value)
        {
            CurrentRow.Cells[columnId].Value = value;
            if (!AddedRows.Contains(CurrentRow) && !UpdatedRows.Contains(CurrentRow))
                UpdatedRows.Add(CurrentRow);
        }
    }

    public class TreeSelectionState
    {
        /// <summary>The node the user last expanded, selected or opened a menu on.</summary>
        public string ActionNodeId { get; set; }
    }
}
