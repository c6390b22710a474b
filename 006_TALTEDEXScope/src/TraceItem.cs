using System;
using System.Globalization;
using TALTEDEX.Interface;

namespace TALTEDEX.Scope
{
    /// <summary>
    /// One signal the scope can trace: a device parameter or a plain memory location, with what is
    /// needed to read and show its samples.
    /// </summary>
    public class TraceItem
    {
        public string name;
        public uint adress;
        public byte size;
        public bool sigend;
        public bool isFloat;
        public float scaling = 1;
        public string unit = "";
        public bool IsParamter;

        public TraceItem(string name, uint adress, byte size, bool sigend, bool isFloat)
        {
            this.name = name;
            this.adress = adress;
            this.size = size;
            this.sigend = sigend;
            this.isFloat = isFloat;
        }

        public TraceItem(Parameter p)
            : this(p.Name, p.ParameterID, (byte)Parameter.DataTypeSize(p.DataType), Parameter.DataTypeIsSigend(p.DataType),
                  p.DataType == Parameter.DataTypes.TYPE_float32 || p.DataType == Parameter.DataTypes.TYPE_float64)
        {
            IsParamter = true;
            unit = p.Unit ?? "";
            float s;
            if (float.TryParse(p.Scaling, NumberStyles.Float, CultureInfo.InvariantCulture, out s))
                scaling = s;
        }

        public TraceItem(Parameter p, ushort SubID)
            : this(p)
        {
        }
    }

    /// <summary>
    /// A scope channel that a tree node is shown on.
    /// </summary>
    public class ChannelEntry
    {
    }

    /// <summary>
    /// One channel in the stored scope settings (SettingsStorageObject.channels).
    /// </summary>
    public class SettingsStorageChannel
    {
    }
}
