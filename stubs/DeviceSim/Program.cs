// Device stand-in: plays a device for the project's own transport code on this machine (see README).
//   mono DeviceSim.exe [--tcp PORT] [--usb PORT] [--can PORT] [--udp PORT] [--announce PORT] [--mkpty LINK [--addr N]] [--dir FOLDER]
// TCP on 127.0.0.1:47300, UDP on 127.0.0.1:47301 (announced to the Lab's port 47302, 0 = no announcements), the USB-HID bridge
// on 127.0.0.1:47303 and the CAN bridge on 127.0.0.1:47304 (node 0x120, announcing on 0x700) by default; --mkpty adds the
// serial protocol on a new pty behind the symlink LINK. Each line typed on its console is a message the device posts: in
// its parameter ring P90 (a line starting with "!" is an alert for the Lab) and in the memory ring that the Log window
// reads. It runs until it is ended.
using System;
using System.Threading;

namespace DeviceSim
{
    class Program
    {
        static int Main(string[] args)
        {
            int tcp = 47300, usb = 47303, can = 47304, udp = 47301, announce = 47302;
            string pty = null, dir = null;
            byte addr = 1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--tcp": tcp = int.Parse(args[i + 1]); break;
                    case "--usb": usb = int.Parse(args[i + 1]); break;
                    case "--can": can = int.Parse(args[i + 1]); break;
                    case "--udp": udp = int.Parse(args[i + 1]); break;
                    case "--announce": announce = int.Parse(args[i + 1]); break;
                    case "--mkpty": pty = args[i + 1]; break;
                    case "--addr": addr = byte.Parse(args[i + 1]); break;
                    case "--dir": dir = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 1;
                }
            }
            Sim sim = new Sim(dir);
            Console.WriteLine("device " + sim.Device.Name + ": " + sim.Device.Params.Count + " parameters");
            Console.WriteLine("TCP 127.0.0.1:" + sim.StartTcp(tcp));
            Console.WriteLine("USB bridge 127.0.0.1:" + sim.StartUsb(usb));
            sim.Track(new UdpServer(sim.Device, udp, announce));
            Console.WriteLine("UDP 127.0.0.1:" + udp + (announce != 0 ? ", announced to 127.0.0.1:" + announce : ""));
            sim.Track(new CanServer(sim.Device, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, can), 0x120, 0x700));
            DeviceLog log = new DeviceLog(sim.Device, 5000);
            sim.Track(log);
            if (pty != null) Console.WriteLine("serial address " + addr + " on " + pty + " -> " + sim.StartSerial(pty, addr));
            Console.CancelKeyPress += (s, e) => sim.Stop();
            // Each line typed on the console is a message that the device posts ("!..." = an alert) and writes into its ring.
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                sim.Device.PostMessage(line);
                log.Post(line);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
