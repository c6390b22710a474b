// Stand-in for WeifenLuo.WinFormsUI.Docking.VS2005Theme (package DockPanelSuite.ThemeVS2005, which no registry
// here serves). DockPanel shows no content without a theme, so this one takes the drawing parts of DockPanel's own
// internal default theme: documents and tool windows are shown, but with no tabs, captions or drag indicators.
// Under Mono the panel-sized auto-hide strip would cover the docked tool windows (Mono ignores its Region), so it is
// kept at the back of the panel.
using System;
using System.Reflection;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class VS2005Theme : ThemeBase
    {
        public VS2005Theme()
        {
            ThemeBase defaults = (ThemeBase)Activator.CreateInstance(typeof(DockPanel).Assembly.GetType("WeifenLuo.WinFormsUI.Docking.DefaultTheme"), true);
            foreach (PropertyInfo factory in typeof(DockPanelExtender).GetProperties())
            {
                if (factory.CanWrite)
                    factory.SetValue(Extender, factory.GetValue(defaults.Extender, null), null);
            }
            Extender.AutoHideStripFactory = new AutoHideStripAtBackFactory(Extender.AutoHideStripFactory);
        }

        private class AutoHideStripAtBackFactory : DockPanelExtender.IAutoHideStripFactory
        {
            private readonly DockPanelExtender.IAutoHideStripFactory factory;

            public AutoHideStripAtBackFactory(DockPanelExtender.IAutoHideStripFactory factory)
            {
                this.factory = factory;
            }

            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                AutoHideStripBase strip = factory.CreateAutoHideStrip(panel);
                panel.Layout += delegate
                {
                    if (strip.Parent == panel && panel.Controls.GetChildIndex(strip) != panel.Controls.Count - 1)
                        strip.SendToBack();
                };
                return strip;
            }
        }
    }
}
