// Device stand-in: plays a device for the project's own transport code on this machine (see README).
using System;

namespace DeviceSim
{
    class Program
    {
        static int Main(string[] args)
        {
            return 0;
        }
    }
}
