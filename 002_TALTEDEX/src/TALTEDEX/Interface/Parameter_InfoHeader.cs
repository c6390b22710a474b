/*
 * Plain data holder for three 16-bit fields, with no behaviour.
 */
using System;


namespace TALTEDEX.Interface
{
    public class Parameter_InfoHeader
    {
        public UInt16 ParaID;
        public UInt16 SubID;
        public UInt16 Count;
    }
}
