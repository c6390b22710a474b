using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Exception is thrown when the Parameter with this ID is of the wrong datatype
    /// </summary>
    internal class ParameterWrongDatatypeExcetion : Exception 
        {
        public string Text;
        public ParameterWrongDatatypeExcetion(UInt16 ParaID)
            {
            // Only Text carries this message and ParaID is not stored, so handlers must parse
            // Text.
            this.Text = "The Parameter with ID=" + ParaID.ToString() + " is of wrong Data Type";
            }
        }
    }
