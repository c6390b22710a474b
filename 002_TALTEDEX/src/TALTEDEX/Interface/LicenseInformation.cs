/*
 * Base description of one licensable item, holding only a name. Callers pass a panel to fill with
 * editing controls and ask for a fresh licence code. This base version shows one fixed label and
 * returns a plugin licence code whose Name carries a "Plugin: " prefix and whose pluginName is the
 * bare name.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace TALTEDEX.Interface
{
    public class LicenseInformation
    {
        protected string _name;
        public LicenseInformation(string Name)
        {
            _name=Name;
        }
        public LicenseInformation()
        {
            _name="";
        }
        public string Name { get { return _name; } }
        public override string ToString()
        {
            return "Plugin: " + _name;
        }

        virtual public void License_generation_dialog_out(Panel panel, LicenseCode lic, List<LicenseInformation> PluginLicenses)
        {
            // A new label is created on every call, whereas subclasses create theirs once in their
            // constructor. lic and PluginLicenses are not used here.
            label1 = new System.Windows.Forms.Label();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "This Plugin has no other rights to configure";
            panel.Controls.Add(this.label1);
        }
        protected System.Windows.Forms.Label label1;
        public virtual LicenseCode newLicense()
        {
            return new PluginLicenseCode()
            {
                Name="Plugin: "+_name,
                pluginName=_name
            };
        }
    }
}
