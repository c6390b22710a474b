using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Exception that indicates a query for a nonexistent xDevice in a configuration
    /// </summary>
    internal class DeviceNotExistException : Exception
        {
        public string Text;
        public DeviceNotExistException(int index)
            {
            // Callers read Text for this message; Message holds the framework default, and the
            // index itself is not kept.
            this.Text = "There is no Device with index=" + index.ToString();
            }
        }
    }
