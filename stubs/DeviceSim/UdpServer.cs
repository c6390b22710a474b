// Device stand-in: the device's UDP parameter server, as UDPParaTransferClass talks to it
// (layouts in the README), and its announcements to the Lab's listening port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceSim
{
    public class UdpServer : IDisposable
    {
        const byte Version = 1;
        const byte BroadcastSend = 1, BroadcastAnswer = 2, ReadRequest = 3, ReadAnswer = 4, WriteRequest = 5, WriteAnswer = 6,
            Error = 7, BurstRequest = 8, BurstAnswer = 9, MemoryRequest = 10, MemoryResponse = 11;
        // Error codes of UDPErrorException.UDPTransferErrors
        const ushort UnknownError = 1, ParaIdNotFound = 2, UnknownCommand = 4, WrongProtocolVersion = 11, AddressNotValid = 12, LengthSumNotCorrect = 13;
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        readonly DeviceModel dev;
        readonly UdpClient socket;
        readonly Timer announcer;
        public readonly int Port;
        /// <summary>Data bytes in one answer datagram; longer answers go out in fragments.</summary>
        public int FragmentSize = 1024;

        /// <summary>Answers on 127.0.0.1:port (0 = any free port); announces itself every second to 127.0.0.1:announcePort unless it is 0.</summary>
        public UdpServer(DeviceModel device, int port, int announcePort)
        {
            dev = device;
            socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)socket.Client.LocalEndPoint).Port;
            new Thread(Serve) { IsBackground = true, Name = "DeviceSim UDP" }.Start();
            if (announcePort != 0)
            {
                byte[] announce = new byte[] { Version, BroadcastSend, 0, 0, 0, 0, (byte)Port, (byte)(Port >> 8), 0 };
                IPEndPoint lab = new IPEndPoint(IPAddress.Loopback, announcePort);
                announcer = new Timer(_ => { try { socket.Send(announce, announce.Length, lab); } catch (Exception) { } }, null, 0, 1000);
            }
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = socket.Receive(ref client);
                    if (request.Length < 6) continue;
                    lock (dev.Sync)
                    {
                        foreach (byte[] answer in Answer(request))
                            socket.Send(answer, answer.Length, client);
                    }
                }
            }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }   // socket closed
        }

        IEnumerable<byte[]> Answer(byte[] request)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(request, 6, request.Length - 6), Latin1);
            ushort id = 0, sub = 0;
            try
            {
                if (request[0] != Version) return new[] { Packet(request, Error, 0, 0, 0, WrongProtocolVersion) };
                switch (request[1])
                {
                    case BroadcastSend:
                        return new[] { Packet(request, BroadcastAnswer, 0) };
                    case ReadRequest:
                        id = r.ReadUInt16(); sub = r.ReadUInt16();
                        return Read(request, id, sub, r.ReadUInt16());
                    case WriteRequest:
                        id = r.ReadUInt16(); sub = r.ReadUInt16();
                        ushort count = r.ReadUInt16(); r.ReadUInt16();
                        return new[] { Write(request, id, sub, count, r) };
                    case BurstRequest:
                        return new[] { Burst(request, r) };
                    case MemoryRequest:
                        return Memory(request, r);
                    default:
                        return new[] { Packet(request, Error, 0, 0, 0, UnknownCommand) };
                }
            }
            catch (EndOfStreamException)
            {
                return new[] { Packet(request, Error, 0, id, sub, UnknownError) };
            }
            catch (DeviceError e)
            {
                ushort code = e.Code == DeviceError.ParaIdNotFound ? ParaIdNotFound : e.Code == DeviceError.MemoryNotAllowed ? AddressNotValid : UnknownError;
                return new[] { Packet(request, Error, 0, id, sub, code) };
            }
        }

        /// <summary>READ_ANS fragments of whole values: [6] ParaID [8] first SubID [10] values in it [12] data length [14] data.</summary>
        IEnumerable<byte[]> Read(byte[] request, ushort id, ushort sub, ushort count)
        {
            Param p = dev.Get(id);
            List<byte[]> values = new List<byte[]>();
            for (int s = sub; s < sub + count; s++)
            {
                ushort n;
                values.Add(p.IsString ? DeviceModel.StringBytes(dev.ReadString(id, (ushort)s)) : dev.ReadValues(id, (ushort)s, 1, p.Size, out n));
            }
            List<byte[]> answers = new List<byte[]>();
            for (int first = 0; first < values.Count || answers.Count == 0;)
            {
                int n = 1;
                while (first + n < values.Count && values.Skip(first).Take(n + 1).Sum(v => v.Length) <= FragmentSize) n++;
                byte[] data = values.Skip(first).Take(n).SelectMany(v => v).ToArray();
                answers.Add(Packet(request, ReadAnswer, (byte)answers.Count, id, (ushort)(sub + first), (ushort)Math.Min(n, values.Count), (ushort)data.Length).Concat(data).ToArray());
                first += n;
            }
            return answers;
        }

        /// <summary>WRITE_ANS: [6] ParaID [8] SubID [10] values written [12] 0.</summary>
        byte[] Write(byte[] request, ushort id, ushort sub, ushort count, BinaryReader r)
        {
            ushort n = count;
            if (dev.Get(id).IsString)
                for (int s = sub; s < sub + count; s++) dev.WriteString(id, (ushort)s, r.ReadString());
            else
                n = dev.WriteValues(id, sub, request, 14, count);
            return Packet(request, WriteAnswer, 0, id, sub, n, 0);
        }

        /// <summary>BURST_ANS: [6] n [8] length [10] per parameter its ID and all its values; the length must be the one the client expects.</summary>
        byte[] Burst(byte[] request, BinaryReader r)
        {
            ushort n = r.ReadUInt16(), expected = r.ReadUInt16();
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            for (int i = 0; i < n; i++)
            {
                ushort id = r.ReadUInt16(), count;
                Param p = dev.Get(id);
                if (p.IsString) throw new DeviceError(DeviceError.ParaIdNotFound);
                w.Write(id);
                w.Write(dev.ReadValues(id, 0, p.SubIDs, p.SubIDs * p.Size, out count));
            }
            if (ms.Length != expected) return Packet(request, Error, 0, 0, 0, LengthSumNotCorrect);
            return Packet(request, BurstAnswer, 0, n, expected).Concat(ms.ToArray()).ToArray();
        }

        /// <summary>MEM_RESP fragments: [6] n [8] u32 total [12] area index [14] u32 offset in the area [18] data.</summary>
        IEnumerable<byte[]> Memory(byte[] request, BinaryReader r)
        {
            ushort n = r.ReadUInt16();
            uint total = r.ReadUInt32();
            List<byte[]> answers = new List<byte[]>();
            for (ushort area = 0; area < n; area++)
            {
                byte[] data = dev.ReadMemory(r.ReadUInt32(), (int)r.ReadUInt32());
                for (int offset = 0; offset < data.Length || offset == 0; offset += FragmentSize)
                {
                    byte[] head = Packet(request, MemoryResponse, (byte)answers.Count, n, (ushort)total, (ushort)(total >> 16), area, (ushort)offset, (ushort)(offset >> 16));
                    answers.Add(head.Concat(data.Skip(offset).Take(FragmentSize)).ToArray());
                }
            }
            return answers;
        }

        /// <summary>The answer header: the request's version and running id, the answer command, byte 5 the fragment number; then the fields.</summary>
        static byte[] Packet(byte[] request, byte command, byte fragment, params ushort[] fields)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(request[0]);
            w.Write(command);
            w.Write(request, 2, 3);
            w.Write(fragment);
            foreach (ushort f in fields) w.Write(f);
            return ms.ToArray();
        }

        public void Dispose()
        {
            if (announcer != null) announcer.Dispose();
            socket.Close();
        }
    }
}
