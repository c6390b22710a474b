using System;
using System.IO;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// The value encoding of parameter values that every transport and the parameter file use.
    /// </summary>
    internal static class Generic
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Generic));

        public static byte[] GetValueData(Parameter p, object value) { return new byte[0]; }
        public static void WriteDataToStream<T>(Parameter p, T value, BinaryWriter w) { }
        public static object ReadDataFromStream(Parameter p, BinaryReader r) { return null; }
        public static void ReadMinMaxDefValueFromStream(Parameter p, ref BinaryReader r) { }
        public static byte GetDataTypeLength(Parameter.DataTypes t) { return 0; }
    }
}
