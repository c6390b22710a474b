/*
 * Checks how TALTEDEXParaInterface keeps its device registry, runs its transfer list and reports
 * memory reads, using the TestInterface transport and the three-parameter device from
 * CoreTestDevice. The registry test follows the DeviceFound, DeviceLost and DeviceReconnect events
 * in order. The transfer-list test watches ParameterReadDone, ReadParameterListDone and
 * TestInterface.Reads while the reads run in the background, and ends them with ShutDown.
 */
using System;
using System.Threading;
using TALTEDEX.Interface;
using Xunit;

namespace TALTEDEX.Tests
{
    public class CoreRegistryTests
    {
        [Fact]
        public void LostDeviceIsReconnectedAsTheSameDevice()
        {
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            TestInterface first = new TestInterface();
            string events = "";
            // Each handler appends to one string, so the final assertion checks both which events
            // fired and their order.
            pi.DeviceFound += (s, e) => events += "found ";
            pi.DeviceLost += (s, e) => events += "lost ";
            pi.DeviceReconnect += (s, e) => events += "reconnect";
            Device dev = CoreTestDevice.Create(pi, first);

            Assert.True(pi.AddDevice(dev));
            // A second device whose interface reports the same default Address "test:1" is refused
            // while the first one is registered, and it raises no event.
            Assert.False(pi.AddDevice(new Device(pi, new TestInterface(), Device.CommInterfaceType.ComInterfaceEthernet)));
            // Raising DeviceRemoved on the transport takes the device out of Devices and fires
            // DeviceLost.
            first.Remove();
            Assert.Empty(pi.Devices);
            TestInterface second = new TestInterface();
            // The new Device object is not kept. The registry fires DeviceReconnect and moves the
            // earlier dev onto the second transport, and that transport's Device field then points
            // back to dev.
            Assert.True(pi.AddDevice(new Device(pi, second, Device.CommInterfaceType.ComInterfaceEthernet)));

            Assert.Equal("found lost reconnect", events);
            Assert.Same(dev, Assert.Single(pi.Devices.Values));
            Assert.Same(second, dev.PInterfaceHandler);
            Assert.Same(dev, second.Device);
        }

        [Fact]
        public void TransferListReadsOnceOrUntilRemovedAndReportsEachCycle()
        {
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            TestInterface iface = new TestInterface();
            Device dev = CoreTestDevice.Create(pi, iface);
            pi.AddDevice(dev);
            int reads = 0, cycles = 0;
            // Only read events for parameter 101 are counted, so reads of other parameters can't
            // change the count.
            pi.ParameterReadDone += (s, e) => { if (((ParameterEventArg)e).Parameter == dev.Parameters[101]) reads++; };
            pi.ReadParameterListDone += (s, e) => cycles++;

            pi.TransferListAddParameterOnce(dev.Parameters[101]);
            Assert.True(WaitFor(() => cycles == 1));
            // The pause gives any further cycle time to run: a parameter added with the Once
            // variant must be read in exactly one cycle and then dropped.
            Thread.Sleep(300);
            Assert.Equal(1, reads);
            Assert.Equal(1, cycles);

            pi.TransferListAddParameter(dev.Parameters[100]);
            // Two adds and one remove leave parameter 100 on the list, as the cycles that keep
            // coming show; the overload with a second argument below takes it off.
            pi.TransferListAddParameter(dev.Parameters[100]);
            pi.TransferListRemoveParameter(dev.Parameters[100]);
            Assert.True(WaitFor(() => cycles > 3));
            pi.TransferListRemoveParameter(dev.Parameters[100], 1);
            // After a settling second, Reads must not change over the next 500 ms, so no read
            // cycle is still running.
            Thread.Sleep(1000);
            int after = iface.Reads;
            Thread.Sleep(500);
            Assert.Equal(after, iface.Reads);
            pi.ShutDown();
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for at most 100 tries, about 5 s, and returns the condition's
            // final value, so a success on the last poll still counts.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void MemoryReadReportsToTheAreaItself()
        {
            TestInterface iface = new TestInterface();
            // No registry is needed here, because the memory read goes from the device straight to
            // its TestInterface.
            Device dev = CoreTestDevice.Create(null, iface);
            MemoryArea area = new MemoryArea(0x20000000, 8, dev);
            object completed = null, failed = null;
            area.ReadCompleted += (s, e) => completed = s;
            area.ReadError += (s, e) => failed = s;

            // TestInterface gives the area a zero-filled buffer of its 8 bytes and reports
            // success, so ReadCompleted fires with the area itself as sender.
            dev.ReadMemoryFromDevice(area);
            Assert.Same(area, completed);
            Assert.True(area.DataValid);

            // With MemoryFails set, the buffer is still delivered, but the false result of the
            // burst read turns into ReadError on the area.
            iface.MemoryFails = true;
            dev.ReadMemoryFromDevice(area);
            Assert.Same(area, failed);
        }
    }
}
