// Device stand-in: one simulated device and the servers that answer for it on this machine.
// Usable in-process: var sim = new Sim(); sim.StartTcp(0); ... sim.Stop();
using System;
using System.Collections.Generic;

namespace DeviceSim
{
    public class Sim
    {
        public readonly DeviceModel Device;
        readonly List<IDisposable> servers = new List<IDisposable>();

        public Sim(string dir = null)
        {
            Device = DeviceModel.Load(dir);
        }

        /// <summary>The TCP parameter server on 127.0.0.1:port (0 = any free port); returns the port.</summary>
        public int StartTcp(int port)
        {
            TcpServer s = new TcpServer(Device, port);
            Track(s);
            return s.Port;
        }

        /// <summary>The USB-HID bridge: 65-byte reports as UDP datagrams on 127.0.0.1:port (0 = any); returns the port.</summary>
        public int StartUsb(int port)
        {
            UsbServer s = new UsbServer(Device, port);
            Track(s);
            return s.Port;
        }

        /// <summary>The serial parameter protocol on a new pty, reachable through the symlink link; returns the pty path.</summary>
        public string StartSerial(string link, byte address)
        {
            SerialServer s = new SerialServer(Device, link, address);
            Track(s);
            return s.PtyPath;
        }

        /// <summary>Servers written elsewhere (UDP, CAN) hand themselves in here, so that Stop ends them too.</summary>
        public void Track(IDisposable server)
        {
            lock (servers) servers.Add(server);
        }

        public void Stop()
        {
            lock (servers)
            {
                foreach (IDisposable s in servers) s.Dispose();
                servers.Clear();
            }
        }
    }
}
