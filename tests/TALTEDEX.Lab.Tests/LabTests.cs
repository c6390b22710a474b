/*
 * Tests the Lab form's plugin handling: finding plugins in a folder, starting and raising them
 * from the toolbar, closing them through Quit, and refusing an invalid licence. Field gives both
 * test classes access to private fields by name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using TALTEDEX.Interface;
using TALTEDEX.PlugIn;
using Xunit;

namespace TALTEDEX.Lab.Tests
{
    public class LabTests
    {
        /// <summary>
        /// GetField does not return private fields of a base class, so the loop climbs BaseType
        /// until some class declares the name. If none does, type becomes null and GetField throws
        /// NullReferenceException.
        /// </summary>
        internal static T Field<T>(object o, string name)
        {
            Type type = o.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        internal static ToolStrip ToolStripMain(Lab lab) => Field<ToolStrip>(lab, "ToolStripMain");

        /// <summary>
        /// Plugins are found in a folder's DLLs; a DLL that is no plugin is skipped; each plugin gets a
        /// toolbar button that starts it once, brings it to front after that, and Quit closes it.
        /// </summary>
        [Fact]
        public void FindsStartsAndQuitsPlugins()
        {
            string folder = Path.Combine(Path.GetTempPath(), "labplugins" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The test assembly holds LabTestPlugin, NoPlugin.dll is no assembly, and log4net
                // is an assembly with no plugin. Count 1 below shows both of the others are
                // skipped.
                File.Copy(typeof(LabTestPlugin).Assembly.Location, Path.Combine(folder, "TestPlugin.dll"));
                File.WriteAllText(Path.Combine(folder, "NoPlugin.dll"), "no assembly");
                File.Copy(typeof(log4net.ILog).Assembly.Location, Path.Combine(folder, "log4net.dll"));
                using (Lab lab = new Lab())
                {
                    lab.FindPlugins(folder);
                    AvailablePlugins plugins = Field<AvailablePlugins>(lab, "colAvailablePlugins");
                    Assert.Equal(1, plugins.Count);
                    LabTestPlugin plugin = (LabTestPlugin)plugins.Find("LabTestPlugin").Instance;
                    // Last takes the newest button of that name, in case the constructor's own
                    // search has already added one.
                    ToolStripItem button = ToolStripMain(lab).Items.Cast<ToolStripItem>().Last(i => i.Text == "LabTestPlugin");
                    Assert.Equal("LabTestPlugin V1.2", button.ToolTipText);

                    // Only the first click initializes the plugin; the second only brings it to
                    // front.
                    button.PerformClick();
                    button.PerformClick();
                    Assert.Equal(1, plugin.Initialized);
                    Assert.Equal(1, plugin.BroughtToFront);
                    Assert.Same(Field<TALTEDEXParaInterface>(lab, "ParaInterface"), plugin.ParaInterface);

                    ToolStripMain(lab).Items.Cast<ToolStripItem>().Single(i => i.Text == "Quit").PerformClick();
                    Assert.Equal(1, plugin.CloseRequested);
                    Assert.Equal(1, plugin.Disposed);
                    Assert.False(plugins.Find("LabTestPlugin").Running);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A plugin licence file in the License folder is read, and without a valid code it is refused
        /// and not attached to its plugin.
        /// </summary>
        [Fact]
        public void RefusesAPluginLicenceThatFailsItsTest()
        {
            // Two levels up from LocalUserAppDataPath, whose path ends in company, product and
            // version folders, is the company folder's License directory.
            string folder = Application.LocalUserAppDataPath + @"\..\..\License";
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "labtest" + Guid.NewGuid().ToString("N") + ".xml");
            // Valid_Until lies a year ahead, so the refusal must come from Code1 and Code2 failing
            // the test.
            PluginLicenseCode license = new PluginLicenseCode { Name = "Test", pluginName = "LabTestPlugin", Valid_Until = DateTime.Now.AddYears(1), Code1 = 1, Code2 = 2 };
            using (StreamWriter writer = new StreamWriter(file))
                new XmlSerializer(typeof(LicenseCode)).Serialize(writer, license);
            try
            {
                // The writer has closed the file and the test calls no FindPlugins, so the
                // constructor alone must find the plugin and read the licence.
                using (Lab lab = new Lab())
                {
                    AvailablePlugin plugin = Field<AvailablePlugins>(lab, "colAvailablePlugins").Find("LabTestPlugin");
                    Assert.Empty(plugin.Instance.Licenses);
                    Assert.DoesNotContain(Field<TALTEDEXParaInterface>(lab, "ParaInterface").Licenses.LicenseCodes, l => l.Name == "Test");
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
