namespace TALTEDEX.Log
{
    using System.Windows.Forms;

    /// <summary>
    /// Column chooser of a DataGridView: a right click on a column header opens a list of the
    /// grid's named columns, and ticking or unticking one shows or hides it. The columns are read
    /// when the list opens, so columns added after construction are offered too.
    /// </summary>
    class DataGridViewColumnSelector
    {
        DataGridView dataGridView;
        CheckedListBox checkedListBox;
        ToolStripDropDown popup;

        public DataGridViewColumnSelector(DataGridView dgv)
        {
            dataGridView = dgv;
            checkedListBox = new CheckedListBox();
            checkedListBox.CheckOnClick = true;
            checkedListBox.ItemCheck += CheckedListBox_ItemCheck;
            var host = new ToolStripControlHost(checkedListBox);
            host.Padding = Padding.Empty;
            host.Margin = Padding.Empty;
            host.AutoSize = false;
            popup = new ToolStripDropDown();
            popup.Padding = Padding.Empty;
            popup.Items.Add(host);
            dataGridView.CellMouseClick += DataGridView_CellMouseClick;
        }

        void DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || e.RowIndex != -1)
                return;
            checkedListBox.Items.Clear();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.HeaderText != "")
                    checkedListBox.Items.Add(new ColumnItem(column), column.Visible);
            }
            checkedListBox.Height = (checkedListBox.Items.Count + 1) * checkedListBox.ItemHeight;
            checkedListBox.Width = 200;
            popup.Items[0].Size = checkedListBox.Size;
            popup.Show(dataGridView.PointToScreen(new System.Drawing.Point(e.X + dataGridView.GetColumnDisplayRectangle(e.ColumnIndex, false).X, e.Y)));
        }

        void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            ((ColumnItem)checkedListBox.Items[e.Index]).Column.Visible = e.NewValue == CheckState.Checked;
        }

        class ColumnItem
        {
            public DataGridViewColumn Column;

            public ColumnItem(DataGridViewColumn column)
            {
                Column = column;
            }

            public override string ToString()
            {
                return Column.HeaderText;
            }
        }
    }
}
