// Device stand-in: the device's TCP parameter server, as EthernetParaInterface talks to it
// (shared/notes/PROTOCOLS.md 2.1). Every answer goes out in one write, as the client reads it with one Read.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceSim
{
    class TcpServer : IDisposable
    {
        const uint Report = 0x55AAAFFE, ReportBurst = 0x56AAAFFF, BurstAnswer = 0x55AAAFFF, Command = 0x55AAAFFD, ListRecord = 0x56AAAFFD, ScopeRecord = 0x56AAAFFC;
        const int ReadCmd = 6, DataSize = 248;
        readonly DeviceModel dev;
        readonly TcpListener listener;
        readonly System.Collections.Generic.List<TcpClient> clients = new System.Collections.Generic.List<TcpClient>();
        public readonly int Port;

        public TcpServer(DeviceModel device, int port)
        {
            dev = device;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "DeviceSim TCP" }.Start();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    lock (clients) clients.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }   // listener stopped
        }

        void Serve(TcpClient c)
        {
            using (c)
            {
                try
                {
                    NetworkStream s = c.GetStream();
                    byte[] head;
                    while ((head = ReadExact(s, 4)) != null)
                    {
                        uint ident = BitConverter.ToUInt32(head, 0);
                        lock (dev.Sync)
                        {
                            if (ident == Report) Exchange(s);
                            else if (ident == ReportBurst) Burst(s);
                            else if (ident == Command) { byte[] rest = ReadExact(s, 5); if (rest[4] == 1) List(s); else Scope(s); }
                            else Drain(s, int.MaxValue);
                        }
                    }
                }
                catch (Exception) { }   // connection closed or broken request
            }
        }

        /// <summary>A single read or write: the answer has the request's header with Count = values or bytes done, 0xFFFF on error.</summary>
        void Exchange(NetworkStream s)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(ReadExact(s, 14)));
            int cmd = r.ReadInt32(), runId = r.ReadInt32();
            ushort id = r.ReadUInt16(), sub = r.ReadUInt16(), count = r.ReadUInt16();
            byte[] sent = cmd == ReadCmd ? new byte[0] : Drain(s, DataSize);   // the length of written data is in no header field
            byte[] data;
            count = dev.Exchange(cmd == ReadCmd, id, sub, count, DataSize, sent, 0, out data);
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(Report); w.Write(runId); w.Write(cmd); w.Write(id); w.Write(sub); w.Write(count); w.Write(data);
            s.Write(ms.ToArray(), 0, (int)ms.Length);
        }

        /// <summary>Burst read: the values of each (ID, first SubID, count) in request order; a string sub-value takes MaxValue bytes.</summary>
        void Burst(NetworkStream s)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(ReadExact(s, 10)));
            int runId = r.ReadInt32();
            ushort packet = r.ReadUInt16(), n = r.ReadUInt16(), expected = r.ReadUInt16();
            r = new BinaryReader(new MemoryStream(ReadExact(s, n * 6)));
            MemoryStream data = new MemoryStream();
            try
            {
                for (int i = 0; i < n; i++)
                {
                    ushort id = r.ReadUInt16(), first = r.ReadUInt16(), count = r.ReadUInt16();
                    Param p = dev.Get(id);
                    for (int sub = first; sub < first + count && p.IsString; sub++)
                    {
                        int width = int.Parse(p.Max);
                        byte[] field = new byte[width];
                        byte[] text = System.Text.Encoding.GetEncoding(28591).GetBytes(dev.ReadString(id, (ushort)sub));
                        field[0] = (byte)Math.Min(text.Length, width - 1);
                        Array.Copy(text, 0, field, 1, field[0]);
                        data.Write(field, 0, width);
                    }
                    if (!p.IsString)
                    {
                        ushort got;
                        byte[] values = dev.ReadValues(id, first, count, int.MaxValue, out got);
                        data.Write(values, 0, values.Length);
                    }
                }
            }
            catch (DeviceError) { data = new MemoryStream(new byte[expected]); }
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(BurstAnswer); w.Write(runId); w.Write(packet); w.Write((ushort)0); w.Write((ushort)data.Length); w.Write(data.ToArray());
            s.Write(ms.ToArray(), 0, (int)ms.Length);
        }

        /// <summary>The parameter list: one record per parameter (as many as P50 tells), all in one write.</summary>
        void List(NetworkStream s)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            foreach (Param p in dev.Params.Values)
            {
                byte[] body = dev.InfoRecord(p);
                w.Write(ListRecord); w.Write((ushort)(6 + body.Length)); w.Write(body);
            }
            s.Write(ms.ToArray(), 0, (int)ms.Length);
        }

        /// <summary>The scope memory: this device records nothing, so one empty packet.</summary>
        void Scope(NetworkStream s)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(ScopeRecord); w.Write((ushort)0); w.Write(0u); w.Write(0);
            s.Write(ms.ToArray(), 0, (int)ms.Length);
        }

        static byte[] ReadExact(NetworkStream s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n; )
            {
                int k = s.Read(b, got, n - got);
                if (k <= 0) return null;
                got += k;
            }
            return b;
        }

        /// <summary>What has arrived, up to max bytes, until nothing more comes for 5 ms (the client sends each request in one write).</summary>
        static byte[] Drain(NetworkStream s, int max)
        {
            MemoryStream ms = new MemoryStream();
            DateTime quiet = DateTime.Now.AddMilliseconds(5);
            while (ms.Length < max && DateTime.Now < quiet)
            {
                if (s.DataAvailable)
                {
                    byte[] b = new byte[Math.Min(max - (int)ms.Length, 4096)];
                    ms.Write(b, 0, s.Read(b, 0, b.Length));
                    quiet = DateTime.Now.AddMilliseconds(5);
                }
                else Thread.Sleep(1);
            }
            return ms.ToArray();
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients) foreach (TcpClient c in clients) c.Close();
        }
    }
}
