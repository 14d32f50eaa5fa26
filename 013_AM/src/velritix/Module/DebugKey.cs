// The debug key dialog and the list-view sorting helpers the program's lists share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace velritix.DebugKey
{
    /// <summary>Sets the debug key that OverrideDebugKey forces into the page's session storage.</summary>
    public class DebugKeyForm : Form
    {
        private TextBox txtDebugKey;

        public DebugKeyForm()
        {
            Text = "Debug Key";
            txtDebugKey = new TextBox { Text = Form1._strDebugKeySetting };
            DialogLayout.Build(this, new[] { DialogLayout.Row("Debug key:", txtDebugKey) }, true);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                Form1._strDebugKeySetting = txtDebugKey.Text.Trim();
            base.OnFormClosed(e);
        }
    }

    /// <summary>Compares two rows by one column, as numbers for the columns in colInt, else as text.</summary>
    public class ListViewItemComparer : IComparer
    {
        public List<int> colInt = new List<int>();
        private readonly int _col;
        private readonly SortOrder _order;

        public ListViewItemComparer(int column, SortOrder order)
        {
            _col = column;
            _order = order;
        }

        public int Compare(object x, object y)
        {
            string a = Cell((ListViewItem)x), b = Cell((ListViewItem)y);
            int result;
            decimal da, db;
            if (colInt.Contains(_col) && decimal.TryParse(a.Replace(",", ""), out da) && decimal.TryParse(b.Replace(",", ""), out db))
                result = da.CompareTo(db);
            else
                result = string.Compare(a, b, StringComparison.CurrentCulture);
            return _order == SortOrder.Descending ? -result : result;
        }

        private string Cell(ListViewItem item)
        {
            return _col < item.SubItems.Count ? item.SubItems[_col].Text : "";
        }
    }

    /// <summary>A list's sort column and, per column, whether it sorts as text (true) or as a number.</summary>
    public class ListViewSortingState
    {
        public int SortColumn;
        public List<bool> LstOfColumnStringType = new List<bool>();

        public ListViewSortingState() { }

        public ListViewSortingState(List<bool> lstOfColumnStringType, int sortColumn)
        {
            LstOfColumnStringType = lstOfColumnStringType;
            SortColumn = sortColumn;
        }
    }
}
