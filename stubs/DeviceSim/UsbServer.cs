// Device stand-in: the device's USB-HID side. The USB_hid stand-in (stubs/UsbHid) sends each 65-byte
// report as one UDP datagram to 127.0.0.1:47303; this answers with one 65-byte report, as
// UsbParaInterface expects (shared/notes/PROTOCOLS.md 2.4). A datagram of one byte asks which
// device is there; the answer is its vendor and product ID (u16 each).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceSim
{
    class UsbServer : IDisposable
    {
        const byte ReadCmd = 6;
        const int DataSize = 56;
        readonly DeviceModel dev;
        readonly UdpClient udp;
        public readonly int Port;

        public UsbServer(DeviceModel device, int port)
        {
            dev = device;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            new Thread(Serve) { IsBackground = true, Name = "DeviceSim USB" }.Start();
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] req = udp.Receive(ref from);
                    byte[] answer;
                    lock (dev.Sync)
                        answer = req.Length == 1 ? Identify() : req.Length == 65 ? Answer(req) : null;
                    if (answer != null) udp.Send(answer, answer.Length, from);
                }
            }
            catch (Exception) { }   // socket closed
        }

        byte[] Identify()
        {
            byte[] a = new byte[4];
            BitConverter.GetBytes(dev.UsbVendorId).CopyTo(a, 0);
            BitConverter.GetBytes(dev.UsbProductId).CopyTo(a, 2);
            return a;
        }

        /// <summary>Report: [0] report ID, [1] run ID (echoed), [2] command, ParaID, SubID, Count (u16 each), 56 data bytes.</summary>
        byte[] Answer(byte[] req)
        {
            ushort id = BitConverter.ToUInt16(req, 3), sub = BitConverter.ToUInt16(req, 5), count = BitConverter.ToUInt16(req, 7);
            byte[] data;
            count = dev.Exchange(req[2] == ReadCmd, id, sub, count, DataSize, req, 9, out data);
            byte[] a = new byte[65];
            a[1] = req[1];
            a[2] = req[2];
            BitConverter.GetBytes(id).CopyTo(a, 3);
            BitConverter.GetBytes(sub).CopyTo(a, 5);
            BitConverter.GetBytes(count).CopyTo(a, 7);
            data.CopyTo(a, 9);
            return a;
        }

        public void Dispose()
        {
            udp.Close();
        }
    }
}
