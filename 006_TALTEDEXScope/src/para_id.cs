/*
 * Defines fixed numeric identifiers for the scope's parameters and bit values for its state word.
 * The parameter IDs are ushort constants, mostly in the 2000 range. Each state value is a single
 * bit, so several can be combined in one word.
 */
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;


namespace TALTEDEX.Scope
{
 /// <summary>
 /// The IDs of the parameters the scope reads and writes.
 /// </summary>
 internal class para_id
    {
                public const ushort ScopeFlags=2000;
                public const ushort ScopeDivider=2001;
                public const ushort ScopeChannelCount=2002;
                public const ushort ScopeTriggerLevel=2003;

                public const ushort ScopeChannelAdress=2004;
                public const ushort ScopeChannelSize=2005;
                public const ushort ScopeMemoryIndex=2006;
                public const ushort ScopeMemory=2007;
                public const ushort ScopeMemorySize=2008;
                public const ushort ScopeMaxMemorySize=2009;
                public const ushort ScopeSamplingRate=2010;
                public const ushort ScopePreTrigger=2011;

                /// <summary>
                /// Connection Timeout Counter
                /// 0 = Connection closed ; 1 - 100 Time lapase 
                /// </summary>
                public const ushort ScopeInUse=2013;
                public const ushort ScopePortnumberUDP=2014;


                /// <summary>
                /// Parameter ID OCG-Burst-Mode
                /// </summary>
                public const ushort BurstModePossible=20;


                /// <summary>
                /// IDs continue at 2015 after ScopePortnumberUDP (2014), so a new ID needs a value
                /// not already used in this class.
                /// </summary>
                public const ushort FirmwareCrc = 2015;
                public const ushort TriggerTimestampSeconds = 2016;
                public const ushort TriggerTimestampNanoSeconds = 2017;
                public const ushort TriggerGroupe = 2018;

    }

    /// <summary>
    /// Each value is a distinct power of two, so a state word can hold several at once and each one
    /// is tested with a bitwise AND.
    /// </summary>
    internal class Scope_States
    {
        /// <summary>
        /// Bits 0 to 7 fit in a byte, but bits 8 to 11 below are uint, so a word holding all of
        /// them needs at least 12 bits.
        /// </summary>
        public const byte Transmit = 1;
        public const byte Triggered = 2;
        public const byte Acquire = 4;
        public const byte Filling_Pretrigger = 8;
        public const byte Trigger_is_signed = 16;
        public const byte Trigger_on_rising = 32;
        public const byte Trigger_on_edge = 64;
        public const byte Trigger_is_float = 128;
        /// <summary>
        /// Combining these uint values with the byte flags promotes the result to uint; for
        /// example, Master | Triggered gives 512 + 2 = 514.
        /// </summary>
        public const uint Roll_Mode = (1u << 8);
        public const uint Master = (1u << 9);
        public const uint Slave = (1u << 10);
        public const uint Timebase_is_Sync = (1u << 11);
    }

 
}
