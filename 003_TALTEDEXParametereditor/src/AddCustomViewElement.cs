using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Edits the elements of a custom view: the left list holds the parameters of the chosen device
    /// (hidden ones only with showSystem), the right list those shown in the view. Adding shows a
    /// parameter in the view and registers it for cyclic reads, as a drop on the view does;
    /// removing undoes both.
    /// </summary>
    public partial class AddCustomViewElement : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        Device dev;
        TALTEDEXParaInterface ParaInterface;
        ParameterListView ListView;
        bool showSystemParameters;
        List<Device> Devices;

        public AddCustomViewElement(Device _dev, TALTEDEXParaInterface _ParaInterface, ParameterListView _ListView, bool _showSystemParameters)
        {
            dev = _dev;
            ParaInterface = _ParaInterface;
            ListView = _ListView;
            showSystemParameters = _showSystemParameters;
            InitializeComponent();

            Devices = new List<Device>(ParaInterface.Devices.Values);
            if (dev != null && !Devices.Contains(dev))
                Devices.Insert(0, dev);
            foreach (Device d in Devices)
                comboBoxDevice.Items.Add(d.Description);
            if (Devices.Count > 0)
                comboBoxDevice.SelectedIndex = Math.Max(0, Devices.IndexOf(dev));
            UpdateViewList();
        }

        public void AddParameter(Parameter p)
        {
            ParaInterface.TransferListAddParameter(p);
            ListView.ParameterAnzeigen(p);
            UpdateViewList();
        }

        public void RemoveParameter(Parameter p)
        {
            ListView.ParameterRemove(p);
            ParaInterface.TransferListRemoveParameter(p);
            UpdateViewList();
        }

        private void comboBoxDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            listBoxDevice.Items.Clear();
            foreach (Parameter p in Devices[comboBoxDevice.SelectedIndex].Parameters.Values.OrderBy(p => p.ParameterID))
                if (p.visible || showSystemParameters)
                    listBoxDevice.Items.Add(p);
        }

        private void UpdateViewList()
        {
            listBoxView.Items.Clear();
            foreach (Parameter p in ListView.Parameters)
                listBoxView.Items.Add(p);
        }

        private void listBox_Format(object sender, ListControlConvertEventArgs e)
        {
            Parameter p = (Parameter)e.ListItem;
            // The view may hold parameters of several devices; the device list shows one device.
            e.Value = p.ParameterID.ToString("0000") + " " + p.Name + (sender == listBoxView && p.Device != null ? " (" + p.Device.Description + ")" : "");
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            foreach (Parameter p in listBoxDevice.SelectedItems.Cast<Parameter>().ToList())
                if (!ListView.Parameters.Contains(p))
                    AddParameter(p);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            foreach (Parameter p in listBoxView.SelectedItems.Cast<Parameter>().ToList())
                RemoveParameter(p);
        }
    }
}
