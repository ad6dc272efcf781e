/*
 * Covers test mode, in which a simulated printer is added over UDP and answers inquiries from
 * values it stores, and the checks UdpEmulator makes on a registration request. Service.TestMode
 * and the device list are static, so the window test turns test mode off and removes every device
 * in finally. The UDP test reaches private members through Field and Call and detaches its handler
 * afterwards, because Service.deviceUdpAdded is static too.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CalnoTia;
using System.Windows.Forms;
using BelvaTra;
using Xunit;
using static BelvaTra.Tests.Helpers;

namespace BelvaTra.Tests
{
    [Collection("peers")]
    public class TestModeTests
    {
        private readonly Peers peers;

        public TestModeTests(Peers peers)
        {
            this.peers = peers;
        }

        [Fact]
        public void Job15_SimulatedPrinterRegistersOverUdpAndAnswersFromItsStoredValues()
        {
            Service.DeviceList.RemoveAll();
            // Set before FormMain is built; the height assertion below shows the list panel built
            // for test mode.
            Service.TestMode = true;
            FormMain form = new FormMain();
            try
            {
                form.Show();
                Assert.Equal(463 + 300, Field<UC_DeviceListPanel>(form, "pn_DeviceList").Height);

                // The reply to find is a line whose sixth space-separated word is the simulated
                // printer's serial, taken by Split.
                string found = peers.Server.Ask("find", "PRT_RSP model U-Label-");
                string serial = found.Split(' ')[5];
                peers.Server.Send("set " + serial);
                // set with that serial registers the printer over UDP; the device appears in
                // DeviceList later, so the test waits for it.
                WaitUntil(() => Service.DeviceList[serial] != null);
                DeviceManager dm = Service.DeviceList[serial];
                // Both flags mark it as a simulated device added over UDP.
                Assert.True(dm.Info.TestDevice && dm.Info.udpDevice);

                int from = peers.Server.Count;
                Assert.True(Service.DeviceList.RunService(serial));
                peers.Server.WaitFor("<< XPM_REQUEST_REGISTER " + serial, from);
                peers.Server.WaitFor(serial + " logged in", from);

                string path = Path.GetTempFileName();
                // A 29-byte LAN record that is zero except bytes 6 to 9, which hold 10, 1, 2, 3.
                File.WriteAllBytes(path, Enumerable.Range(0, 29).Select(i => (byte)(i == 6 ? 10 : i == 7 ? 1 : i == 8 ? 2 : i == 9 ? 3 : 0)).ToArray());
                Assert.Contains("completed", peers.Server.Ask("3102 " + path, "XPM_RECEIVE_LAN"));
                Assert.Contains("\"ip\":\"10.1.2.3\"", peers.Server.Ask("3008", "SLCS_RESPONSE_NETWORK"));

                File.WriteAllText(path, "TS'PUSHED'\r\nFT");
                Assert.Contains("completed", peers.Server.Ask("4000 " + path, "SLCS_RECEIVE_TEMPLATE"));
                // The pushed template is returned on request, and a directory named after the
                // model exists afterwards.
                Assert.Contains("PUSHED", peers.Server.Ask("3016", "SLCS_RESPONSE_TEMPLATE"));
                Assert.True(Directory.Exists(dm.Info.ModelName));
            }
            finally
            {
                // The form was built without Open, so CleanUp and Dispose are called directly.
                Call(form, "CleanUp");
                form.Dispose();
                Service.TestMode = false;
                Service.DeviceList.RemoveAll();
            }
        }

        [Fact]
        public void UdpRegistrationRefusesAShortOrForeignRequest()
        {
            UdpEmulator emulator = new UdpEmulator();
            // The emulator's own serial is read so that the second request can name a different
            // one.
            string serial = Field<DeviceInfo>(emulator, "slcsTestDevice").SerialNumber;
            int added = 0;
            EventHandler<DeviceEventArgs> handler = (s, e) => added++;
            Service.deviceUdpAdded += handler;
            try
            {
                byte[] tag = Encoding.ASCII.GetBytes("__[BMM]__[SVR_SET]\0");
                // The tag plus 16 bytes is too short to be acted on.
                Call(emulator, "udp_DataReceived", null, new DataReceiveEventArgs(tag.Concat(new byte[16]).ToArray()));
                // The tag, 17 bytes and the serial prefixed with X, so it does not match the
                // emulator's own serial.
                Call(emulator, "udp_DataReceived", null, new DataReceiveEventArgs(tag.Concat(new byte[17]).Concat(Encoding.ASCII.GetBytes("X" + serial + "\0")).ToArray()));
                Assert.Equal(0, added);
                // Neither request raised deviceUdpAdded, and addingDevice was not left set.
                Assert.False(Field<bool>(emulator, "addingDevice"));
            }
            finally
            {
                Service.deviceUdpAdded -= handler;
            }
        }
    }
}
