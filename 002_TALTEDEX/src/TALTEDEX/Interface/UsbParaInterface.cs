/*
 * Reads and writes device parameters over a USB HID connection, packing each transfer into 65-byte
 * reports. The public interface methods choose a string or a numeric routine by data type. Each
 * routine takes syncObject, opens the port on demand, splits the values into 56-byte data blocks
 * and hands each block to USB_ReportSchreiben or USB_ReportLesen. Those two send the report and
 * match the reply by its run ID. On failure they close and reopen the port and retry, raising
 * DeviceRemoved when they give up. Path must be set before the first transfer, and LookForDevices
 * supplies candidate paths by vendor and optional product ID.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TALTEDEX.Interface
{
    class UsbParaInterface : iParaInterface
    {
        /// <summary>
        /// Command byte placed at report offset 2.
        /// </summary>
        private enum PARA_CMD : byte
        {
            READ_PARAMETER_DATA = 6,
            WRITE_PARAMETER_DATA = 7,
        }

        /// <summary>
        /// Sent and received as three little-endian UInt16 values at report offsets 3 to 8, written
        /// field by field with BinaryWriter; it is a class so the report routines can update it in
        /// place for the caller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 6)]
        private class Parameter_InfoHeader
        {
            public UInt16 ParaID;
            public UInt16 SubID;
            public UInt16 Count;
        }


        /// <summary>
        /// Sequence byte placed at report offset 1 and expected back at the same offset in the
        /// reply; it starts at this value and wraps from 255 to 0 as it is incremented.
        /// </summary>
        private byte runID = 0x55;

        private USB_hid Usb;
        public string Path;
        /// <summary>
        /// Held by every transfer routine, so the shared handle, isOpen and runID are used by one
        /// transfer at a time; the two report routines rely on their callers holding it.
        /// </summary>
        private object syncObject;
        private bool isOpen;

        /// <summary>
        /// Only passed along in the DeviceRemoved event data.
        /// </summary>
        public Device Device;

        /// <summary>
        /// Data bytes per report: 65 bytes minus the leading zero byte, the run ID, the command and
        /// the 6-byte header.
        /// </summary>
        private const Int32 USB_DATA_SIZE = 56;

        public UsbParaInterface()
        {
            Usb = new USB_hid();
            this.syncObject = new Object();
        }

        #region Properties


        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;

        public string Address
        {
            get
            {
                return "USB";
            }
        }

        public string DeviceName
        {
            get
            {
                return "USB";
            }
        }

        #endregion

        #region USB Communication
        /// <summary>
        /// Returns true at once if the port is already open; otherwise it opens Path and counts any
        /// nonzero result from CT_CreateFile as success.
        /// </summary>
        private bool OpenPort()
        {
            if (isOpen == true)
                return true;
            if (Usb.CT_CreateFile(Path) != 0)
            {
                isOpen = true;
            }
            return isOpen;
        }

        /// <summary>
        /// Clears isOpen even when the port was not open, so the next OpenPort always calls
        /// CT_CreateFile again.
        /// </summary>
        private void ClosePort()
        {
            if (isOpen == true)
                Usb.CT_CloseHandle();
            isOpen = false;
        }

        /// <summary>
        /// Sends one write report and waits for the device to echo runID. data must hold at least
        /// 56 bytes, since exactly that many are copied into the report; a shorter array throws
        /// ArgumentException before the try block and is not retried.
        /// </summary>
        private Boolean USB_ReportSchreiben(byte CMD, ref Parameter_InfoHeader header, ref byte[] data)
        {
            // Up to 10 retries after the first attempt, so at most 11 sends, and each retry needs
            // the port to reopen first.
            Int32 tries = 10;

            while (true)
            {
                // Rebuilt on each attempt with the current runID, which changes only after a
                // success, so a retry resends the same ID.
                byte[] sendeBuffer = new byte[65];
                byte[] empfangsBuffer;

                using (MemoryStream stream = new MemoryStream(sendeBuffer))
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write((byte)0x00);
                    writer.Write(this.runID);
                    writer.Write(CMD);
                    writer.Write(header.ParaID);
                    writer.Write(header.SubID);
                    writer.Write(header.Count);
                    writer.Write(data, 0, USB_DATA_SIZE);
                }


                try
                {
                    if (Usb.CT_WriteFile(sendeBuffer, 65) != 0)
                    {
                        // Up to 10 replies are read per attempt, and replies carrying any other
                        // run ID are discarded.
                        byte count = 10;
                        do
                        {
                            empfangsBuffer = new byte[65];
                            if (!Usb.CT_ReadFile(empfangsBuffer, 65))
                            {
                                throw new Exception();
                            }
                            count--;
                        } while ((empfangsBuffer[1] != this.runID) && count > 0);

                        // Ten reads without a matching ID count as a failed attempt.
                        if (empfangsBuffer[1] != this.runID)
                        {
                            throw new Exception();
                        }

                        // Advancing the ID only after a matched reply keeps every retry of this
                        // report under the same ID.
                        this.runID++;
                        return true;
                    }
                    throw new Exception();
                }
                catch
                {
                    // Any failure, whether in the write, the read or the ID match, closes and
                    // reopens the port before retrying; if reopening fails or the retries are
                    // spent, DeviceRemoved is raised and false is returned.
                    this.ClosePort();
                    if (this.OpenPort() && tries > 0)
                        tries--;
                    else
                    {
                        // Raised on the calling thread while the caller still holds syncObject.
                        if (DeviceRemoved != null)
                            DeviceRemoved(this, new DeviceEventArg(this.Device));
                        return false;
                    }
                }
            }

        }


        /// <summary>
        /// Sends one read report and, on a matched reply, overwrites header and data with the
        /// reply's header and its 56 data bytes.
        /// </summary>
        private Boolean USB_ReportLesen(byte CMD, ref Parameter_InfoHeader header, ref byte[] data)
        {
            Int32 tries = 10;
            // The ID is taken and advanced before sending, so every retry of this request carries
            // thisrunID, and the next request uses a new ID even when this one fails.
            byte thisrunID = this.runID;
            this.runID++;
            // Shared across all retries: 10 reply reads in total for this request, not 10 per
            // attempt; once they are used up, each retry reads one reply.
            Int32 tries_rec = 10;

            // Built once outside the loop because the report is identical for every retry.
            byte[] sendeBuffer = new byte[65];
            byte[] empfangsBuffer = new byte[65];


            using (MemoryStream stream = new MemoryStream(sendeBuffer))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)0x00);
                writer.Write(thisrunID);
                writer.Write(CMD);
                writer.Write(header.ParaID);
                writer.Write(header.SubID);
                writer.Write(header.Count);
                writer.Write(data, 0, USB_DATA_SIZE);
            }




            while (true)
            {
                try
                {
                    if (Usb.CT_WriteFile(sendeBuffer, 65) != 0)
                    {
                        do
                        {
                            empfangsBuffer = new byte[65];
                            if (!Usb.CT_ReadFile(empfangsBuffer, 65))
                            {
                                throw new Exception();
                            }
                            tries_rec--;
                        } while (empfangsBuffer[1] != thisrunID && tries_rec > 0);
                        if (empfangsBuffer[1] != thisrunID)
                        {
                            throw new Exception();
                        }
                        // The reply layout mirrors the request: offsets 0 to 2 are skipped, then
                        // come the header and 56 data bytes, so data comes back as a new 56-byte
                        // array.
                        using (MemoryStream stream = new MemoryStream(empfangsBuffer))
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            reader.ReadByte();  //Dummy
                            reader.ReadByte();  //Dummy
                            reader.ReadByte();  //Dummy
                            // The caller reads the device's answer through these fields; Count is
                            // the number of values the device returned.
                            header.ParaID = reader.ReadUInt16();
                            header.SubID = reader.ReadUInt16();
                            header.Count = reader.ReadUInt16();
                            data = new byte[USB_DATA_SIZE];
                            data = reader.ReadBytes(USB_DATA_SIZE);
                        }

                        return true;
                    }
                    throw new Exception();
                }
                catch
                {
                    ClosePort();
                    if (OpenPort() && tries > 0)
                    {
                        tries--;
                        // Waits 10 ms after reopening before the next attempt.
                        Thread.Sleep(10);
                    }
                    else
                    {
                        if (DeviceRemoved != null)
                            DeviceRemoved(this, new DeviceEventArg(this.Device));
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Reads all AnzahlWerte values of a numeric parameter in as many reports as the device
        /// needs, each time asking for all remaining values starting at SubID j.
        /// </summary>
        private void USB_ParameterLesen(Parameter p)
        {
            lock (this.syncObject)
            {
                if (OpenPort())
                {
                    UInt16 j = 0;
                    int DataPos = 0;

                    // Zero-filled, so values the device never returns stay zero when parsed.
                    byte[] data = new byte[p.AnzahlWerte * Parameter.DataTypeSize(p.DataType)];
                    while (j < p.AnzahlWerte)
                    {
                        Parameter_InfoHeader header = new Parameter_InfoHeader();
                        byte[] buffer = new byte[USB_DATA_SIZE];

                        header.ParaID = p.ParaID;
                        header.Count = (ushort)(p.AnzahlWerte - j);    /* Anzahl zu lesender Parameterwerte */
                        header.SubID = j;  /* Start SubID der zu ueberschreibenden Werte */

                        if (USB_ReportLesen((byte)PARA_CMD.READ_PARAMETER_DATA, ref header, ref buffer))
                        {
                            // A count of 0xffff or 0 ends the loop, but the values gathered so far
                            // are still parsed and ParameterRead is still raised.
                            if ((header.Count == 0xffff) || (header.Count == 0))
                                break;
                            // The copy is limited to the values still missing. For example, with
                            // AnzahlWerte 20 and 4-byte values, a first reply with Count 14 copies
                            // 56 bytes, making j 14 and DataPos 56. The second request then asks
                            // for 6 values from SubID 14, and a reply with Count 6 copies 24 bytes
                            // and ends the loop.
                            int count = header.Count;
                            if (count > p.AnzahlWerte)
                                count = p.AnzahlWerte;
                            if (count > p.AnzahlWerte - j)
                                count = p.AnzahlWerte - j;
                            if (count <= 0)
                                break;

                            int len = count * Parameter.DataTypeSize(p.DataType);

                            Array.Copy(buffer, 0, data, DataPos, len);
                            // j and DataPos advance by the reply's count, not by the clamped
                            // count.
                            j += header.Count;
                            DataPos += header.Count * Parameter.DataTypeSize(p.DataType);
                        }
                        else
                        {
                            // A failed report ends the read without parsing and without raising
                            // ParameterRead.
                            return;
                        }
                    }

                    using (MemoryStream memStream = new MemoryStream(data, 0, data.Length))
                    using (BinaryReader reader = new BinaryReader(memStream))
                    {
                        switch (p.DatenTyp)
                        {
                            default:
                                // The whole buffer is parsed from SubID 0 for SubIDCount values.
                                p.UpdateParameterFromStream(reader, 0, p.SubIDCount);
                                break;
                        }
                    }

                    if (ParameterRead != null)
                        ParameterRead(this, new ParameterEventArg(p));
                }
            }
        }

        /// <summary>
        /// Reads one value at SubID. Returns true only when the device answers with a count other
        /// than 0 and 0xffff; it raises no ParameterRead event.
        /// </summary>
        private bool USB_ParameterLesen(Parameter p, ushort SubID)
        {
            lock (this.syncObject)
            {
                if (OpenPort())
                {


                    Parameter_InfoHeader header = new Parameter_InfoHeader();
                    byte[] buffer = new byte[USB_DATA_SIZE];

                    header.ParaID = p.ParaID;
                    header.Count = 1;
                    header.SubID = SubID; 

                    if (USB_ReportLesen((byte)PARA_CMD.READ_PARAMETER_DATA, ref header, ref buffer))
                    {
                        /* FEHLER2 */
                        if (header.Count == 0xffff)
                            return false;
                        /* nur gueltige Pakete verwenden */
                        if (header.Count > 0)
                        {
                            using (MemoryStream memStream = new MemoryStream(buffer))
                            using (BinaryReader reader = new BinaryReader(memStream))
                            {

                                // The value starts at byte 0 of the reply data and is stored at
                                // SubID.
                                p.UpdateParameterFromStream(reader, SubID, 1);

                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads each string SubID in turn. The lock is taken once per SubID, so other transfers
        /// can run between them, and ParameterRead is raised once per SubID.
        /// </summary>
        private void USB_StringParameterLesen(Parameter p)
        {
            for (int I = 0; I < p.SubIDCount; I++)
            {
                this.USB_StringParameterLesen(p, (ushort)I);
            }

        }


        /// <summary>
        /// Reads one string into a zero-filled 256-byte buffer, requesting bytes from address
        /// SubID*256 upward until a reply carries fewer than 56 bytes.
        /// </summary>
        private void USB_StringParameterLesen(Parameter p, UInt16 SubID)
        {
            lock (this.syncObject)
            {
                if (OpenPort())
                {
                    int j = 0;

                    Parameter_InfoHeader header = new Parameter_InfoHeader();
                    byte[] buffer = new byte[USB_DATA_SIZE];
                    byte[] data = new byte[256];


                    header.ParaID = p.ParaID;
                    // Only the first request asks for 254; because header is reused, each later
                    // request repeats the count the previous reply returned.
                    header.Count = 254;
                    header.SubID = (ushort)(SubID * 256);

                    using (MemoryStream memStream = new MemoryStream(data, 0, 256, true, true))
                    {
                        do
                        {
                            // The start offset is the bytes received so far, so the next request
                            // continues where the previous bytes ended.
                            header.SubID = (UInt16)(SubID * 256 + j);/* Start SubID der zu ueberschreibenden Werte */
                            if (!USB_ReportLesen((byte)PARA_CMD.READ_PARAMETER_DATA, ref header, ref buffer))
                            {
                                return;
                            }

                            // Example: a 70-byte string gives a first reply of 56 bytes (j becomes
                            // 56 and the loop continues) and a second reply of 14 bytes (j becomes
                            // 70); since 14 is under 56, the loop stops.
                            Int32 AnzahlWerte = header.Count;
                            if (AnzahlWerte > 0)
                            {
                                for (int i = 0; i < AnzahlWerte; i++)
                                {
                                    memStream.WriteByte(buffer[i]);
                                }
                                j += AnzahlWerte;
                            }
                        }
                        while (header.Count >= USB_DATA_SIZE);
                    }

                    // The 256 bytes are parsed as a single value at SubID, and the bytes after the
                    // received data are zero.
                    using (MemoryStream memStream = new MemoryStream(data))
                    using (BinaryReader reader = new BinaryReader(memStream))
                    {
                        p.UpdateParameterFromStream(reader, SubID, 1);
                    }

                    // Not raised when a report fails, because the method returns earlier.
                    if (ParameterRead != null)
                        ParameterRead(this, new ParameterEventArg(p));
                }
            }
        }

        /// <summary>
        /// Writes all values of a numeric parameter given as strings, ValuesPerTransfer values per
        /// report, and raises ParameterWritten only if every report succeeds.
        /// </summary>
        private bool USB_ParameterSchreiben(Parameter p, string[] Value)
        {

            lock (this.syncObject)
            {
                Boolean ret = true;
                if (OpenPort())
                {

                    // Example for 4-byte values: 56/4 gives 14 values and 56 bytes per report, and
                    // AnzahlWerte 20 gives 20/14 = 1 with remainder 6, so 2 reports.
                    Int32 ValuesPerTransfer = (USB_DATA_SIZE / Parameter.DataTypeSize(p.DataType));
                    Int32 Length = ValuesPerTransfer * Parameter.DataTypeSize(p.DataType);
                    Int32 TransferCount = p.AnzahlWerte / ValuesPerTransfer;

                    if ((p.AnzahlWerte % ValuesPerTransfer) != 0)
                        TransferCount++;
                    byte[] buffer = Generic.GetValueData(p, Value);

                    // The stream is fixed at TransferCount*Length zero bytes, so the converted
                    // values must fit in it; a short last block is sent padded with zeros.
                    using (MemoryStream memStream = new MemoryStream(new byte[(TransferCount * Length)], 0, TransferCount * Length))
                    {
                        memStream.Write(buffer, 0, buffer.Length);
                        memStream.Seek(0, SeekOrigin.Begin);
                        for (int j = 0; j < TransferCount; j++)
                        {
                            // Every reader wraps the same stream, so each one continues where the
                            // previous read stopped.
                            BinaryReader reader = new BinaryReader(memStream);
                            Parameter_InfoHeader header = new Parameter_InfoHeader();
                            header.ParaID = p.ParaID;
                            // In the example above, the counts are 14 then 6 and the start SubIDs
                            // are 0 then 14.
                            header.Count = (UInt16)Math.Min(ValuesPerTransfer, p.SubIDCount - j * ValuesPerTransfer); /* Anzahl zu schreibender Parameterwerte in USB_MESS_DATA */
                            header.SubID = (UInt16)(j * ValuesPerTransfer); /* Start SubID der zu ueberschreibenden Werte */

                            byte[] buf = reader.ReadBytes(Length);

                            if (!USB_ReportSchreiben((byte)PARA_CMD.WRITE_PARAMETER_DATA, ref header, ref buf))
                            {
                                ret = false;
                                return ret;
                            }
                        }
                    }
                }
                else
                    return false;
                if (ParameterWritten != null)
                    ParameterWritten(this, new ParameterEventArg(p));

                return ret;

            }
        }

        /// <summary>
        /// Writes a single numeric value at SubId in one report and raises ParameterWritten on
        /// success.
        /// </summary>
        private bool USB_ParameterSchreiben(Parameter p, UInt16 SubId, String Value)
        {
            lock (this.syncObject)
            {
                Boolean ret = true;
                if (OpenPort())
                {
                    Int32 ValuesPerTransfer = (USB_DATA_SIZE / Parameter.DataTypeSize(p.DataType));
                    Int32 Length = ValuesPerTransfer * Parameter.DataTypeSize(p.DataType);
                    Int32 TransferCount = 1;
                    // The converted value sits at the start of a zero-filled block of Length
                    // bytes.
                    byte[] buffer = Generic.GetValueData(p, Value);

                    using (MemoryStream memStream = new MemoryStream(new byte[(TransferCount * Length)], 0, TransferCount * Length))
                    {
                        memStream.Write(buffer, 0, buffer.Length);
                        memStream.Seek(0, SeekOrigin.Begin);
                        for (int j = 0; j < TransferCount; j++)
                        {
                            BinaryReader reader = new BinaryReader(memStream);
                            Parameter_InfoHeader header = new Parameter_InfoHeader();
                            header.ParaID = p.ParaID;
                            header.Count = 1; /* Anzahl zu schreibender Parameterwerte in USB_MESS_DATA */
                            header.SubID = SubId;/* In diesem Fall ist SubID schon korrekt Start SubID der zu ueberschreibenden Werte */

                            byte[] buf = reader.ReadBytes(Length);
                            if (!USB_ReportSchreiben((byte)PARA_CMD.WRITE_PARAMETER_DATA, ref header, ref buf))
                            {
                                ret = false;
                                return ret;
                            }
                        }
                    }
                }
                else
                    return false;
                if (ParameterWritten != null)
                    ParameterWritten(this, new ParameterEventArg(p));

                return ret;

            }
        }

        /// <summary>
        /// Writes one string of at most 55 characters in a single report at address SubId*256, the
        /// same address the string read starts from; it raises no ParameterWritten.
        /// </summary>
        private bool USB_StringParameterSchreiben(Parameter p, UInt16 SubId, String val)
        {
            lock (this.syncObject)
            {
                Boolean ret = true;
                if (OpenPort())
                {
                    if (val.Length > USB_DATA_SIZE - 1)
                        val = val.Substring(0, USB_DATA_SIZE - 1);

                    // BinaryWriter.Write(string) puts a length prefix before the UTF-8 bytes; for
                    // up to 55 ASCII characters that prefix is one byte, which the +1 counts. With
                    // the truncation above, TransferCount is always 1.
                    Int32 Length = val.Length + 1;

                    Int32 ValuesPerTransfer = USB_DATA_SIZE;
                    Int32 LengthInTransfer = ValuesPerTransfer;

                    Int32 TransferCount = Length / ValuesPerTransfer;
                    if ((Length % ValuesPerTransfer) != 0)
                        TransferCount++;

                    byte[] buf = new byte[TransferCount * LengthInTransfer];
                    using (MemoryStream memStream = new MemoryStream(buf, 0, buf.Length))
                    {
                        BinaryWriter writer = new BinaryWriter(memStream);
                        try
                        {
                            // Example: "abc" is stored as 3, 'a', 'b', 'c' followed by zeros. If
                            // multi-byte characters push the encoded string past the buffer, the
                            // fixed-size stream throws NotSupportedException and the method
                            // returns false.
                            writer.Write(val);
                            writer.Flush();
                            memStream.Seek(0, SeekOrigin.Begin);
                        }
                        catch (NotSupportedException)
                        {
                            return false;
                        }

                        for (int j = 0; j < 1; j++)
                        {
                            Parameter_InfoHeader header = new Parameter_InfoHeader();
                            BinaryReader Reader = new BinaryReader(memStream);

                            header.ParaID = p.ParaID;
                            header.Count = 1;
                            header.SubID = (UInt16)(SubId * 256);
                            byte[] bufSend = new byte[USB_DATA_SIZE];

                            Array.Copy(buf, j * LengthInTransfer, bufSend, 0, LengthInTransfer);
                            if (!USB_ReportSchreiben((byte)PARA_CMD.WRITE_PARAMETER_DATA, ref header, ref bufSend))
                            {
                                ret = false;
                            }
                        }
                    }
                }
                else
                    return false;
                return ret;
            }
        }

        /// <summary>
        /// Writes one value of type T at SubID in one report; the bytes come from
        /// Generic.WriteDataToStream into a zero-filled 56-byte block. It raises no
        /// ParameterWritten.
        /// </summary>
        private Boolean USB_ParameterSchreiben<T>(Parameter p, UInt16 SubID, T val)
        {
            lock (this.syncObject)
            {
                Boolean ret = true;
                if (OpenPort())
                {
                    byte[] data = new byte[USB_DATA_SIZE];
                    Parameter_InfoHeader header = new Parameter_InfoHeader();
                    using (MemoryStream memStream = new MemoryStream(data, 0, USB_DATA_SIZE))
                    {

                        BinaryWriter writer = new BinaryWriter(memStream);
                        Generic.WriteDataToStream(p, val, writer);
                        writer.Flush();

                        header.ParaID = p.ParaID;
                        header.Count = 1; /* Anzahl zu schreibender Parameterwerte in USB_MESS_DATA */
                        header.SubID = SubID;/* In diesem Fall ist SubID schon korrekt Start SubID der zu ueberschreibenden Werte */

                        if (!USB_ReportSchreiben((byte)PARA_CMD.WRITE_PARAMETER_DATA, ref header, ref data))
                        {
                            ret = false;
                            return ret;
                        }

                    }
                }
                else
                    return false;
                return ret;

            }
        }

        /// <summary>
        /// Writes at most AnzahlWerte values from vals, packed into whole reports. The last report
        /// claims only the values left, with zero padding after the last value.
        /// </summary>
        private Boolean USB_ParameterSchreiben<T>(Parameter p, T[] vals)
        {
            lock (this.syncObject)
            {
                Boolean ret = true;
                if (OpenPort())
                {
                    // Example: 30 two-byte values with AnzahlWerte 40 give valCount 30 and 28
                    // values per report, so 2 reports with counts 28 and 2 at SubIDs 0 and 28.
                    int valCount = vals.Length < p.AnzahlWerte ? vals.Length : p.AnzahlWerte;

                    Int32 ValuesPerTransfer = (USB_DATA_SIZE / Parameter.DataTypeSize(p.DataType));
                    Int32 Length = ValuesPerTransfer * Parameter.DataTypeSize(p.DataType);
                    Int32 TransferCount = valCount / ValuesPerTransfer;

                    if ((valCount % ValuesPerTransfer) != 0)
                        TransferCount++;

                    byte[] buffer = new byte[TransferCount * Length];

                    using (MemoryStream memStream = new MemoryStream(buffer, 0, buffer.Length))
                    {
                        BinaryWriter writer = new BinaryWriter(memStream);

                        // All values are serialized once into buffer, and each report then takes
                        // its slice by Array.Copy.
                        for (int i = 0; i < valCount; i++)
                        {
                            Generic.WriteDataToStream(p, vals[i], writer);
                        }

                        writer.Flush();

                        for (int j = 0; j < TransferCount; j++)
                        {
                            Parameter_InfoHeader header = new Parameter_InfoHeader();
                            BinaryReader reader = new BinaryReader(memStream);
                            header.ParaID = p.ParaID;
                            header.Count = (UInt16)Math.Min(ValuesPerTransfer, valCount - j * ValuesPerTransfer); /* Anzahl zu schreibender Parameterwerte in USB_MESS_DATA */
                            header.SubID = (UInt16)(j * ValuesPerTransfer); /* Start SubID der zu ueberschreibenden Werte */

                            byte[] data = new byte[USB_DATA_SIZE];
                            Array.Copy(buffer, j * Length, data, 0, Length);

                            if (!USB_ReportSchreiben((byte)PARA_CMD.WRITE_PARAMETER_DATA, ref header, ref data))
                            {
                                ret = false;
                                return ret;
                            }
                        }
                    }
                }
                else
                    return false;
                // No ParameterWritten event is raised on this path.
                return ret;

            }
        }


        #endregion

        #region Interface Methods

        /// <summary>
        /// After a failed read, the returned array holds whatever p held before.
        /// </summary>
        public string[] ReadFromDevice(Parameter p)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                this.USB_StringParameterLesen(p);
            }
            else
            {
                USB_ParameterLesen(p);
            }
            return p.Values;
        }
        /// <summary>
        /// For numeric types the result of the single read is discarded; the returned string is
        /// p.Values[SubID] either way.
        /// </summary>
        public string ReadFromDevice(Parameter p, ushort SubID)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                this.USB_StringParameterLesen(p, SubID);
            }
            else
            {
                USB_ParameterLesen(p, SubID);
            }
            return p.Values[SubID];

        }
        public T ReadFromDevice<T>(Parameter p, ushort SubID)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                this.USB_StringParameterLesen(p, SubID);
            }
            else
            {
                USB_ParameterLesen(p, SubID);
            }
            // The stored value must be of type T, or the cast throws InvalidCastException.
            return (T)p._Data[SubID];
        }
        public T[] ReadFromDevice<T>(Parameter p)
        {

            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                this.USB_StringParameterLesen(p);
            }
            else
            {
                USB_ParameterLesen(p);
            }

            // Sized by AnzahlWerte and filled from p._Data after the read.
            T[] ret = new T[p.AnzahlWerte];

            for (UInt16 i = 0; i < p.AnzahlWerte; i++)
            {
                ret[i] = (T)p._Data[i];
            }
            return ret;
        }

        public bool ReadFromDeviceBurst(List<Parameter> list)
        {
            return false;
        }

        public bool ReadParameterListBurst(ref Dictionary<ushort, Parameter> list, uint ParameterCount, ushort actual_access_level)
        {
            return false;
        }

        public bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            return false;
        }

        public bool ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            return false;
        }

        public bool ReadFromDeviceBackground(Parameter p)
        {
            return false;
        }

        /// <summary>
        /// Strings are written one SubID per element; this branch returns false when one of them
        /// fails.
        /// </summary>
        public bool WriteToDevice(Parameter p, string[] values)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                Int32 index = 0;
                Boolean ret = true;
                // &= does not short-circuit, so every element is still sent after a failure; the
                // elements go to SubIDs 0, 1, 2 and so on, in order.
                foreach (string val in values)
                {
                    ret &= USB_StringParameterSchreiben(p, (UInt16)(index++), val);
                }
                return ret;
            }
            // Numeric values go out in one multi-report write that raises ParameterWritten on
            // success.
            return USB_ParameterSchreiben(p, values);

        }
        public bool WriteToDevice(Parameter p, ushort SubID, String value)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                return USB_StringParameterSchreiben(p, SubID, value);
            }
            // Overload resolution picks the non-generic string overload here, which converts the
            // text with Generic.GetValueData.
            return USB_ParameterSchreiben(p, SubID, value);
        }

        /// <summary>
        /// There is no string check here, so string arrays go through the generic writer rather
        /// than the per-SubID string writer.
        /// </summary>
        public bool WriteToDevice<T>(Parameter p, T[] values) { return USB_ParameterSchreiben(p, values); }
        public bool WriteToDevice<T>(Parameter p, ushort SubID, T value)
        {

            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                // as string yields null when T is not string.
                return USB_StringParameterSchreiben(p, SubID, value as string);
            }
            // Inside this generic method the call binds to USB_ParameterSchreiben<T>, not to the
            // string overload.
            return USB_ParameterSchreiben(p, SubID, value);
        }

        #endregion


        /// <summary>
        /// Lists the device paths of HID interfaces whose path contains the vendor ID and, unless
        /// ProductID is -1, whose attributes report that product ID. Each candidate is opened and
        /// closed once during the scan.
        /// </summary>
        internal static List<string> LookForDevices(UInt16 VendorID, Int16 ProductID)
        {
            List<String> pfadDeviceVerlauf = new List<String>();
            USB_hid usb = new USB_hid();

            Int32 result = -1;
            int pathIndex = 0;

            // When Debug has only one listener, this adds a listener that appends debug output to
            // USBlog.txt in a per-day folder under the local application data path, with AutoFlush
            // on.
            if (System.Diagnostics.Debug.Listeners.Count == 1)
            {

                string FilePath = Application.LocalUserAppDataPath + "\\" + DateTime.Today.ToString("yyyy_MM_dd");
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }
                // Wieso auch immer Problem mit Datumsformat aus Dateisystem
                System.Globalization.CultureInfo Ci = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("nl-NL");
                FilePath += @"\USBlog.txt";
                System.Threading.Thread.CurrentThread.CurrentCulture = Ci;

                System.Diagnostics.TextWriterTraceListener MyListener = new System.Diagnostics.TextWriterTraceListener(new System.IO.FileStream(FilePath, FileMode.Append));
                System.Diagnostics.Debug.Listeners.Add(MyListener);
                System.Diagnostics.Debug.AutoFlush = true;
            }


            usb.CT_HidGuid();
            usb.CT_SetupDiGetClassDevs();

            // Enumeration stops when CT_SetupDiEnumDeviceInterfaces returns 0 for the next index.
            while (result != 0)
            {

                result = usb.CT_SetupDiEnumDeviceInterfaces(pathIndex);

                int deviceinterfacedetailsdatasize = 0;
                int actualdeviceinterfacedetailsdatasize = 0;

                // The first call passes size 0 and reports back a size, which the second call then
                // passes.
                usb.CT_SetupDiGetDeviceInterfaceDetail(ref actualdeviceinterfacedetailsdatasize, deviceinterfacedetailsdatasize);
                deviceinterfacedetailsdatasize = actualdeviceinterfacedetailsdatasize;
                usb.CT_SetupDiGetDeviceInterfaceDetailx(ref actualdeviceinterfacedetailsdatasize, deviceinterfacedetailsdatasize);

                // Abfrage, ob SetupDiGetDeviceInterfaceDetail() erfolgreich war
                if ((usb.DevicePathName != "") & (result == 1))
                {
                    // The handle is opened only to read the attributes and is closed again below.
                    usb.CT_CreateFile(usb.DevicePathName);
                    usb.CT_HidD_GetAttributes(usb.HidHandle);

                    int myPreparedData = 0;
                    usb.CT_HidD_GetPreparsedData(usb.HidHandle, ref myPreparedData);
                    usb.CT_HidD_FreePreparsedData(myPreparedData);
                    usb.CT_CloseHandle();

                    bool found = true;

                    // VendorID is formatted as four lowercase hex digits, so 0x0ABC becomes
                    // "vid_0abc".
                    if (!usb.DevicePathName.Contains("vid_" + VendorID.ToString("x4")))
                        found = false;
                    // A ProductID of -1 accepts any product.
                    if ((ProductID != -1) && (usb.myHIDD_ATTRIBUTES.ProductID != ProductID))
                        found = false;

                    if (found)
                    {
                        pfadDeviceVerlauf.Add(usb.DevicePathName);
                    }
                }
                pathIndex++;
            }
            return pfadDeviceVerlauf;
        }

    }
}
