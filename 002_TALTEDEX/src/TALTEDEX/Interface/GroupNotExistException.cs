using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Exception that indicates a query for a nonexistent xGroup in a configuration
    /// </summary>
    internal class GroupNotExistException : Exception
        {
        public ushort GroupID;
        public string Text;
        public GroupNotExistException(ushort GroupID)
            {
            this.GroupID = GroupID;
            // The text goes only into this field, not to the base constructor, so Message keeps
            // the framework default.
            this.Text = "There is no Group with GroupID=" + GroupID.ToString();
            }
        }
    }
