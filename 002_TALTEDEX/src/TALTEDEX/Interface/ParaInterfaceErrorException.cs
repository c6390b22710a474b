/*
 * Defines the parameter interface's exception, which keeps its description in the public Text
 * field and adds a "Parameterinterface Error: " prefix to any supplied message.
 */
using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Exception for Parameterinterface
    /// </summary>

    public class ParaInterfaceErrorException : Exception
    {
        public string Text;
        public ParaInterfaceErrorException()
        {
            Text = "Unknown Error";
        }
        public ParaInterfaceErrorException(string Message)
        {
            Text = "Parameterinterface Error: " + Message;
        }
    }
}
