/*
 * Keeps a browser-style history of visited parameters with a cursor at _Index. Add records a visit
 * and drops any forward entries. Previous and Next move the cursor and skip null entries.
 * NavigateTo jumps to a position. The two list properties build menu items whose Tag is a history
 * index of the kind NavigateTo accepts.
 */
using TALTEDEX.Interface;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TALTEDEX.Parametereditor
{
    public class Navigation
    {
        private List<Parameter> Nav;
        private int _Index;

        public Navigation()
        {
            Nav = new List<Parameter>();
            _Index = 0;
        }

        public void Add(Parameter p)
        {
            if (Nav.Count > 0)
            {
                // Adding the entry already under the cursor changes nothing, so the same parameter
                // added twice in a row is stored once.
                if (Nav[_Index] == p) return;
                // Drops everything after the cursor: with 5 entries and _Index 2, entries 3 and 4
                // are removed and the new one lands at 3.
                Nav.RemoveRange(_Index + 1, Nav.Count - _Index - 1);
            }
            Nav.Add(p);
            _Index = Nav.Count - 1;
        }

        public Parameter NavigateTo(int Index)
        {
            // An out-of-range index returns null and leaves the cursor where it was.
            if ((Index < 0) || (Index > Nav.Count - 1)) return null;

            _Index = Index;
            return this.Nav[Index];
        }

        public Parameter Previous()
        {
            // If no earlier non-null entry exists, the cursor ends at 0 and null is returned.
            while (this._Index > 0)
            {
                _Index--;
                if (Nav[_Index] != null) return Nav[_Index];
            }
            return null;
        }

        public Parameter Next()
        {
            // If no later non-null entry exists, the cursor ends on the last entry.
            while (this.Nav.Count > _Index + 1)
            {
                _Index++;
                if (Nav[_Index] != null) return Nav[_Index];
            }
            return null;
        }

        public ToolStripMenuItem[] ForwardList
        {

            get
            {
                List<ToolStripMenuItem> l = new List<ToolStripMenuItem>();

                // Returns null, not an empty array, when nothing lies after the cursor.
                if (Nav.Count <= _Index + 1) return null;
                for (int i = _Index + 1; i < Nav.Count; i++)
                {
                    if (Nav[i] != null)
                    {
                        ToolStripMenuItem it = new ToolStripMenuItem();
                        it.Text = Nav[i].Name + " on " + Nav[i].Device.Description;
                        it.Tag = i;
                        l.Add(it);
                    }
                }

                return l.ToArray();
            }
        }

        public ToolStripMenuItem[] BarckwardList
        {

            get
            {
                List<ToolStripMenuItem> l = new List<ToolStripMenuItem>();

                // Only an empty history gives null; with the cursor at 0 an empty array is
                // returned.
                if (Nav.Count <= 0) return null;
                for (int i = 0; i < _Index; i++)
                {
                    if (Nav[i] != null)
                    {
                        ToolStripMenuItem it = new ToolStripMenuItem();
                        it.Text = Nav[i].Name + " on " + Nav[i].Device.Description;
                        // Tag holds the entry's history index.
                        it.Tag = i;
                        l.Add(it);
                    }
                }
                return l.ToArray();
            }
        }

    }
}
