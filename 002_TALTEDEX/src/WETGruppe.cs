/*
 * Describes a named bit field, bits _BitLow through _BitHigh inclusive, inside a parameter's
 * numeric value; Wertersatztexte builds one from each bracket block it decodes. value extracts the
 * field and can swap in a substitution text keyed by the field's decimal value. UpdateValue
 * returns the whole value with only that field replaced.
 */
using System;
using System.Collections.Generic;
using TALTEDEX.Interface;

public class WETGruppe
{
    private byte _BitLow;
    private byte _BitHigh;
    private string _Gruppenname;
    private Dictionary<string, Wertersatztext> _WET;

    public WETGruppe(string name, byte bitlow, byte bithigh)
    {
        _Gruppenname = name;
        _BitHigh = bithigh;
        _BitLow = bitlow;
        _WET = new Dictionary<string, Wertersatztext>();
    }

    public string Name { get { return _Gruppenname; } }
    public Dictionary<string, Wertersatztext> wets { get { return _WET; } set { _WET = value; } }

    /// <summary>
    /// A single bit shows as "3", a range as "2-4"; Datatype reports the width, e.g. "3 Bit" for
    /// 2-4.
    /// </summary>
    public string bits { get { return (_BitLow == _BitHigh) ? _BitLow.ToString() : _BitLow.ToString() + "-" + _BitHigh.ToString(); } }

    public string Datatype { get { return (_BitHigh - _BitLow + 1).ToString() + " Bit"; } }
    
    public override string ToString()
    {
        return _Gruppenname;
    }

    public string value(Parameter input, int subID, bool UseWertersatztext)
    {
        uint val = Convert.ToUInt32(input.ValueFormat((ushort)subID, "{0}", false));

        val >>= _BitLow;

        // Mask of field-width ones. For bits 2-4 the width is 3 and mask is 7, so a value of 22
        // (10110) shifts to 5 and stays 5.
        uint mask = Convert.ToUInt32(Math.Pow(2, _BitHigh + 1 - _BitLow)) - 1;

        val &= mask;

        Wertersatztext ret;

        // Keys are decimal strings, so field 5 looks up "5"; with no match or with substitution
        // off, the number itself is returned.
        if (UseWertersatztext && _WET.TryGetValue(val.ToString(), out ret))
        {
            return ret.ErsatzText;
        }

        return val.ToString();
    }

    /// <summary>
    /// Returns the new value as a decimal string and does not store it. For 22 with bits 2-4 and
    /// input "3": the cleared value is 22 &amp; ~28 = 2, and 2 | (3 &lt;&lt; 2) = 14.
    /// </summary>
    public string UpdateValue(Parameter input, UInt16 SubID, UInt16 group, string value)
    {
        uint val = Convert.ToUInt32(input.ValueFormat(SubID, "{0}", false));

        uint input_value = Convert.ToUInt32(value);

        uint mask = Convert.ToUInt32(Math.Pow(2, _BitHigh + 1 - _BitLow)) - 1;

        // An input wider than the field is rejected rather than cut, so it cannot spill into
        // neighbouring bits.
        if (input_value > mask)
        {
            throw new Exception("Value do not fit in SubstitutionGroup");
        }

        //Shifting
        mask <<= _BitLow;

        //Zero Bits
        val &= ~mask;

        //Shifting
        input_value <<= _BitLow;

        //Setting bits
        val |= input_value;

        return val.ToString();
    }
}
