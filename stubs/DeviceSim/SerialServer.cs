// Device stand-in: the device's serial parameter protocol (shared/notes/PROTOCOLS.md 2.2) on a pty
// that it creates itself; the symlink LINK points at the pty's slave side, which the client opens as
// its serial port (Mono's SerialPort needs stubs/ptyshim for a pty). Frames: address, function,
// payload, running counter (u16 LE, echoed), CRC16 poly 0x5935 big-endian. A device answers only
// frames with its address, and only after a ping.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DeviceSim
{
    class SerialServer : IDisposable
    {
        const byte Ping = 0x60, Read = 0x62, Write = 0x64, ReadMemory = 0x66, ReadAll = 0x68, Error = 0x6A;
        readonly DeviceModel dev;
        readonly byte address;
        readonly int master, slave;
        readonly string link;
        public readonly string PtyPath;
        volatile bool stop;
        bool connected;
        readonly Thread thread;

        public SerialServer(DeviceModel device, string link, byte address)
        {
            dev = device;
            this.address = address;
            this.link = link;
            master = posix_openpt(2 | 0x100);   // O_RDWR | O_NOCTTY
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0) throw new IOException("no pty");
            PtyPath = Marshal.PtrToStringAnsi(ptsname(master));
            // Keep the slave open (so the master never sees a hang-up between clients) and make it raw.
            slave = open(PtyPath, 2 | 0x100);
            byte[] termios = new byte[64];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            if (link != null)
            {
                unlink(link);
                if (symlink(PtyPath, link) != 0) throw new IOException("cannot create " + link);
            }
            thread = new Thread(Serve) { IsBackground = true, Name = "DeviceSim serial" };
            thread.Start();
        }

        void Serve()
        {
            List<byte> buf = new List<byte>();
            byte[] chunk = new byte[4096];
            DateTime last = DateTime.Now;
            while (!stop)
            {
                PollFd[] fds = { new PollFd { fd = master, events = 1 } };
                if (poll(fds, 1, 20) > 0 && (fds[0].revents & 1) != 0)
                {
                    int n = read(master, chunk, (IntPtr)chunk.Length);
                    for (int i = 0; i < n; i++) buf.Add(chunk[i]);
                    last = DateTime.Now;
                }
                int len;
                while (buf.Count >= 2 && (len = FrameLength(buf)) > 0 && buf.Count >= len)
                {
                    byte[] frame = buf.GetRange(0, len).ToArray();
                    buf.RemoveRange(0, len);
                    if (frame[0] == address) Send(Answer(frame));
                }
                // Bytes that make no frame are dropped after a pause; an unknown command to this address is answered.
                if (buf.Count > 0 && (DateTime.Now - last).TotalMilliseconds > 50)
                {
                    if (buf[0] == address && buf.Count >= 6)
                        Send(Reply(Error, BitConverter.ToUInt16(buf.ToArray(), buf.Count - 4), DeviceError.UnknownCommand));
                    buf.Clear();
                }
            }
        }

        static int FrameLength(List<byte> b)
        {
            switch (b[1])
            {
                case Ping: case Read: return 10;
                case ReadAll: return 8;
                case ReadMemory: return 12;
                case Write: return b.Count > 6 ? 11 + b[6] : 0;
                default: return 0;
            }
        }

        byte[] Answer(byte[] f)
        {
            ushort rc = BitConverter.ToUInt16(f, f.Length - 4);
            BinaryReader r = new BinaryReader(new MemoryStream(f, 2, f.Length - 2));
            lock (dev.Sync)
            {
                try
                {
                    if (Crc(f, f.Length) != 0) throw new DeviceError(DeviceError.WrongCrc);
                    if (f[1] == Ping)
                    {
                        connected = true;
                        byte[] name = Encoding.UTF8.GetBytes(dev.Name);
                        return Reply(Ping + 1, rc, new byte[] { 1, (byte)name.Length }, name);   // interface version 1
                    }
                    if (!connected) throw new DeviceError(DeviceError.NotConnected);
                    ushort id = r.ReadUInt16();
                    if (f[1] == Read)
                    {
                        ushort sub = r.ReadUInt16(), n;
                        if (dev.Get(id).IsString)
                            return Reply(Read + 1, rc, DeviceModel.StringBytes(dev.ReadString(id, sub)));   // 7-bit length = the length field
                        byte[] value = dev.ReadValues(id, sub, 1, 8, out n);
                        return Reply(Read + 1, rc, new byte[] { (byte)value.Length }, value);
                    }
                    if (f[1] == ReadAll)
                    {
                        Param p = dev.Get(id);
                        ushort n;
                        byte[] values = dev.ReadValues(id, 0, p.SubIDs, int.MaxValue, out n);
                        return Reply(ReadAll + 1, rc, new byte[] { p.Type }, BitConverter.GetBytes(n), values);
                    }
                    if (f[1] == Write)
                    {
                        ushort sub = r.ReadUInt16();
                        byte[] data = r.ReadBytes(r.ReadByte());
                        if (!dev.Get(id).IsString)
                        {
                            if (dev.WriteValues(id, sub, data, 0, 1) != 1) throw new DeviceError(DeviceError.WrongPacket);
                        }
                        else
                            dev.WriteString(id, sub, WrittenString(data));
                        return Reply(Write + 1, rc);
                    }
                    uint memAddress = BitConverter.ToUInt32(f, 2);
                    byte[] mem = dev.ReadMemory(memAddress, BitConverter.ToUInt16(f, 6));
                    return Reply(ReadMemory + 1, rc, BitConverter.GetBytes((ushort)mem.Length), mem);
                }
                catch (DeviceError e) { return Reply(Error, rc, new byte[] { e.Code }); }
                catch (EndOfStreamException) { return Reply(Error, rc, new byte[] { DeviceError.WrongPacket }); }
            }
        }

        /// <summary>A written string comes with or without its 7-bit length in front.</summary>
        static string WrittenString(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            try
            {
                string s = new BinaryReader(ms, Encoding.UTF8).ReadString();
                if (ms.Position == data.Length) return s;
            }
            catch (EndOfStreamException) { }
            return Encoding.UTF8.GetString(data);
        }

        byte[] Reply(int func, ushort rc, params byte[][] parts)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte(address);
            ms.WriteByte((byte)func);
            foreach (byte[] p in parts) ms.Write(p, 0, p.Length);
            ms.Write(BitConverter.GetBytes(rc), 0, 2);
            ushort crc = Crc(ms.ToArray(), (int)ms.Length);
            ms.WriteByte((byte)(crc >> 8));
            ms.WriteByte((byte)crc);
            return ms.ToArray();
        }

        byte[] Reply(int func, ushort rc, byte code) { return Reply(func, rc, new byte[] { code }); }

        /// <summary>CRC16, polynomial 0x5935, start 0, MSB first; over a frame with its CRC it gives 0.</summary>
        public static ushort Crc(byte[] data, int length)
        {
            int crc = 0;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i] << 8;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x5935 : crc << 1;
            }
            return (ushort)crc;
        }

        void Send(byte[] b)
        {
            write(master, b, (IntPtr)b.Length);
        }

        public void Dispose()
        {
            stop = true;
            thread.Join(1000);
            if (link != null) unlink(link);
            close(slave);
            close(master);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd { public int fd; public short events, revents; }
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc")] static extern int poll([In, Out] PollFd[] fds, uint n, int timeout);
        [DllImport("libc")] static extern int read(int fd, byte[] buf, IntPtr n);
        [DllImport("libc")] static extern int write(int fd, byte[] buf, IntPtr n);
        [DllImport("libc")] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern int unlink(string path);
    }
}
