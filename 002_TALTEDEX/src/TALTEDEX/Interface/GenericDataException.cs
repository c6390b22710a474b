using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Holds an error code chosen at construction, which ErrorCode() returns, and a prefixed text,
    /// which Message returns as well.
    /// </summary>
    public class GenericDataException : Exception
    {

        private string Text;
        private tErrorCode Code;

        public enum tErrorCode
        {
            Less_Data,
            StreamToShort,
            unknownError
        }

        public GenericDataException(tErrorCode code, string Message) : base("Generic Data Error: " + Message)
        {
            Code = code;
            Text = "Generic Data Error: " + Message;
        }

        public tErrorCode ErrorCode()
        {
            return Code;
        }
    }
}
