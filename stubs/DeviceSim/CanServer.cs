// Device stand-in, CAN side: one CAN node on the UDP bridge of the PCAN-Basic stand-in
// (stubs/PCANBasic). It answers the CAN parameter telegrams of CANParaInterface from the device
// model, announces itself on the broadcast id every second and logs frame 0x201 (error reset).
// Its list leaves out 307 and 1038: this node clears its error memory on frame 0x201 [0x07].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceSim
{
    public class CanServer : IDisposable
    {
        private const byte READ = 0x01, WRITE = 0x02, LIST = 0x03, DATA = 0x10, ANSWER = 0x80, ERROR = 0xFF;
        private const byte INVALID_DATA = 0xE1, INVALID_STARTADR = 0xE2, INVALID_DATALENGTH = 0xE3;
        public const byte Version = 1;
        private static readonly ushort[] NotOnCan = { 307, 1038 };

        private readonly DeviceModel model;
        private readonly Socket socket;
        private readonly Dictionary<EndPoint, DateTime> bus = new Dictionary<EndPoint, DateTime>();
        public readonly ushort Address;
        public readonly ushort BroadcastId;
        public int ErrorResets;
        private volatile bool stopped;

        // the write telegram being received
        private ushort writeParaID, writeSubID;
        private byte[] writeBuffer;
        private int writePosition;
        private byte writeSubnumber;

        public CanServer(DeviceModel model, IPEndPoint bridge, ushort address, ushort broadcastId)
        {
            this.model = model;
            Address = address;
            BroadcastId = broadcastId;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(bridge);
            new Thread(Receive) { IsBackground = true, Name = "CAN bridge" }.Start();
            new Thread(Announce) { IsBackground = true, Name = "CAN announce" }.Start();
            Console.WriteLine("CAN node 0x{0:X3} on the bridge udp {1}, announcing on 0x{2:X3}", Address, socket.LocalEndPoint, BroadcastId);
        }

        public int Port { get { return ((IPEndPoint)socket.LocalEndPoint).Port; } }

        public void Dispose()
        {
            stopped = true;
            socket.Close();
        }

        private void Announce()
        {
            while (!stopped)
            {
                Send(BroadcastId, new byte[] { Version, (byte)Address, (byte)(Address >> 8) });
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Frames go to every channel heard from in the last 5 seconds.
        /// </summary>
        private void Send(uint id, byte[] data)
        {
            byte[] datagram = new byte[14];
            BitConverter.GetBytes(id).CopyTo(datagram, 0);
            datagram[5] = (byte)data.Length;
            data.CopyTo(datagram, 6);
            lock (bus)
            {
                foreach (KeyValuePair<EndPoint, DateTime> member in bus.ToList())
                {
                    if ((DateTime.Now - member.Value).TotalSeconds > 5)
                        bus.Remove(member.Key);
                    else
                    {
                        try
                        {
                            socket.SendTo(datagram, member.Key);
                        }
                        catch (Exception)
                        {
                            // the bridge is closed, or the channel is gone
                        }
                    }
                }
            }
        }

        private void Receive()
        {
            byte[] datagram = new byte[64];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = socket.ReceiveFrom(datagram, ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                lock (bus)
                    bus[from] = DateTime.Now;
                if (n != 14)
                    continue;
                uint id = BitConverter.ToUInt32(datagram, 0);
                int len = Math.Min((int)datagram[5], 8);
                byte[] data = new byte[8];
                Array.Copy(datagram, 6, data, 0, 8);
                if (id == 0x201)
                {
                    Console.WriteLine("CAN 0x201 error reset [{0}]", BitConverter.ToString(data, 0, len));
                    if (len >= 1 && data[0] == 0x07)
                        Interlocked.Increment(ref ErrorResets);
                }
                else if (id == Address && len >= 2)
                {
                    lock (model.Sync)
                    {
                        try
                        {
                            Handle(data, len);
                        }
                        catch (Exception e)
                        {
                            writeBuffer = null;
                            DeviceError error = e as DeviceError;
                            bool unknown = error != null && (error.Code == DeviceError.ParaIdNotFound || error.Code == DeviceError.SubIdNotFound);
                            Error(unknown ? INVALID_STARTADR : INVALID_DATA, BitConverter.ToUInt16(data, 1), BitConverter.ToUInt16(data, 3));
                        }
                    }
                }
            }
        }

        private void Handle(byte[] d, int len)
        {
            ushort para = BitConverter.ToUInt16(d, 1), sub = BitConverter.ToUInt16(d, 3), length = BitConverter.ToUInt16(d, 5);
            switch (d[0])
            {
                case READ:
                    if (len >= 7)
                        Read(para, sub, length);
                    break;
                case WRITE:
                    if (len < 7)
                        break;
                    writeParaID = para;
                    writeSubID = sub;
                    writeBuffer = new byte[length];
                    writePosition = 0;
                    writeSubnumber = 0;
                    if (length == 0)
                        Write();
                    break;
                case LIST:
                    using (MemoryStream ms = new MemoryStream())
                    {
                        foreach (Param p in model.Params.Values.Where(p => !NotOnCan.Contains(p.Id)))
                        {
                            byte[] record = model.InfoRecord(p);
                            ms.Write(record, 0, record.Length);
                        }
                        Answer(LIST, 0, 0, ms.ToArray());
                    }
                    break;
                case DATA:
                    if (writeBuffer == null)
                        break;
                    if (d[1] != writeSubnumber)
                    {
                        writeBuffer = null;
                        Error(INVALID_DATA, writeParaID, writeSubID);
                        break;
                    }
                    int n = Math.Min(len - 2, writeBuffer.Length - writePosition);
                    Array.Copy(d, 2, writeBuffer, writePosition, n);
                    writePosition += n;
                    writeSubnumber++;
                    if (writePosition == writeBuffer.Length)
                        Write();
                    break;
            }
        }

        private Param Get(ushort para)
        {
            if (NotOnCan.Contains(para))
                throw new DeviceError(DeviceError.ParaIdNotFound);
            return model.Get(para);
        }

        private void Read(ushort para, ushort sub, ushort length)
        {
            if (length == 0)
            {
                Answer(READ, para, sub, new byte[0]);
                return;
            }
            Param p = Get(para);
            byte[] data;
            ushort n = 1;
            if (p.IsString)
                data = DeviceModel.StringBytes(model.ReadString(para, sub));
            else
                data = model.ReadValues(para, sub, length / p.Size, length, out n);
            if (data.Length > length || (!p.IsString && (length % p.Size != 0 || n * p.Size != length)))
                Error(INVALID_DATALENGTH, para, sub);
            else
                Answer(READ, para, sub, data);
        }

        private void Write()
        {
            byte[] data = writeBuffer;
            writeBuffer = null;
            Param p = Get(writeParaID);
            if (p.IsString)
                model.WriteString(writeParaID, writeSubID, DeviceModel.ParseString(data, 0));
            else if (data.Length % p.Size != 0 || model.WriteValues(writeParaID, writeSubID, data, 0, data.Length / p.Size) * p.Size != data.Length)
            {
                Error(INVALID_DATALENGTH, writeParaID, writeSubID);
                return;
            }
            Answer(WRITE, writeParaID, writeSubID, new byte[0]);
        }

        private void Answer(byte cmd, ushort para, ushort sub, byte[] data)
        {
            byte[] header = new byte[7];
            header[0] = (byte)(cmd | ANSWER);
            BitConverter.GetBytes(para).CopyTo(header, 1);
            BitConverter.GetBytes(sub).CopyTo(header, 3);
            BitConverter.GetBytes((ushort)data.Length).CopyTo(header, 5);
            Send(Address, header);
            for (int pos = 0, subnumber = 0; pos < data.Length; pos += 6, subnumber++)
            {
                byte[] frame = new byte[Math.Min(6, data.Length - pos) + 2];
                frame[0] = DATA;
                frame[1] = (byte)subnumber;
                Array.Copy(data, pos, frame, 2, frame.Length - 2);
                Send(Address, frame);
                // about the pace of a 500 kbit/s bus, so that the channel's queue keeps up
                if (subnumber % 32 == 31)
                    Thread.Sleep(1);
            }
        }

        private void Error(byte number, ushort para, ushort sub)
        {
            byte[] frame = new byte[6];
            frame[0] = ERROR;
            frame[1] = number;
            BitConverter.GetBytes(para).CopyTo(frame, 2);
            BitConverter.GetBytes(sub).CopyTo(frame, 4);
            Send(Address, frame);
        }
    }
}
