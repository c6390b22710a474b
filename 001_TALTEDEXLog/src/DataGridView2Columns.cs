namespace TALTEDEX.Log
{
    /// <summary>
    /// Column indices of the device list (Logfenster.dataGridView2), in the order of its
    /// designer columns and of DeviceEntry.DeviceZeile.
    /// </summary>
    enum DataGridView2Columns
    {
        DeviceColumn = 0,
        ShowErrorsColumn = 1,
        ErrorsCounterColumn = 2,
        ShowMessagesColumn = 3,
        MessageCounterColumn = 4,
        DevEntryColumn = 5,
    }
}
