/*
 * A dockable window that carries a Device and a settable integer Number.
 */
using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    public class CustomView : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        public Device Device;
        protected int number;

        public int Number { get { return number; } set { number = value; } }
    }
}
