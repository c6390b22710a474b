/*
 * Exchanges device parameters over a TCP connection using a binary request/reply protocol. Single
 * values and whole parameters are read or written through ETH_ReportAustauschen, one exchange at a
 * time, while ReadFromDeviceBurst, ReadParameterListBurst and ReadScopeMemoryBurst run their own
 * packet loops directly on the stream. Connect must succeed before any read or write, because
 * every exchange uses the DevStream it opens. All traffic runs under syncObject, shares one
 * timeout stopwatch and tags requests with runID, which advances after each exchange or finished
 * burst. Results are stored in the Parameter objects passed in, and ParameterRead,
 * ParameterWritten and DeviceRemoved report reads, writes and timeouts.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using NetFwTypeLib;
using System.Diagnostics;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Each instance talks to one device at DevIP:port. In every read and write entry point, string
    /// parameters take a separate path from all other data types, because a string sub-index is
    /// addressed as a 256-position block rather than as one fixed-size value.
    /// </summary>
    public class EthernetParaInterface : iParaInterface
    {
        /// <summary>
        /// Raised with Device whenever a timeout ends an operation; by then runID has already been
        /// advanced.
        /// </summary>
        public event EventHandler DeviceRemoved;
        /// <summary>
        /// Raised once a parameter's values are stored: per completed parameter in the burst, after
        /// a full non-string read and after each string sub-index read, but not after a
        /// single-value non-string read.
        /// </summary>
        public event EventHandler ParameterRead;
        /// <summary>
        /// Raised only by the string[] write of non-string parameters, after all its packets, even
        /// when one of them failed.
        /// </summary>
        public event EventHandler ParameterWritten;

        /// <summary>
        /// Lock taken by every reading and writing method so that one request and its replies own
        /// DevStream at a time; Monitor locks are reentrant, so nested calls on the same thread do
        /// not block.
        /// </summary>
        private object syncObject;
        /// <summary>
        /// Request tag written into every outgoing header; the burst read rejects replies carrying
        /// another value, and it is incremented after each exchange, each completed burst and each
        /// timeout, so a late reply to an earlier request carries a stale value.
        /// </summary>
        private int runID;
        /// <summary>
        /// Passed along with DeviceRemoved and asked for parameter 20 before a scope upload.
        /// </summary>
        internal Device Device;
        /// <summary>
        /// Built by Connect from DevIP and port.
        /// </summary>
        private IPEndPoint DevEndPoint;          //Endpoint für Tcp/IP-Verbindung
        /// <summary>
        /// Set only by the second constructor; ShortAddress returns its byte at index 3.
        /// </summary>
        public IPAddress DevIP;                  //die IP für die Tcp/IP-Verbindung
        /// <summary>
        /// Set by neither constructor, so callers assign it before Connect; otherwise it stays 0.
        /// </summary>
        public ushort port;                      //der Port für die Tcp/IP-Verbindung
        /// <summary>
        /// Obtained from DevClient in Connect; every read and write uses it directly, so the
        /// connection must be open first.
        /// </summary>
        private NetworkStream DevStream;		//der NetworkStream der Tcp/Ip-Verbindung
        /// <summary>
        /// Kept after Disconnet; Connect reuses it only while it reports Connected.
        /// </summary>
        private TcpClient DevClient;			//Coher für die TcpClient-Verbindung
        /// <summary>
        /// Reset at the start of every exchange or burst; only ReadParameterListBurst restarts it
        /// per record, so everywhere else the limit covers the whole operation.
        /// </summary>
        private Stopwatch TimeoutStopwatch;     //Die Stoppuhr, die bei Kommunikationstimeout-Erkennung genutzt wird
        /// <summary>
        /// Compared with the stopwatch in milliseconds; exceeding it throws EthTimeoutException.
        /// </summary>
        private int Eth_Timeout_Value;          //Timeoutwert in ms für die Ethernetkommunikation

        /// <summary>
        /// Size of the burst request buffer; 14 header bytes plus at most 81 six-byte entries reach
        /// exactly 500.
        /// </summary>
        private const int MAX_ETH_DATA_SIZE = 500;
        /// <summary>
        /// Payload bytes per write packet and the chunk size that signals more string data to
        /// follow; 248 holds 62 four-byte or 31 eight-byte values.
        /// </summary>
        private const int ETH_DATA_SIZE = 248;
        /// <summary>
        /// Length of the burst request and reply headers: identifier (4), runID (4), packet number
        /// (2), entry count (2) and data size (2).
        /// </summary>
        private const ushort tcp_para_header_size = 14;

        //IP Adresse, bzw. Name, des Endpunktes für Verbindung
        public string Address { get { return "ETH: " + DevIP.ToString() + ":" + port.ToString(); } }
        //IP Adresse, bzw. Name, des Endpunktes für Verbindung Kurzfassung ohne Subnetz
        public string ShortAddress { get { return DevIP.GetAddressBytes()[3].ToString(); } }
        //Name der Schnittstelle
        public string DeviceName { get { return "ETH"; } }

        #region Parameterlesen

        /// <summary>
        /// Liest einen Parameter vom Gerät.
        /// </summary>
        /// <param name="p">Der Parameter</param>
        /// <returns>Ein Array der Parameterinhalte</returns>
        public string[] ReadFromDevice(Parameter p)
        {
            // Both paths fill p in place; after a timeout they return without throwing, so
            // p.Values keeps whatever it held before.
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                ETH_ParameterLesen(p);
            }
            else
            {
                ETH_StringParameterLesen(p);
            }
            return p.Values;
        }

       
                
        /// <summary>
        /// Liest eine Paramater vom Controller aus.
        /// </summary>
        /// <param name="p">der Parameter, der zu lesen ist</param>
        /// <param name="SubID">die Subadresse des Parameters, der zu lesen ist</param>
        /// <returns>Der gelesene Parameter</returns>
        public string ReadFromDevice(Parameter p, ushort SubID)
        {
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                ETH_ParameterLesen(p, SubID);
            }
            else
            {
                ETH_StringParameterLesen(p, SubID);
            }
            // Returns the stored entry even when the read failed, in which case it still holds the
            // earlier value.
            return p.Values[SubID];
        }


        /// <summary>
        /// liest einen Parameter direkt aus dem Device aus.
        /// Nur einen Subparameter lesen.
        /// Errechnet die Subaddressen innerhalb des gerätes
        /// </summary>
        /// <typeparam name="T">der Dotentyp des generischen Parameters</typeparam>
        /// <param name="p">Parameterklasse, die die gelesenen Daten aufnehmen soll.</param>
        /// <param name="SubID">Der Subindex des Parameters der gelesen werden soll</param>
        /// <returns>Typwert des Parameters</returns>
        public T ReadFromDevice<T>(Parameter p, ushort SubID)
        {
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                ETH_ParameterLesen(p, SubID);
            }
            else
            {
                ETH_StringParameterLesen(p, SubID);
            }

            // A slot that was never filled yields default(T) instead of failing the cast.
            if (p._Data[SubID] == null) { return default(T); }

                // This is an unboxing cast, so T must match the stored runtime type exactly; for
                // example, an int read back as long throws InvalidCastException.
                return (T)p._Data[SubID];
            
        }

        /// <summary>
        /// Lesen einens Parameters aus dem Gerät als komplettes Array
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="p"></param>
        /// <returns></returns>
        public T[] ReadFromDevice<T>(Parameter p)
        {
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                ETH_ParameterLesen(p);
            }
            else
            {
                ETH_StringParameterLesen(p);
            }

            // The result has AnzahlWerte entries, each unboxed from _Data under the same
            // exact-type rule as the single-value read.
            T[] t = new T[p.AnzahlWerte];
            for (int i = 0; i < p.AnzahlWerte; i++)
            {
                t[i] = (T)p._Data[i];
            }
            return t;
        }


        /// <summary>
        /// Ein Burst-Lesen von mehreren Parametern gleichzeitig
        /// </summary>
        /// <param name="list">Liste der Parameter, die gelesen werden sollen</param>
        public bool ReadFromDeviceBurst(List<Parameter> list)
        {
            // An empty list succeeds without sending anything and without advancing runID.
            if (list.Count == 0)
            {
                return true;
            }

            try
            {
                // The lock covers the whole burst, so no other exchange can put packets on
                // DevStream in between.
                lock (syncObject)
                {
                    ushort ParaCount = 0;		// Zähler Aktuell gelesener Parameter innerhalb der Liste
                    ushort SubIDCount = 0;		//SubID-Counter innerer Schleifenidex des Subparameters die gelesen werden sollen
                    ushort RequestCount = 0;	//Counter für abgeschickte Request
                    ushort ReceivedCount = 0;	// anzahl empfangener Antwortpakete
                    // Both lists are indexed by request number: entry n records the list index and
                    // the sub-index where request n starts, so a reply's PacketNumber tells where
                    // its data belongs.
                    List<ushort> RequestedSubID = new List<ushort>();		// empfangene Subadresse je Datenpaket
                    List<ushort> RequestedParaID = new List<ushort>();		// Parameteradresse je Datenpaket
                    bool finish = false;

                    // Started once for the whole burst, so the timeout limits its total duration,
                    // not each packet.
                    TimeoutStopwatch.Reset();
                    TimeoutStopwatch.Start();

                    // Each pass builds one request, sends it and waits until every sent request is
                    // answered, so only one request is ever outstanding.
                    while (!finish)
                    {
                        #region Anfrage an Device zusammenstellen
                        byte[] SendBuffer = new byte[MAX_ETH_DATA_SIZE];
                        using (MemoryStream SendStream = new MemoryStream(SendBuffer))
                        {
                            ushort HeaderSize = tcp_para_header_size;					    // Start mit 14 Bytes Paketheader belegt;
                            ushort DataSize = 0;
                            ushort datapos = 0;
                            BinaryWriter writer = new BinaryWriter(SendStream);     // Schreibenutzung
                            if (TimeoutStopwatch.ElapsedMilliseconds > Eth_Timeout_Value) throw new EthTimeoutException();

                            // Written in order: identifier, runID and request number, then
                            // placeholders for the entry count and data size at offsets 10 and 12,
                            // which are patched once the entries are known.
                            writer.Write(0x56AAAFFF);
                            writer.Write(runID);
                            writer.Write(RequestCount);
                            writer.Write(datapos);
                            writer.Write(DataSize);
                            // Recorded before any entry is added, so a request starts where the
                            // previous one stopped, even in the middle of a parameter after a
                            // split.
                            RequestedParaID.Add(ParaCount);
                            RequestedSubID.Add(SubIDCount);
                            while (finish == false && HeaderSize < 498 && DataSize < 486 && ParaCount < list.Count) // 498 beim ersten Burst reichen
                            {
                                // Header und Daten dürfen gesamt nicht 500 Byte und Daten nicht 486 überschreiten
                                ushort SingleParaSize;
                                ushort SingleParaData;
                                if (TimeoutStopwatch.ElapsedMilliseconds > Eth_Timeout_Value) throw new EthTimeoutException();
                                // A null entry ends the burst at once with true; the request being
                                // built is not sent and runID is not advanced.
                                if (list[ParaCount] == null) return true;     // still list ready

                                // SingleParaSize is the reply space for all remaining sub-indices
                                // of this parameter: MaxValue bytes per slot for strings, the data
                                // type size otherwise.
                                if (list[ParaCount].DataType == Parameter.DataTypes.TYPE_string) // String parameter
                                {
                                    SingleParaData = Convert.ToUInt16(list[ParaCount].MaxValue);
                                    SingleParaSize = (ushort)(SingleParaData * (list[ParaCount].SubIDCount - SubIDCount));
                                }
                                else
                                {
                                    SingleParaData = (ushort)Parameter.DataTypeSize(list[ParaCount].DataType);
                                    SingleParaSize = (ushort)(SingleParaData * (list[ParaCount].SubIDCount - SubIDCount));
                                }
                                if (SingleParaSize + DataSize < 486)        // Kompletten Parameter passt in aktuelles PAket
                                {
                                    // An entry is ParaID, first sub-index and count, 6 bytes in
                                    // all; for a resumed parameter the first sub-index is where
                                    // the previous request stopped.
                                    writer.Write(list[ParaCount].ParaID);
                                    writer.Write(SubIDCount);
                                    writer.Write((ushort)(list[ParaCount].SubIDCount - SubIDCount));
                                    HeaderSize += 6;
                                    DataSize += SingleParaSize;
                                    ParaCount++;
                                    // Resetting SubIDCount makes the next parameter start at
                                    // sub-index 0.
                                    SubIDCount = 0;
                                    datapos++;
                                    if (ParaCount >= list.Count)
                                    {
                                        finish = true;         // End Of List reached
                                    }
                                }
                                else     // Paket ist zu voll Teile einfügen *****************************************************
                                {
                                    // Fits as many whole values as keep DataSize below 486.
                                    // Example: an empty packet and 200 four-byte values need 800
                                    // bytes, so the loop stops at 121 values (484 bytes), the
                                    // entry is (ParaID, 0, 121), and the next request resumes at
                                    // sub-index 121 with the other 79 values (316 bytes).
                                    SingleParaSize = 0;
                                    ushort SubIDCount_Out = 0;
                                    while (SingleParaSize + SingleParaData + DataSize < 486)
                                    {
                                        SingleParaSize += SingleParaData;
                                        SubIDCount_Out++;
                                    }
                                    // When not even one value fits, the packet is sent as it
                                    // stands and this parameter starts the next request.
                                    if (SingleParaSize <= 0)        // Nichts mehr einzufügen
                                    {
                                        break;
                                    }
                                    writer.Write(list[ParaCount].ParaID);
                                    writer.Write(SubIDCount);
                                    writer.Write(SubIDCount_Out);
                                    SubIDCount += SubIDCount_Out;
                                    datapos++;
                                    HeaderSize += 6;
                                    DataSize += SingleParaSize;
                                    // A split always closes the request, so the rest of the
                                    // parameter goes into a new packet.
                                    break;
                                }
                            }
                            // Packetsize muss noch eingetragen werden
                            writer.Seek(10, SeekOrigin.Begin);
                            // Seeking to offset 10 overwrites the two placeholders; only
                            // HeaderSize bytes are sent, not the whole 500-byte buffer.
                            writer.Write(datapos);          // anzahl Parameter
                            writer.Write(DataSize);      // Datencount
                                                         // Daten senden
                            DevStream.Write(SendBuffer, 0, HeaderSize);
                            DevStream.Flush();
                            // A reply's PacketNumber is matched against this count as an index
                            // into the two Requested lists.
                            RequestCount++;
                            #endregion
                            #region Daten empfangen
                            // Polls until the number of replies equals the number of requests;
                            // while no data is available the loop spins without sleeping.
                            while (ReceivedCount < RequestCount)
                            {
                                if (TimeoutStopwatch.ElapsedMilliseconds > Eth_Timeout_Value) throw new EthTimeoutException();

                                if (DevStream.DataAvailable)
                                {
                                    ushort replyDataSize = 0;
                                    ushort PacketNumber = 0;
                                    byte[] header_data = new byte[tcp_para_header_size];
                                    // Reads the 14-byte reply header, which has the request
                                    // header's layout but its own identifier.
                                    int datain = DevStream.Read(header_data, 0, tcp_para_header_size);
                                    using (MemoryStream mstream = new MemoryStream(header_data)) // Header auswerten
                                    {
                                        BinaryReader sr = new BinaryReader(mstream);
                                        int identifier = sr.ReadInt32();
                                        int run_id = sr.ReadInt32();
                                        // A wrong identifier or a reply for another runID aborts
                                        // the burst: after 50 ms any buffered bytes are drained so
                                        // the next exchange starts on an empty stream, and false
                                        // is returned without advancing runID.
                                        if (run_id != runID || identifier != 0x55AAAFFF)	// falsche Paket-ID oder falsche Runid
                                        {
                                            Thread.Sleep(50);
                                            while (DevStream.DataAvailable) DevStream.ReadByte();
                                            return false;
                                        }
                                        PacketNumber = sr.ReadUInt16();
                                        // The field at offset 10 is skipped; only the packet
                                        // number and the data size are used.
                                        sr.ReadUInt16();
                                        replyDataSize = sr.ReadUInt16();
                                        // A packet number outside the recorded requests cannot be
                                        // placed, so it is treated like a bad header.
                                        if (PacketNumber >= RequestedSubID.Count || PacketNumber >= RequestedParaID.Count)	// unbekannte Paketnummer
                                        {
                                            Thread.Sleep(50);
                                            while (DevStream.DataAvailable) DevStream.ReadByte();
                                            return false;
                                        }
                                    }
                                    // Daten aus puffer entnehmen
                                    byte[] data = new byte[replyDataSize];
                                    // datain, the number of bytes actually read, bounds the
                                    // parsing loop below, so a short read leaves the later values
                                    // untouched.
                                    datain = DevStream.Read(data, 0, replyDataSize);
                                    using (MemoryStream dstream = new MemoryStream(data))
                                    {
                                        BinaryReader sr = new BinaryReader(dstream);
                                        // Parsing starts at the position recorded for this
                                        // request, independent of earlier replies.
                                        SubIDCount = RequestedSubID[PacketNumber];
                                        ParaCount = RequestedParaID[PacketNumber];
                                        ushort pos_offset = 0;
                                        // Each step consumes one value slot and advances
                                        // pos_offset by its size, moving to the next list entry
                                        // once a parameter's AnzahlWerte values are in.
                                        while (pos_offset < datain)
                                        {
                                            ushort fragmentsize = 0;
                                            if (TimeoutStopwatch.ElapsedMilliseconds > Eth_Timeout_Value) throw new EthTimeoutException();
                                            if (ParaCount >= list.Count || list[ParaCount] == null) break;

                                            if (list[ParaCount].DataType == Parameter.DataTypes.TYPE_string) // String parameter
                                            {
                                                // A string slot is MaxValue bytes: one length byte,
                                                // the characters, then filler. Example: MaxValue 32
                                                // with length 5 reads 5 characters and skips 26
                                                // bytes, 32 in all; a length of 32 or more is cut to
                                                // 31.
                                                fragmentsize = Convert.ToUInt16(list[ParaCount].MaxValue);
                                                byte parasize = sr.ReadByte();
                                                if (parasize >= fragmentsize) { parasize = (byte)(fragmentsize - 1); }
                                                if (parasize > 0)
                                                {
                                                    char[] cdata = sr.ReadChars(parasize);
                                                    list[ParaCount]._Data[SubIDCount] = new string(cdata);
                                                }
                                                else
                                                {
                                                    list[ParaCount]._Data[SubIDCount] = "";
                                                }
                                                sr.ReadBytes(fragmentsize - parasize - 1);  // Rest löschen
                                            }
                                            else
                                            {

                                                fragmentsize = (ushort)Parameter.DataTypeSize(list[ParaCount].DataType);
                                                // Non-string values are decoded one at a time by the
                                                // Parameter itself; fragmentsize only keeps
                                                // pos_offset in step.
                                                list[ParaCount].UpdateParameterFromStream(sr, SubIDCount, 1);
                                            }
                                            pos_offset += fragmentsize;
                                            SubIDCount++;
                                            // A parameter split over several replies is reported
                                            // once, after its last value arrives.
                                            if (SubIDCount == list[ParaCount].AnzahlWerte)			// nächster Parameter Overflowen
                                            {
                                                if (ParameterRead != null) ParameterRead(this, new ParameterEventArg(list[ParaCount]));
                                                SubIDCount = 0;
                                                ParaCount++;
                                            }
                                        }
                                    }
                                    // Counted per reply packet, however many values it held.
                                    ReceivedCount++;
                                }
                            }
                            #endregion
                        }
                    }  // !finish

                    // A completed burst advances runID, so any later reply to it is rejected.
                    runID++;
                    return true;
                }
            }
            catch (EthTimeoutException)
            {
                // On a timeout runID is advanced and DeviceRemoved is raised; values already
                // parsed stay in the parameters.
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }
        }

        /// <summary>
        /// holt die Parameterliste vom Gerät aus.
        /// </summary>
        /// <param name="list">liste, die ausgelesen wird.</param>
        /// <param name="ParameterCount">die anzahl der Parameter, die geholt werden sollen</param>
        /// <returns>true wenn die Parameterliste erhöhlt werden konnte</returns>
        public bool ReadParameterListBurst(ref Dictionary<ushort, Parameter> list, uint ParameterCount, ushort actual_access_level)
        {
            try
            {
                lock (syncObject)
                {

                    ushort counter = 0;       // anzahl der Eingegangenen Pakete
                    // The 9-byte request is identifier, runID and command byte 0x01;
                    // ParameterCount records are then expected, each preceded by a 6-byte info
                    // block.
                    byte[] data = new byte[9];
                    TimeoutStopwatch.Reset();
                    TimeoutStopwatch.Start();
                    using (MemoryStream ms = new MemoryStream(data))
                    {
                        BinaryWriter streamwriter = new BinaryWriter(ms);
                        streamwriter.Write(0x55AAAFFD);
                        streamwriter.Write(runID);
                        streamwriter.Write((byte)0x01);
                    }
                    DevStream.Write(data, 0, 9);
                    DevStream.Flush();

                    #region empfang
                    while (counter < ParameterCount)
                    {
                        if (TimeoutStopwatch.ElapsedMilliseconds > Eth_Timeout_Value)
                            throw new EthTimeoutException();

                        if (DevStream.DataAvailable)
                        {
                            ushort size = 0;
                            byte[] info_data = new byte[6];
                            // The info block holds a 4-byte identifier and the 2-byte total record
                            // size, which includes these 6 bytes.
                            int datain = DevStream.Read(info_data, 0, 6);
                            using (MemoryStream mstream = new MemoryStream(info_data))
                            {
                                BinaryReader sr = new BinaryReader(mstream);
                                int identifier = sr.ReadInt32();
                                // Restarted per record, so here the timeout limits the gap between
                                // records rather than the whole upload.
                                TimeoutStopwatch.Restart();
                                // A wrong identifier or a short info block aborts: after 500 ms
                                // the buffered bytes are drained and false is returned, leaving
                                // list partly filled.
                                if ((identifier != 0x56AAAFFD) || (datain != 6))  // falsche Paket-ID oder falsche Runid
                                {
                                    Thread.Sleep(500);
                                    while (DevStream.DataAvailable) DevStream.ReadByte();
                                    return false;
                                }
                                size = sr.ReadUInt16();
                                // A size below 6 would make the record length negative, so it is
                                // rejected the same way.
                                if (size < 6)  // ungültige Paketgröße
                                {
                                    Thread.Sleep(500);
                                    while (DevStream.DataAvailable) DevStream.ReadByte();
                                    return false;
                                }
                            }
                            // Example: size 60 leaves a 54-byte record body.
                            byte[] recordData = new byte[size - 6];
                            datain = DevStream.Read(recordData, 0, size - 6);
                            using (MemoryStream mstream = new MemoryStream(recordData))
                            {
                                BinaryReader sr = new BinaryReader(mstream);
                                // Counted as soon as the record arrives, so records later skipped
                                // by access level or ParaID range still count toward
                                // ParameterCount.
                                counter++;      // ist ein Parameter empfangen
                                                // paramter einlesen
                                ushort sossize = sr.ReadUInt16();     // anzahl der Subobjects
                                Parameter param = new Parameter(sossize);
                                param.AnzahlWerte = sossize;
                                param.GruppenID = sr.ReadUInt16();
                                param.ParaID = sr.ReadUInt16();
                                param.Access = sr.ReadUInt16();
                                // At access level 0 the parameter is writable when any bit of 0xAA
                                // is set in Access; at level n bit 2n-1 decides, so level 2 tests
                                // bit 3 (mask 8).
                                if (actual_access_level == 0)
                                {
                                    param.WriteProtected = (param.Access & 0x000AA) == 0;
                                }
                                else
                                {
                                    if ((param.Access & (1 << ((actual_access_level * 2) - 1))) == 0)
                                    {
                                        param.WriteProtected = true;
                                    }
                                    else
                                    {
                                        param.WriteProtected = false;
                                    }
                                }
                                param.DatenTyp = sr.ReadUInt16();
                                // Three length bytes precede the name, the description and the
                                // scale/unit text, which are read as characters in that order.
                                byte countbezeichnung = sr.ReadByte();
                                byte countbeschreibung = sr.ReadByte();
                                byte countScale_unit = sr.ReadByte();
                                char[] cdata;
                                cdata = sr.ReadChars(countbezeichnung);
                                param.Bezeichnung = new string(cdata);
                                cdata = sr.ReadChars(countbeschreibung);
                                param.Beschreibung = new string(cdata);
                                cdata = sr.ReadChars(countScale_unit);
                                string scaleunit = new string(cdata);

                                // The scaling sits between '[' and ']' and the unit follows ']'.
                                // Example: "[0.1]V" gives Skalierung "0.1" and Einheit "V";
                                // without ']' the whole text becomes the unit and the scaling is
                                // empty.
                                int unitstart = scaleunit.IndexOf(']');
                                if (unitstart != -1)
                                {
                                    param.Einheit = scaleunit.Substring(unitstart + 1);

                                    string scaling = scaleunit.Remove(unitstart);
                                    int scaleend = scaling.IndexOf('[');
                                    param.Skalierung = scaling.Remove(0, scaleend + 1);
                                }
                                else
                                {
                                    param.Einheit = scaleunit;
                                    param.Skalierung = string.Empty;
                                }
                                // Min, max and default values follow the unit text in the record
                                // and are parsed by Generic from the current reader position.
                                Generic.ReadMinMaxDefValueFromStream(param, ref sr);
                                // A ParaID already in list ends the whole upload with false; the
                                // entries added so far stay in list.
                                if (list.ContainsKey(param.ParaID))
                                {
                                    return false;
                                }
                                // ParaIDs 50 to 67 are received and counted but never stored.
                                if ((param.ParaID < 50) || (param.ParaID > 67))
                                {
                                    if (actual_access_level > 0) //Paramterlist durch Factory Reset, Device reset auffüllen
                                    {
                                        // Above level 0 a parameter is stored only when bit 2(n-1)
                                        // of Access is set, so level 2 tests bit 2 (mask 4);
                                        // otherwise the record is skipped.
                                        if (((param.Access & (1 << ((actual_access_level - 1) * 2))) == 0))
                                        {
                                            continue;
                                        }
                                    }
                                    // The indexer assignment adds the entry under its ParaID.
                                    list[param.ParaID] = param;
                                }
                            }
                        }
                    }
                    // Reached only after ParameterCount records have arrived; runID is not
                    // advanced on this path.
                    return true;
                    #endregion
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }
        }


        /// <summary>
        /// Ließt die Szopememory optimiert und gebursted aus
        /// </summary>
        /// <param name="ScopeBuffer">der Puffer in den die Daten geschrieben werden</param>
        /// <returns></returns>
        public bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            try
            {
                // Parameter 20 gates the upload: it is read first when no value is cached, and
                // only the value "1" lets the transfer run; any other value returns false.
                if (!Device.ParameterExists(20)) return false;
                if (Device.ParaList[20].Value() == null)
                    Device.ReadFromDevice(20);
                if (Device.ParaList[20].Value() == "1")  // Memory noch nicht voll
                {
                    lock (syncObject)
                    {
                        uint datasize = 0;
                        // Starts at 1 so the loop runs at least once; each chunk header then
                        // replaces it with the total byte count the device announces, and datasize
                        // is compared against that.
                        uint counter = 1;       // anzahl der Eingegangenen Pakete
                        int OffsetCount = 0;    //Zum Test, ob die Pakete am richtigen Ende rangehägnt werden
                        byte[] data = new byte[9];
                        TimeoutStopwatch.Reset();
                        TimeoutStopwatch.Start();
                        using (MemoryStream ms = new MemoryStream(data))
                        {
                            BinaryWriter streamwriter = new BinaryWriter(ms);
                            // Same 9-byte request form as the parameter list upload, with command
                            // byte 0x02.
                            streamwriter.Write(0x55AAAFFD);
                            streamwriter.Write(runID);
                            streamwriter.Write((byte)0x02);
                        }
                        DevStream.Write(data, 0, 9);
                        DevStream.Flush();

                        #region empfang
                        // Example: a 1000-byte memory sent in chunks of 600 and 400 arrives with
                        // headers (size 600, total 1000, offset 0) and (size 400, total 1000,
                        // offset 600); datasize reaches 1000 and the loop ends.
                        while (datasize < counter)
                        {
                            ushort size = 0;
                            byte[] info_data = new byte[14];
                            // The timeout is checked only between chunks, because the Read calls
                            // below block without checking DataAvailable first.
                            if (TimeoutStopwatch.ElapsedMilliseconds > Eth_Timeout_Value)
                                throw new EthTimeoutException();
                            int datain = DevStream.Read(info_data, 0, 14);
                            using (MemoryStream mstream = new MemoryStream(info_data))
                            {
                                BinaryReader sr = new BinaryReader(mstream);
                                int identifier = sr.ReadInt32();
                                // A chunk header is identifier, 2-byte chunk size, 4-byte total
                                // size and 4-byte offset; any other identifier, or a short header,
                                // drains the stream after 500 ms and fails.
                                if ((identifier != 0x56AAAFFC) || (datain != 14))  // falsche Paket-ID oder falsche Runid
                                {
                                    Thread.Sleep(500);
                                    while (DevStream.DataAvailable) DevStream.ReadByte();
                                    return false;
                                }
                                size = sr.ReadUInt16();
                                counter = sr.ReadUInt32();
                                OffsetCount = sr.ReadInt32();
                            }
                            byte[] scopeData = new byte[size];
                            datain = DevStream.Read(scopeData, 0, size);
                            // datasize counts the announced chunk sizes, not the bytes that Read
                            // actually returned.
                            datasize += size;
                            // Each chunk must start exactly where ScopeBuffer ends, so ScopeBuffer
                            // must hold only earlier chunks of this transfer, normally nothing on
                            // entry; a misplaced chunk returns false without draining the stream.
                            if (OffsetCount != ScopeBuffer.Count)
                                return false;
                            ScopeBuffer.AddRange(scopeData);       // Puffer drannhängen
                        }
                        // Finishes once the announced total is covered; runID is left unchanged on
                        // this path.
                        return true;
                        #endregion
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }
        }

        /// <summary>
        /// Ließt einen Parameter aus, ohne auf die Antwort zu warten. Die Antwort wird im Hintergrund ausgelesen.
        /// </summary>
        /// <param name="p">der Parameter</param>
        /// <returns></returns>
        public bool ReadFromDeviceBackground(Parameter p)
        {
            // Sends nothing and always returns false.
            return false;
        }

        /// <summary>
        /// Ließt einen Bereich Speicher aus -Schreibgeschützten Speicher!!!
        /// </summary>
        /// <param name="List">die memory area Liste</param>
        public bool ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            // Sends nothing and always returns false, whatever list holds.
            return false;

        }

        #endregion

        #region Parameterschreiben

        /// <summary>
        /// Alle Subparameter des übergebenen Parameters ins Device schreiben.
        /// </summary>
        /// <param name="p">der Parameter</param>
        /// <param name="values">Array der einzelnen Werte. Die mittels Parameterdaten_vonachar in einen integer gewandelt werden.</param>
        /// <returns>true; wenn erfolgreich</returns>
        public bool WriteToDevice(Parameter p, string[] values)
        {
            // Non-string values go out in 248-byte packets; strings are written one sub-index per
            // exchange, one per entry of values.
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                return ETH_ParameterSchreiben(p, values);
            }
            return ETH_StringParameterSchreiben(p, values);
        }


        /// <summary>
        /// Einen Subparameter des übergebenne Parameters ins Device schreiben.
        /// </summary>
        /// <param name="p">der Parameter</param>
        /// <param name="SubID">die Subadresse innerhalb des Parameters</param>
        /// <param name="value">der zu schreibende Wert</param>
        /// <returns>true wenn erfolgreich</returns>
        public bool WriteToDevice(Parameter p, ushort SubID, string value)
        {
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                return this.ETH_ParameterSchreiben(p, SubID, value);
            }
            else
            {
                return ETH_StringParameterSchreiben(p, SubID, value);
            }

        }


        /// <summary>
        /// Schreibt alle Werte eines Parameters
        /// </summary>
        /// <typeparam name="T">Genereischer typ des Parameters</typeparam>
        /// <param name="p">~der zu schrebende Parameter</param>
        /// <param name="values">Array der Einzelnen Werte des Parameters</param>
        /// <returns>true wenn erfolgreich</returns>
        public bool WriteToDevice<T>(Parameter p, T[] values)
        {
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                return ETH_ParameterSchreiben(p, values);
            }

            // values must hold at least SubIDCount entries, or indexing throws
            // IndexOutOfRangeException; a failed sub-index does not stop the rest, but it turns
            // the result false.
            bool success = true;
            for (ushort i = 0; i < p.SubIDCount; i++)
            {
                success &= ETH_StringParameterSchreiben(p, i, Convert.ToString(values[i]));
            }
            return success;
        }

        /// <summary>
        /// Schreibt einen Subparameter
        /// </summary>
        /// <typeparam name="T">genereischer Typ des eingelesenen Wertes</typeparam>
        /// <param name="p">der zu schreibende Parameter</param>
        /// <param name="SubID">Subid innerhalb des Parameters</param>
        /// <param name="value">der zu schrebendee Wert</param>
        /// <returns>true wenn erfolgreich</returns>
        public bool WriteToDevice<T>(Parameter p, ushort SubID, T value)
        {
            // The value is converted with Convert.ToString and written in a single string
            // exchange.
            if (p.DataType != Parameter.DataTypes.TYPE_string)
            {
                return ETH_ParameterSchreiben(p, SubID, value);
            }
            return ETH_StringParameterSchreiben(p, SubID, Convert.ToString(value));
        }

        #endregion

        /// <summary>
        /// Konstruktor Ethernetschnittstelle
        /// </summary>
        public EthernetParaInterface(int timeout)
        {
            // DevIP stays null with this constructor, so Connect returns false until DevIP is
            // assigned.
            syncObject = new object();
            TimeoutStopwatch = new Stopwatch();        // Timeoutpaket erkennung
            Eth_Timeout_Value = timeout;
        }

        /// <summary>
        /// Legt den Firewall-Manager an und liefert immer true
        /// </summary>
        public static bool CheckFirewall(bool message)
        {
            // If the ProgID is not registered, GetTypeFromProgID returns null and CreateInstance
            // throws; otherwise the method returns true whatever the manager or appname hold.
            INetFwMgr manager = (INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr", false));

            string appname = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName;
            return true;
        }
        /// <summary>
        /// Konstruktor Ethernetschnittstelle
        /// </summary>
        public EthernetParaInterface(IPAddress DeviceIP, int timeout)
        {
            // Only the device address and the timeout are set; port must be assigned before
            // Connect.
            syncObject = new object();
            TimeoutStopwatch = new Stopwatch();        // Timeoutpaket erkennung
            DevIP = DeviceIP;
            Eth_Timeout_Value = timeout;
        }

        /// <summary>
        /// dient dem Lesen bzw. schreiben mehrere Paketeds Reportings zu bzw. von einem Gerät.
        /// </summary>
        /// <param name="CMD">Kommando; Read/Write</param>
        /// <param name="header">Parameterkopf mit ParaID, SubID und Anzahl</param>
        /// <param name="data">die zu empfangenden/sendenden Nutzdaten</param>
        /// <param name="send_data_size">anzahlbytes, die gesendet werden sollen</param>
        /// <param name="receive_data_size">anzahlbytes, die empfangen werden sollen</param>
        /// <returns></returns>
        private bool ETH_ReportAustauschen(int CMD, ref Parameter_InfoHeader header, ref byte[] data, ushort send_data_size, ushort receive_data_size)
        {
            // Each exchange gets the full timeout to itself.
            TimeoutStopwatch.Reset();
            TimeoutStopwatch.Start();
            while (DevStream.DataAvailable) DevStream.ReadByte();
            // The bytes drained just above belong to earlier traffic; discarding them keeps the
            // fixed-size reply read below aligned.
            bool Success = false;
            #region senden des Bootcommandos
            // The request is an 18-byte header (identifier, CMD and runID as ints, then ParaID,
            // SubID and Count) followed by send_data_size payload bytes, so data must hold at
            // least that many.
            byte[] tx_data = new byte[send_data_size + 18];
            using (MemoryStream ms = new MemoryStream(tx_data))
            {
                BinaryWriter sw = new BinaryWriter(ms);
                sw.Write(0x55AAAFFE);   // Header Kennung
                sw.Write(CMD);          // Kommando, siehe PARA_CMD
                sw.Write(runID);
                sw.Write(header.ParaID);
                sw.Write(header.SubID);
                sw.Write(header.Count);
                sw.Write(data, 0, send_data_size);
            }
            DevStream.Write(tx_data, 0, send_data_size + 18);
            DevStream.Flush();
            #endregion
            // Polls every 1 ms for the first reply bytes; after Eth_Timeout_Value it throws
            // EthTimeoutException, which the calling method catches.
            while (!DevStream.DataAvailable)
            {
                if (TimeoutStopwatch.ElapsedMilliseconds > Eth_Timeout_Value) throw new EthTimeoutException();
                Thread.Sleep(1);
            }

            #region Antwort empfangen
            if (DevStream.DataAvailable)
            {
                // The reply is expected as 18 header bytes plus receive_data_size payload bytes,
                // taken in a single Read call; bytes that call does not deliver stay zero in the
                // buffer.
                byte[] header_Data = new byte[receive_data_size + 18];            // Headerbestandteil
                DevStream.Read(header_Data, 0, receive_data_size + 18);
                using (MemoryStream ms = new MemoryStream(header_Data))
                {
                    BinaryReader sr = new BinaryReader(ms);
                    // Identifier, runid and command are read only to get past them; none of them
                    // is compared here.
                    int Paketkennung = sr.ReadInt32();
                    int runid = sr.ReadInt32();
                    int CMD_ = sr.ReadInt32();
                    // header is overwritten with the device's ParaID, SubID and Count, and callers
                    // read Count back as the number of values or bytes returned.
                    header.ParaID = sr.ReadUInt16();
                    header.SubID = sr.ReadUInt16();
                    header.Count = sr.ReadUInt16();
                    // data is replaced by exactly receive_data_size bytes, however many of them
                    // the device actually filled.
                    data = new byte[receive_data_size];
                    data = sr.ReadBytes(receive_data_size);
                    Success = true;
                }
            }
            #endregion
            // Advanced after every exchange that gets a reply; a timeout skips this line and
            // leaves the increment to the caller's catch.
            runID++;
            return Success;
        }

        #region Tcp/Ip-Methoden - Startet , beendet Verbindung

        /// <summary>
        /// Startet die Kommunikation. Es wird eine Verbindung zum Endpoint mittels Socket aufgebaut.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // A client that is still connected is reused; a closed one is replaced.
            if (DevClient != null)
                if (DevClient.Connected) { return true; }
            try
            {
                DevEndPoint = new IPEndPoint(DevIP, port);
                // TimeOutSocket limits the attempt to 2000 ms; a timeout or a refusal throws and
                // becomes false below.
                DevClient = TimeOutSocket.Connect(DevEndPoint, 2000); // 2 Sekunden timeout für verbindung, solange dauert Verbindung ok
                DevStream = DevClient.GetStream();
                return true;

            }
            catch
            {
                // Any failure, including a null DevIP, leaves DevClient and DevStream as they
                // were.
                return false;
            }
        }

        /// <summary>
        /// Beendet die TCP/IP-Verbindung.
        /// </summary>
        /// <returns></returns>
        public bool Disconnet()
        {

            // Returns true only when an open connection was closed.
            if (DevClient != null)
            {
                if (DevClient.Connected)
                {
                    DevClient.Close();
                    DevStream.Dispose();
                    return true;
                }
                DevClient.Close();      // the remote side dropped the connection: release the socket all the same

            }
            return false;
        }
        #endregion

        #region Parameterlesen

        /// <summary>
        /// Liest einen Parameter (alle Subadr.) vom Gerät.
        /// </summary>
        /// <param name="p">Der Parameter</param>
        private void ETH_ParameterLesen(Parameter p)
        {
            try
            {
                lock (syncObject)
                {

                    ushort subid = 0;
                    int offset = 0;
                    // req_size is the byte size of all values, e.g. 400 for 100 four-byte values,
                    // and is used as the reply size of every exchange.
                    ushort req_size = (ushort)(p.AnzahlWerte * Parameter.DataTypeSize(p.DataType));
                    byte[] valuedata = new byte[req_size];

                    // The device may return fewer values than asked for, so requests continue from
                    // the next missing sub-index. Example: if the first reply for 100 four-byte
                    // values brings 62, 248 bytes are copied and the next request starts at SubID
                    // 62 for the other 38.
                    while (subid < p.AnzahlWerte)
                    {
                        Parameter_InfoHeader Header = new Parameter_InfoHeader();
                        byte[] data = new byte[0];
                        Header.ParaID = p.ParaID;
                        // Count asks for all AnzahlWerte values on every pass, not just the
                        // remaining ones; the reply count is trimmed below.
                        Header.Count = p.AnzahlWerte;
                        Header.SubID = subid;
                        // A failed exchange or a reply count of 0xffff ends the loop.
                        if (!ETH_ReportAustauschen((int)PARA_CMD.READ_PARAMETER_DATA, ref Header, ref data, 0, req_size) || Header.Count == 0xffff)
                        {
                            break;
                        }
                        int count;
                        count = Header.Count;
                        // The reply count is capped by the number of values still missing and by
                        // the bytes data holds, so the copy stays inside valuedata.
                        if (Header.Count > p.AnzahlWerte - subid)
                        {
                            count = p.AnzahlWerte - subid;
                        }
                        if (count * Parameter.DataTypeSize(p.DataType) > data.Length)
                        {
                            count = data.Length / Parameter.DataTypeSize(p.DataType);
                        }
                        // A zero count would repeat the same request forever, so it ends the loop.
                        if (count <= 0)
                        {
                            break;
                        }
                        Array.Copy(data, 0, valuedata, offset, count * Parameter.DataTypeSize(p.DataType));
                        subid += (ushort)count;
                        offset += count * Parameter.DataTypeSize(p.DataType);
                    }
                    // Bytes for sub-indices that never arrived stay zero and are decoded like the
                    // rest.
                    using (MemoryStream ms = new MemoryStream(valuedata, 0, valuedata.Length))
                    {
                        BinaryReader readerstream = new BinaryReader(ms);
                        // Decodes SubIDCount values, starting at sub-index 0.
                        p.UpdateParameterFromStream(readerstream, 0, p.SubIDCount);
                    }
                    if (ParameterRead != null) ParameterRead(this, new ParameterEventArg(p));
                    return;
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return;
            }
        }

        /// <summary>
        /// Liest einen Subparameter von einem Parameter (einer SUbAdresse) vom Gerät.
        /// </summary>
        /// <param name="p">Der Parameter</param>
        /// <param name="SubID">die Unteradresse</param>
        private bool ETH_ParameterLesen(Parameter p, ushort SubID)
        {
            // The reply size is still that of the whole parameter, though only the first value of
            // the reply is decoded.
            ushort req_size = (ushort)(p.AnzahlWerte * Parameter.DataTypeSize(p.DataType));
            try
            {
                lock (syncObject)
                {
                    Parameter_InfoHeader Header = new Parameter_InfoHeader();
                    byte[] data = new byte[0];
                    Header.ParaID = p.ParaID;
                    Header.Count = 1; //hier nur einen wert lesen.
                    Header.SubID = SubID;
                    if ((ETH_ReportAustauschen((int)PARA_CMD.READ_PARAMETER_DATA, ref Header, ref data, 0, req_size)))
                    {
                        // A reply count of 0xffff means failure; a count of 0 also returns false
                        // without touching p.
                        if (Header.Count == 0xffff)
                        {
                            return false;
                        }

                        if (Header.Count > 0)
                        {
                            using (MemoryStream ms = new MemoryStream(data))
                            {
                                BinaryReader readerstream = new BinaryReader(ms);
                                // Decodes one value from the start of the reply into slot SubID;
                                // no ParameterRead is raised on this path.
                                p.UpdateParameterFromStream(readerstream, SubID, 1);
                            }
                            return true;
                        }                      
                    }
                    return false;
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }
        }

        /// <summary>
        /// Liest einen Stringparameter vom Gerät (lesen alle Unteradressen)
        /// </summary>
        /// <param name="p">der Parameter</param>
        private void ETH_StringParameterLesen(Parameter p)
        {

            // Each sub-index is a separate locked exchange sequence, so other calls can interleave
            // between them, and a timeout on one sub-index does not stop the loop.
            for (int count = 0; count < p.SubIDCount; count++)
            {
                ETH_StringParameterLesen(p, (ushort)count);
            }
        }

        /// <summary>
        /// liest einen Stringparameter vom Device
        /// </summary>
        /// <param name="p">die entsprechende Parameterklasse</param>
        /// <param name="SubID">der Subparameter innerhalb des Stringfeldes</param>
        private void ETH_StringParameterLesen(Parameter p, ushort SubID)
        {
            try
            {
                lock (syncObject)
                {
                    int offset = 0;
                    Parameter_InfoHeader Header = new Parameter_InfoHeader();
                    // Each sub-index owns a 256-position address block, so sub-index 2 starts at
                    // SubID 512; up to 254 bytes are requested per exchange and collected in a
                    // 256-byte buffer.
                    ushort req_size = 256;
                    byte[] data = new byte[0];

                    byte[] valuedata = new byte[256];

                    Header.ParaID = p.ParaID;
                    Header.Count = 254;		// Anzahl der anzulesenden Byte
                    Header.SubID = (ushort)(SubID * 256);

                    int count;
                    do
                    {
                        // The exchange rewrites Header with the reply, so from the second pass on,
                        // offset is added to the SubID the device sent back rather than to the
                        // original start.
                        Header.SubID += Convert.ToUInt16(offset);
                        // A failed exchange returns without updating p or raising ParameterRead.
                        if (ETH_ReportAustauschen((int)PARA_CMD.READ_PARAMETER_DATA, ref Header, ref data, 0, req_size) == false)
                            return;
                        // The reply's Count is taken as the number of bytes delivered and capped
                        // by data and by the space left in valuedata.
                        count = Header.Count;
                        if (count > data.Length)
                        {
                            count = data.Length;
                        }
                        if (count > valuedata.Length - offset)
                        {
                            count = valuedata.Length - offset;
                        }
                        if (count <= 0)
                        {
                            break;
                        }

                        // A full 248-byte chunk means more may follow. Example: replies of 248 and
                        // then 8 bytes fill the buffer to 256 and end the loop, because 8 is below
                        // 248.
                        Array.Copy(data, 0, valuedata, offset, count);
                        offset += count;
                    } while (count >= ETH_DATA_SIZE);

                    using (MemoryStream ms = new MemoryStream(valuedata))
                    {
                        // Decoded with code page 28591 (ISO-8859-1), one byte per character; bytes
                        // past the received data stay zero.
                        BinaryReader readerstream = new BinaryReader(ms, Encoding.GetEncoding(28591));
                        p.UpdateParameterFromStream(readerstream, SubID, 1);
                    }
                    if (ParameterRead != null) ParameterRead(this, new ParameterEventArg(p));
                    return;
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return;
            }
        }
        #endregion

        #region Parameterschreiben
        /// <summary>
        /// Schreibt alle Unteradressen des Parameters als serielen Datenstrom
        /// </summary>
        /// <param name="p">der Parameter</param>
        /// <param name="Value">Array mit den Werten, die in das GErät zu schreiben sind</param>
        /// <returns></returns>
        private bool ETH_ParameterSchreiben(Parameter p, string[] Value)
        {
            try
            {
                lock (syncObject)
                {
                    bool success = true;
                    ushort req_size = (ushort)(p.AnzahlWerte * Parameter.DataTypeSize(p.DataType)); // bei Bootloader ist der Wert zweitrangig
                    // Packs as many whole values into a 248-byte packet as fit. Example: 4-byte
                    // values give 62 per packet, so 100 values take 2 packets with counts 62 and
                    // 38, both sent as the full 248 bytes, the second padded with zeros.
                    int sub_count = ETH_DATA_SIZE / Parameter.DataTypeSize(p.DataType);
                    int packet_length = sub_count * Parameter.DataTypeSize(p.DataType);
                    int packettransfer = p.AnzahlWerte / sub_count;
                    if (p.AnzahlWerte % sub_count != 0) packettransfer++;
                    // If the encoded values exceed packettransfer * packet_length bytes, the
                    // fixed-size MemoryStream throws NotSupportedException, which is not caught
                    // here.
                    byte[] total_data = Generic.GetValueData(p, Value);
                    using (MemoryStream packet = new MemoryStream(new byte[packettransfer * packet_length], 0, packettransfer * packet_length))
                    {
                        packet.Write(total_data, 0, total_data.Length);
                        packet.Seek(0, SeekOrigin.Begin);
                        for (int i = 0; i < packettransfer; i++)
                        {
                            // A new BinaryReader per packet reads on from the shared stream
                            // position, so packet i takes the bytes from i * packet_length onward.
                            BinaryReader reader = new BinaryReader(packet);
                            Parameter_InfoHeader Header = new Parameter_InfoHeader();
                            Header.ParaID = p.ParaID;
                            // Count is the number of values in this packet and SubID is its first
                            // sub-index.
                            Header.Count = (ushort)Math.Min(sub_count, p.SubIDCount - i * sub_count);
                            Header.SubID = (ushort)(i * sub_count);
                            byte[] data = reader.ReadBytes(packet_length);
                            // A failed packet turns the result false, but the later packets are
                            // still sent and ParameterWritten follows either way.
                            if ((ETH_ReportAustauschen((int)PARA_CMD.WRITE_PARAMETER_DATA, ref Header, ref data, Convert.ToByte(packet_length), req_size)) == false)
                            {
                                success = false;
                            }
                        }
                    }
                    if (ParameterWritten != null) ParameterWritten(this, new ParameterEventArg(p));
                    return success;
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }
        }

        /// <summary>
        /// Ausführung des Stringbefehls
        /// </summary>
        /// <param name="p">der Parameter</param>
        /// <param name="SubId">Subparameter innerhalb des Parameters</param>
        /// <param name="val">der zu schrebenede Inhalt</param>
        /// <returns>true wenn Erfolg</returns>
        private bool ETH_StringParameterSchreiben(Parameter p, ushort SubId, String val)
        {
            try
            {
                lock (syncObject)
                {
                    bool success = true;
                    ushort req_size = 256;
                    if (val.Length > ETH_DATA_SIZE - 2)      // the length prefix takes 2 bytes from 128 characters on
                    {
                        val = val.Substring(0, ETH_DATA_SIZE - 2);
                    }
                    // BinaryWriter.Write(string) writes a length prefix followed by UTF-8 bytes;
                    // with at most 246 characters string_lenght is at most 247, so packettransfer
                    // is always 1 and one 248-byte packet is sent.
                    int string_lenght = val.Length + 1;                                         // Terminierungsstring muss mit gesendet werden hier + 1
                    int sub_count = ETH_DATA_SIZE;
                    int packetsize = sub_count;
                    int packettransfer = string_lenght / sub_count;							// wie viele Pakete zu übertragen sind
                    if ((string_lenght % sub_count) != 0) packettransfer++;
                    // If the prefixed UTF-8 form is longer than 248 bytes, as with many multibyte
                    // characters, the fixed-size stream throws NotSupportedException, which is not
                    // caught here.
                    byte[] data_array = new byte[packettransfer * packetsize];
                    using (MemoryStream packet = new MemoryStream(data_array, 0, data_array.Length))
                    {
                        BinaryWriter writer = new BinaryWriter(packet);
                        writer.Write(val);
                        writer.Flush();
                        packet.Seek(0, SeekOrigin.Begin);
                        for (int i = 0; i < 1; i++)			// immer nur ein Stringpaket schreiben
                        {
                            Parameter_InfoHeader Header = new Parameter_InfoHeader();
                            BinaryReader reader = new BinaryReader(packet);
                            Header.ParaID = p.ParaID;
                            Header.Count = 1;
                            // The block for sub-index SubId starts at SubId * 256, the same
                            // addressing the string read uses; the full 248-byte packet goes out
                            // with Count 1.
                            Header.SubID = (ushort)(SubId * 256);
                            byte[] data = new byte[ETH_DATA_SIZE];
                            Array.Copy(data_array, i * packetsize, data, 0, packetsize);
                            if ((ETH_ReportAustauschen((int)PARA_CMD.WRITE_PARAMETER_DATA, ref Header, ref data, ETH_DATA_SIZE, req_size)) == false)
                            {
                                success = false;
                            }
                        }

                    }
                    // String writes raise no ParameterWritten event.
                    return success;
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }
        }

        /// <summary>
        /// Schreb alle Subaddressen eines Stringparameters
        /// </summary>
        /// <param name="p">der Parameter</param>
        /// <param name="Value">ein Array mit den zu Schreibenden Werten</param>
        /// <returns>true wenn erfolgreich</returns>
        private bool ETH_StringParameterSchreiben(Parameter p, string[] Value)
        {

            // Writes Value[i] to sub-index i for every entry in Value, whatever p.SubIDCount is,
            // and continues past failures.
            bool success = true;
            for (int i = 0; i < Value.Length; i++)
            {
                success &= ETH_StringParameterSchreiben(p, (ushort)i, Value[i]);
            }
            return success;
        }

        /// <summary>
        /// Ausführung des Befehls 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="p"></param>
        /// <param name="SubID"></param>
        /// <param name="val"></param>
        /// <returns>true wenn erfolgreich</returns>
        private bool ETH_ParameterSchreiben<T>(Parameter p, ushort SubID, T val)
        {
            try
            {
                lock (syncObject)
                {
                    ushort req_size = (ushort)(p.AnzahlWerte * Parameter.DataTypeSize(p.DataType)); // bei Bootloader ist der Wert zweitrangig
                    bool success = true; ;
                    // The value is serialised into a 248-byte buffer, but only DataTypeSize bytes
                    // are sent, at sub-index SubID with Count 1.
                    byte[] data = new byte[ETH_DATA_SIZE];
                    Parameter_InfoHeader Header = new Parameter_InfoHeader();
                    using (MemoryStream ms = new MemoryStream(data, 0, ETH_DATA_SIZE))
                    {
                        BinaryWriter streamwriter = new BinaryWriter(ms);
                        //nun müssen noch die Daten in den Stream geschoben werden
                        Generic.WriteDataToStream(p, val, streamwriter);
                        streamwriter.Flush();

                        Header.ParaID = p.ParaID;
                        Header.Count = 1;
                        Header.SubID = SubID;
                        if ((ETH_ReportAustauschen((int)PARA_CMD.WRITE_PARAMETER_DATA, ref Header, ref data, Convert.ToByte(Parameter.DataTypeSize(p.DataType)), req_size)) == false)
                        {
                            success = false;
                        }
                    }
                    return success;
                }
            }
            catch (EthTimeoutException)
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }

        }

        /// <summary>
        /// Writes vals[i] to sub-index i, each in its own locked exchange, and stops at the first
        /// failure; sub-indices already written stay written. The single-value write handles
        /// timeouts itself, so this catch sees only other exceptions, yet it raises DeviceRemoved
        /// for any of them.
        /// </summary>
        private bool ETH_ParameterSchreiben<T>(Parameter p, T[] vals)
        {
            try
            {
                bool success = true;
                for (ushort i = 0; i < vals.Length; i++)
                {
                    if (!ETH_ParameterSchreiben(p, i, vals[i]))
                    {
                        success = false;
                        break;
                    }
                }
                return success;
            }
            catch
            {
                runID++;
                if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
                return false;
            }
        }
        #endregion



        #region Pakettyp
        /// <summary>
        /// Befehle des Paraintefaces
        /// </summary>
        enum PARA_CMD : int
        {
            /// <summary>
            /// Sent as the 4-byte CMD field of an exchange header.
            /// </summary>
            READ_PARAMETER_DATA = 6,
            WRITE_PARAMETER_DATA = 7,
        }
        // Headerstruktur nach Padding
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 6)]
        class Parameter_InfoHeader
        {
            /// <summary>
            /// These three fields are the 6 bytes that follow the command and runID in an exchange
            /// header; the type is a class so that ETH_ReportAustauschen can hand the reply's
            /// values back through the same object.
            /// </summary>
            public ushort ParaID;
            public ushort SubID;
            public ushort Count;
        }
        #endregion

        #region Statische Methoden für Timeoutsocket-Verbindungsaufbau
        /// <summary>
        /// Connects within a time limit by waiting on the BeginConnect callback; its state is
        /// static, so only one connection attempt may run at a time across all instances.
        /// </summary>
        private class TimeOutSocket
        {
            private static Exception socketexception;
            /// <summary>
            /// Signalled by the callback when an attempt finishes, successful or not, and reset at
            /// the start of each Connect.
            /// </summary>
            private static ManualResetEvent TimeoutObject = new ManualResetEvent(false);

            public static TcpClient Connect(IPEndPoint remoteEndPoint, int timeoutMSec)
            {
                TimeoutObject.Reset();
                socketexception = null;


                string serverip = Convert.ToString(remoteEndPoint.Address);
                int serverport = remoteEndPoint.Port;
                TcpClient tcpclient = new TcpClient();
                // The client is passed as async state so the callback can complete the connection
                // on it.
                tcpclient.BeginConnect(serverip, serverport, new AsyncCallback(CallBackMethod), tcpclient);

                // Example: with 2000 ms and a refused connection, the callback signals with the
                // exception stored and that exception is thrown here; with no answer within 2000
                // ms the client is closed and a TimeoutException is thrown.
                if (TimeoutObject.WaitOne(timeoutMSec, false))
                {
                    if (IsConnectionSuccessful)
                    {
                        return tcpclient;
                    }
                    else
                    {
                        tcpclient.Close();
                        throw socketexception;
                    }
                }
                else
                {
                    tcpclient.Close();
                    throw new TimeoutException("TimeOut Exception");
                }
            }

            /// <summary>
            /// Written on the callback thread and read after WaitOne returns.
            /// </summary>
            private static bool IsConnectionSuccessful = false;
            private static void CallBackMethod(IAsyncResult asyncresult)
            {
                try
                {
                    IsConnectionSuccessful = false;
                    TcpClient tcpclient = asyncresult.AsyncState as TcpClient;
                    // EndConnect is called only while the client still has a socket; otherwise the
                    // flag stays false.
                    if (tcpclient.Client != null)
                    {
                        tcpclient.EndConnect(asyncresult);
                        IsConnectionSuccessful = true;
                    }
                }
                catch (Exception ex)
                {
                    IsConnectionSuccessful = false;
                    socketexception = ex;
                }
                finally
                {
                    // Set in finally so that Connect always wakes up, even when EndConnect throws.
                    TimeoutObject.Set();
                }
            }
        }

        /// <summary>
        /// Thrown by the stopwatch checks and caught by the reading and writing methods, which
        /// advance runID, raise DeviceRemoved and return false or leave the values unchanged.
        /// </summary>
        public class EthTimeoutException : Exception
        {
        }
        #endregion
    }
}
