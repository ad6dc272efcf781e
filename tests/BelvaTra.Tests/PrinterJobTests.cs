/*
 * Exercises the device service against the peer printer and server without the main window: adding
 * a printer through UC_DeviceAddPanel, stopping a logged-in service, relaying raw print data
 * through a local TCP port, and answering server inquiries with the printer's information. Most
 * tests begin with peers.LoggedIn, which returns the DeviceManager of a registered printer that is
 * already connected. Log line counts are taken before an action so that WaitFor only matches lines
 * that action produced.
 */
using System.Linq;
using System.Net.Sockets;
using BelvaTra;
using Xunit;
using static BelvaTra.Tests.Helpers;

namespace BelvaTra.Tests
{
    /// <summary>Jobs that run against the printer and server stand-ins.</summary>
    [Collection("peers")]
    public class PrinterJobTests
    {
        private readonly Peers peers;

        public PrinterJobTests(Peers peers)
        {
            this.peers = peers;
        }

        [Fact]
        public void Job04_AddPanelRegistersThePrinterItReads()
        {
            // The list is emptied first, so the add panel registers a printer that is not already
            // present.
            Service.DeviceList.RemoveAll();
            DeviceInfo chosen = new DeviceInfo { PortType = DeviceProtocolCode.ETHERNET, PortName = "127.0.0.1:9201" };
            UC_DeviceAddPanel panel = new UC_DeviceAddPanel();
            // setInfo takes the chosen port by ref; after init, btn_ok_Click reads the printer on
            // that port and registers it both in DeviceList and in the settings.
            panel.setInfo(ref chosen);
            panel.init();
            Call(panel, "btn_ok_Click", null, null);

            Assert.Equal(Peers.Model, Service.DeviceList[Peers.Serial].Info.ModelName);
            // The lower-case match finds the stored serial whatever case the settings keep, and
            // Single fails if it was stored twice.
            string stored = Service.Settings.GetSerialNumberList().Single(s => s.ToLower() == Peers.Serial.ToLower());
            DeviceInfo record = Service.Settings.GetDeviceInfo(stored);
            Assert.Equal(Peers.Model, record.ModelName);
            // The PC's own addresses, and the network port's connection type.
            Assert.Equal(CalnoTia.NetHelper.GetMacAddressFast(), record.MacAddress);
            Assert.Equal(string.Join(".", CalnoTia.Util.getLocalIpAddress()), record.IpAddress);
            Assert.Equal(BCMConst.CONN_TYPE_XCM_ETH, record.ConnectionType);
        }

        [Fact]
        public void Job05_ServiceLogsInAndStops()
        {
            DeviceManager dm = peers.LoggedIn();
            Assert.True(dm.PrinterConnected);

            // The flags are read straight after StopService, so the stop must be complete when the
            // call returns.
            Service.DeviceList.StopService(Peers.Serial);
            Assert.False(dm.ServerConnected);
            Assert.False(dm.PrinterConnected);
        }

        [Fact]
        public void Job06_RelayCarriesJobsAndReplies()
        {
            peers.LoggedIn();
            // The relay binds its port on its own thread, just after the service starts.
            TcpClient client = null;
            // The connection is retried until the relay port 9100 accepts; a refused connect
            // throws SocketException, which counts as not ready yet.
            WaitUntil(() => { try { client = new TcpClient("127.0.0.1", 9100); return true; } catch (SocketException) { return false; } });
            using (client)
            {
                NetworkStream stream = client.GetStream();
                int from = peers.Printer.Count;
                // Bytes written to the relay reach the printer unchanged, and the printer logs all
                // four in hex.
                stream.Write(new byte[] { 0x1B, 0x40, 0x41, 0x42 }, 0, 4);
                peers.Printer.WaitFor("received 4 bytes: 1B 40 41 42", from);

                // A ten-second read timeout makes a missing reply fail the test instead of
                // blocking it.
                stream.ReadTimeout = 10000;
                stream.Write(new byte[] { 0x10, 0x04, 0x01 }, 0, 3);
                // The printer's reply to these three bytes comes back through the same socket.
                Assert.Equal(0x12, stream.ReadByte());
            }
        }

        [Fact]
        public void Job07_InquiriesAreAnsweredFromThePrinter()
        {
            peers.LoggedIn();
            // Ask sends the inquiry and returns the server line for the named response; the SNFW
            // reply carries the printer's model.
            string reply = peers.Server.Ask("3000", "SLCS_RESPONSE_SNFW");
            Assert.Contains("\"model_name\":\"" + Peers.Model + "\"", reply);
            reply = peers.Server.Ask("3002", "SLCS_RESPONSE_PSBL");
            // 3002 is answered with the printer's status, which is normal at this point.
            Assert.Contains("\"printer_status\":\"normal\"", reply);
        }
    }
}
