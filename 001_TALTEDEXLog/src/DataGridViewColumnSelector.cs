namespace TALTEDEX.Log
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Column chooser of a DataGridView: a right click on a column header opens a menu of the
    /// grid's named columns, and ticking or unticking one shows or hides it. The columns are read
    /// when the menu opens, so columns added after construction are offered too.
    /// </summary>
    class DataGridViewColumnSelector
    {
        public static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        DataGridView dataGridView;
        ContextMenuStrip menu = new ContextMenuStrip();

        public DataGridViewColumnSelector(DataGridView dgv)
        {
            dataGridView = dgv;
            dataGridView.ColumnHeaderMouseClick += DataGridView_ColumnHeaderMouseClick;
        }

        void DataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            menu.Items.Clear();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.HeaderText == "")
                    continue;
                var item = new ToolStripMenuItem(column.HeaderText);
                item.CheckOnClick = true;
                item.Checked = column.Visible;
                item.Tag = column;
                item.CheckedChanged += Item_CheckedChanged;
                menu.Items.Add(item);
            }
            menu.Show(dataGridView, dataGridView.PointToClient(Cursor.Position));
        }

        void Item_CheckedChanged(object sender, EventArgs e)
        {
            var item = (ToolStripMenuItem)sender;
            ((DataGridViewColumn)item.Tag).Visible = item.Checked;
        }
    }
}
