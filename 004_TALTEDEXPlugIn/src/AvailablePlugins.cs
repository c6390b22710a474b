using System.Collections;

namespace TALTEDEX.PlugIn
{
    /// <summary>
    /// The plugins the Lab has found.
    /// </summary>
    public class AvailablePlugins : CollectionBase
    {
        public void Add(AvailablePlugin Plugin)
        {
            List.Add(Plugin);
        }

        /// <summary>
        /// Returns the first plugin with this name, or null.
        /// </summary>
        public AvailablePlugin Find(string PluginName)
        {
            foreach (AvailablePlugin plugin in List)
            {
                if (plugin.Instance.Name == PluginName)
                {
                    return plugin;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One plugin: the DLL it came from, its instance and whether it has been started.
    /// </summary>
    public class AvailablePlugin
    {
        public string AssemblyPath;
        public IPlugInInterface Instance;
        public bool Running;
    }
}
