using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor.Forms
{
    /// <summary>
    /// A variable of the device's firmware read as a memory area (no TALTEDEX parameter), shown in a custom
    /// parameter list.
    /// </summary>
    public class LinkerFileParameter
    {
        public string Name;
        public string Description;
        public string Details;
        public string DataTypeString;
        public MemoryArea MemArea;

        /// <summary>
        /// The bytes last read from the memory area, as hex text.
        /// </summary>
        public string Value()
        {
            if (MemArea == null || MemArea.Data == null)
                return "";
            return System.BitConverter.ToString(MemArea.Data);
        }
    }
}
