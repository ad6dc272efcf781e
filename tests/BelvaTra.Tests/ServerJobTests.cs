/*
 * Runs jobs that the peer server starts and the logged-in printer answers: pushed configuration,
 * JSON settings and templates, firmware files, a power schedule, the alive check and status
 * polling. Each test logs in first with peers.LoggedIn, then sends the server a message id, often
 * followed by the path of a file made by File, and Ask returns the named reply, whose JSON is
 * checked. Log line counts are taken before each action so that WaitFor and Skip only look at
 * lines the action caused. Tests that change the printer's status or the update cycle put them
 * back in finally, because Peers and Service.Settings are shared across the collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BelvaTra;
using Xunit;
using static BelvaTra.Tests.Helpers;

namespace BelvaTra.Tests
{
    /// <summary>Jobs the server stand-in starts, answered through the printer stand-in.</summary>
    [Collection("peers")]
    public class ServerJobTests
    {
        private readonly Peers peers;

        public ServerJobTests(Peers peers)
        {
            this.peers = peers;
        }

        /// <summary>
        /// Writes the bytes to a new temporary file and returns its path, for commands that push a
        /// file's contents.
        /// </summary>
        private static string File(params byte[] data)
        {
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllBytes(path, data);
            return path;
        }

        [Fact]
        public void Job08_PushesReachThePrinterAndAreAnswered()
        {
            peers.LoggedIn();
            int from = peers.Printer.Count;
            Assert.Contains("\"completed\"", peers.Server.Ask("3100 " + File(Encoding.ASCII.GetBytes("^XA^FO^XZ")), "XPM_RECEIVE_CONFIGURATION"));
            // Nine bytes, the length of ^XA^FO^XZ, reach the printer, whose log shows the first
            // three in hex.
            peers.Printer.WaitFor("received 9 bytes: 5E 58 41", from);

            Assert.Contains("\"setting\":\"completed\"", peers.Server.Ask("3300 {\"darkness\":\"10\"}", "XPM_RECEIVE_JSON_CONFIGURATION"));
            // The printer logs each JSON setting with its own code, so the two keys are told apart
            // as F0 and F8.
            peers.Printer.WaitFor("json setting F0", from);
            Assert.Contains("\"setting\":\"completed\"", peers.Server.Ask("3316 {\"init\":\"1\"}", "XPM_RECEIVE_JSON_BGT_CUSTOM_INIT"));
            peers.Printer.WaitFor("json setting F8", from);

            Assert.Contains("\"completed\"", peers.Server.Ask("4000 " + File(Encoding.ASCII.GetBytes("TS'LABEL1'\r\nPRINT")), "SLCS_RECEIVE_TEMPLATE"));
        }

        [Fact]
        public void Job09_FirmwareSectionsAreCheckedAndSent()
        {
            peers.LoggedIn();
            // One kernel section: 1B 23 6D 00, a byte, the big-endian length, two bytes, the data
            // sum, the kernel type 20 00, then the data.
            byte[] kernel = { 0x1B, 0x23, 0x6D, 0x00, 0x00, 0, 0, 0, 4, 0, 0, 0x00, 0x0A, 0x20, 0x00, 1, 2, 3, 4 };
            // With badcrc after the path, the reply is invalid crc and still carries
            // bes_inquiry_id.
            string reply = peers.Server.Ask("4012 " + File(1, 2, 3) + " badcrc", "POS_RECEIVE_FIRMWARE_GAZA");
            Assert.Contains("\"firmware\":\"invalid crc\"", reply);
            Assert.Contains("\"bes_inquiry_id\":", reply);

            // A label printer's file holds kernel, RootFS and default element; the kernel alone is
            // refused, here with empty RootFS and default element sections, which are not sent.
            Assert.Contains("\"fail\"", peers.Server.Ask("4006 " + File(kernel), "SLCS_RECEIVE_FIRMWARE"));
            // An empty section: the same header with length 0 and sum 0.
            byte[] empty = { 0x1B, 0x23, 0x6D, 0x00, 0x00, 0, 0, 0, 0, 0, 0, 0x00, 0x00, 0x20, 0x00 };
            int from = peers.Printer.Count;
            // Kernel plus two empty sections is accepted, and only the 19-byte kernel section,
            // header included, reaches the printer.
            Assert.Contains("\"completed\"", peers.Server.Ask("4006 " + File(kernel.Concat(empty).Concat(empty).ToArray()), "SLCS_RECEIVE_FIRMWARE"));
            peers.Printer.WaitFor("received 19 bytes: 1B 23 6D 00", from);
        }

        [Fact]
        public void Job10_PowerScheduleIsStoredAnsweredAndAnnouncedOnce()
        {
            DeviceManager dm = peers.LoggedIn();
            // Registering record 11 with schedule 22 is answered with both numbers, and 11 is
            // stored as the record key.
            Assert.Contains("record 11 schedule 22", peers.Server.Ask("3200 11 22", "XPM_RESPONSE_SCHEDULE_REGISTER"));
            Assert.Equal(11UL, dm.Info.scheduleRecordKey);
            Assert.Contains("\"schedule\":\"execute\"", peers.Server.Ask("3203 11 22 {\"schedule_list\":\"on\"}", "XPM_RESPONSE_SCHEDULE_START"));

            int from = peers.Server.Count;
            // With a record key stored, 3098 makes the service send full printer information and
            // announce a restart for that record and schedule once, after which the key is reset
            // to 0.
            peers.Server.Send("3098");
            peers.Server.WaitFor("SLCS_RESPONSE_PINFORMATION_ALL", from);
            peers.Server.WaitFor("XPM_RESPONSE_PRINTER_RESTART record 11 schedule 22", from);
            Assert.Equal(0UL, dm.Info.scheduleRecordKey);

            from = peers.Server.Count;
            // The second 3098 finds no key left, so no restart is announced.
            peers.Server.Send("3098");
            peers.Server.WaitFor("SLCS_RESPONSE_PINFORMATION_ALL", from);
            // The alive-check reply marks a point the service has reached, giving a stray restart
            // announcement time to appear before its absence is checked.
            peers.Server.Send("2100");
            peers.Server.WaitFor("MDM_RESPONSE_ALIVE_CHECK", from);
            Assert.DoesNotContain(peers.Server.Lines.Skip(from), l => l.Contains("XPM_RESPONSE_PRINTER_RESTART"));
        }

        [Fact]
        public void Job11_AliveCheckIsAnswered()
        {
            peers.LoggedIn();
            peers.Server.Ask("2100", "<< MDM_RESPONSE_ALIVE_CHECK");
        }

        [Fact]
        public void Job12_StatusPollingReportsAChange()
        {
            DeviceManager dm = peers.LoggedIn();
            int from = peers.Server.Count;
            // The printer reports cover open on its next status query; a one-second cycle makes
            // polling pick it up quickly.
            peers.Printer.Send("status cover open");
            Service.Settings.SaveUpdateCycle(1);
            try
            {
                Assert.Contains("\"printer_status\":\"cover open\"", peers.Server.WaitFor("SLCS_RESPONSE_PSBL", from));
                // cover open counts as an ERROR level.
                Assert.Equal(PrinterStatus.ERROR, dm.PrinterStatus);

                // A service started while no server address was set is still polled.
                Service.DeviceList.StopService(Peers.Serial);
                Service.Settings.ServerAddress = "";
                Assert.True(Service.DeviceList.RunService(Peers.Serial));
                Service.Settings.ServerAddress = "127.0.0.1";
                // Ask waits until the printer confirms normal, then UpdatePrinterStatus(-1) runs
                // once by hand and the level returns to NOMAL.
                peers.Printer.Ask("status normal", "status is now");
                dm.UpdatePrinterStatus(-1);
                Assert.Equal(PrinterStatus.NOMAL, dm.PrinterStatus);
            }
            finally
            {
                peers.Printer.Send("status normal");
                // The printer's status and the stored cycle are put back for later tests.
                Service.Settings.SaveUpdateCycle(30);
            }
        }

        [Fact]
        public void FilePushesWithABadChecksumOrLengthAreRefused()
        {
            peers.LoggedIn();
            // A LAN record must be 29 bytes, so 10 bytes fail on length; 29 bytes with badcrc pass
            // the length check and fail on the checksum.
            Assert.Contains("invalid data length", peers.Server.Ask("3102 " + File(new byte[10]), "XPM_RECEIVE_LAN"));
            Assert.Contains("invalid crc", peers.Server.Ask("3102 " + File(new byte[29]) + " badcrc", "XPM_RECEIVE_LAN"));
            Assert.Contains("invalid crc", peers.Server.Ask("4000 " + File(Encoding.ASCII.GetBytes("TS'A'")) + " badcrc", "SLCS_RECEIVE_TEMPLATE"));
        }

        [Fact]
        public void StatusMapsToThreeLevelsAndIsReportedOnlyOnChange()
        {
            DeviceManager dm = peers.LoggedIn();
            try
            {
                foreach (var expected in new[] { Tuple.Create("near end", PrinterStatus.WARNING), Tuple.Create("paper empty", PrinterStatus.ERROR), Tuple.Create("printing", PrinterStatus.NOMAL) })
                {
                    // Ask waits until the printer confirms the new status before polling.
                    peers.Printer.Ask("status " + expected.Item1, "status is now");
                    int from = peers.Server.Count;
                    dm.UpdatePrinterStatus(-1);
                    Assert.Equal(expected.Item2, dm.PrinterStatus);
                    // A second poll with no change sends nothing, so exactly one PSBL line follows
                    // from; the alive-check round trip first gives any extra report time to
                    // arrive.
                    dm.UpdatePrinterStatus(-1);
                    peers.Server.Ask("2100", "MDM_RESPONSE_ALIVE_CHECK");
                    Assert.Single(peers.Server.Lines.Skip(from), l => l.Contains("SLCS_RESPONSE_PSBL"));
                }
            }
            finally
            {
                peers.Printer.Send("status normal");
            }
        }
    }
}
