/*
 * Checks the lower-level rules the job tests rely on, each on objects built in the test rather
 * than through a running window: packet framing and parsing, the connector's handling of packets
 * out of turn, unknown or incomplete, reading printer information, configuration and network
 * records, label firmware checks, framed port writes, stored settings and small utilities. Private
 * members are reached through Helpers' Call and Field. SettingsRoundTripAndFallBack writes through
 * Service.Settings and saves the original server address and port back at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BelvaTra;
using CalnoTia;
using Newtonsoft.Json.Linq;
using Xunit;
using static BelvaTra.Tests.Helpers;

namespace BelvaTra.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void PacketFramingParseResultsAndChecksum()
        {
            byte[] packet = PacketHelper.make(0x0102, new byte[] { 7, 0, 0, 0, 9 });
            // make writes 28 36, the message id 0x0102 low byte first as 02 01, the payload length
            // 5 as four little-endian bytes, then the payload.
            Assert.Equal(new byte[] { 0x28, 0x36, 0x02, 0x01, 5, 0, 0, 0, 7, 0, 0, 0, 9 }, packet);

            PacketHelper parser = new PacketHelper();
            // Two packets back to back: each parse call takes one of them and returns 1.
            parser.init(packet.Concat(PacketHelper.make(3, "x")).ToArray());
            Assert.Equal(1, parser.parse());
            // For this message the first four payload bytes are read as the inquiry id 7, and only
            // the remaining byte 9 is left in Payload.
            Assert.Equal(7, parser.InquiryId);
            Assert.Equal(new byte[] { 9 }, parser.Payload);
            Assert.Equal(1, parser.parse());
            Assert.Equal(3, parser.MsgId);

            // The inquiry id bytes 01 00 00 80 are read little-endian and unsigned, giving
            // 0x80000001 rather than a negative number.
            parser.init(PacketHelper.make(3000, new byte[] { 1, 0, 0, 0x80 }));
            parser.parse();
            Assert.Equal(0x80000001L, parser.InquiryId);

            // Ten of the thirteen bytes: parse returns 2 for a packet that has not fully arrived.
            parser.init(packet.Take(10).ToArray());
            Assert.Equal(2, parser.parse());
            // A second header byte of 37 instead of 36 makes parse return 0.
            parser.init(new byte[] { 0x28, 0x37, 1, 0, 0, 0, 0, 0 });
            Assert.Equal(0, parser.parse());

            // The two arrays differ only in their last byte and only the first verifies; an empty
            // array does not verify.
            Assert.True(PacketHelper.verifyChecksum(new byte[] { 0x10, 0x20, 0xD0 }));
            Assert.False(PacketHelper.verifyChecksum(new byte[] { 0x10, 0x20, 0xD1 }));
            Assert.False(PacketHelper.verifyChecksum(new byte[0]));
        }

        [Fact]
        public void LoginRefusesAPacketOutOfTurn()
        {
            ServerConnector connector = new ServerConnector();
            // The crypto-list response is refused both while the register-ready response is
            // awaited and in SESSION_READY, as it arrives out of turn there.
            connector.loginState = LOGIN_STATE.RECEIVING_RESPONSE_REGISTER_READY;
            PacketHelper packet = new PacketHelper();
            packet.init(PacketHelper.make(BCMConst.MDM_RESPONSE_CONNECTION_CRYPTO_LIST, "{}"));
            packet.parse();
            Assert.False((bool)Call(connector, "checkIntegrity", packet));

            connector.loginState = LOGIN_STATE.SESSION_READY;
            Assert.False((bool)Call(connector, "checkIntegrity", packet));

            // Once logged in, an unknown message is passed over, a partial one after it waits for
            // the rest on its own, and a bad header ends the session.
            DeviceInfo info = new DeviceInfo();
            connector.setDeviceInfo(ref info);
            // With login COMPLETED, message 2999 is not one the connector acts on; it is skipped
            // and processPacket still returns true.
            connector.loginState = LOGIN_STATE.COMPLETED;
            Assert.True((bool)Call(connector, "processPacket", PacketHelper.make(2999, new byte[4])));
            // The second packet declares eight payload bytes, but only ten of its sixteen bytes
            // arrive: the eight-byte header and two payload bytes. The connector keeps those ten
            // in recvTempQ and records the declared 8 in requireSize.
            Assert.True((bool)Call(connector, "processPacket", PacketHelper.make(2999, new byte[4]).Concat(PacketHelper.make(2999, new byte[8]).Take(10)).ToArray()));
            Assert.Equal(8L, Field<long>(connector, "requireSize"));
            Assert.Equal(10, Field<List<byte>>(connector, "recvTempQ").Count);
            // The buffer is cleared so the next call is not taken as the rest of that partial
            // packet.
            Field<List<byte>>(connector, "recvTempQ").Clear();
            // For a header starting 28 00, processPacket returns false.
            Assert.False((bool)Call(connector, "processPacket", new byte[] { 0x28, 0x00, 1, 0, 0, 0, 0, 0 }));
        }

        [Fact]
        public void SetInformationTakesBgateFromItsFirmwareAndNeedsAModel()
        {
            DeviceInfo info = new DeviceInfo();
            // Type and emulation are both given as 50, yet the bgt_fw_version key turns them into
            // the BGATE values; the NUL after the JSON is accepted.
            Assert.True(info.SetInformation("{\"model_name\":\"B1\",\"serial_number\":\"S\",\"bgt_fw_version\":\"V1\",\"emulation\":\"50\",\"printer_type\":\"50\"}\0"));
            Assert.Equal(BCMConst.PRINTER_TYPE_BGATE, info.PrinterType);
            Assert.Equal(BCMConst.EMULATION_BGATE, info.Emulation);

            // Without that key, the given printer_type 52 is kept.
            Assert.True(info.SetInformation("{\"model_name\":\"P1\",\"serial_number\":\"S2\",\"emulation\":\"50\",\"printer_type\":\"52\"}"));
            Assert.Equal("52", info.PrinterType);

            // A record without model_name is refused and leaves the fields from the last good call
            // untouched, so the serial is still S2.
            Assert.False(info.SetInformation("{\"serial_number\":\"S3\"}"));
            Assert.Equal("S2", info.SerialNumber);
            Assert.False(info.SetInformation("not json"));
        }

        [Fact]
        public void ConfigurationIsReadFromBinaryAndTextCommands()
        {
            // One buffer holds binary escape records, a 1B 41 command between them and text
            // commands ended by carriage returns, and fields are taken from both kinds.
            byte[] data = new byte[] { 0x1B, 0x19, 0x19, 24, 1, 0x1B, 0x41, 0x1B, 0x19, 0x19, 22, 7 }
                .Concat(Encoding.ASCII.GetBytes("^SC9600,8,E,1,X\r^MTD\r")).ToArray();
            JObject json = JObject.Parse(new DeviceInfo().makeJsonConfiguration(data));
            Assert.Equal("ble", (string)json["bt_mode"]);
            Assert.Equal("7", (string)json["power_save_time"]);
            // ^SC gives baud 9600, parity E read as even and flow control X read as xon/xoff; ^MTD
            // gives print_type direct.
            Assert.Equal("9600", (string)json["ser_baudrate"]);
            Assert.Equal("even", (string)json["ser_parity"]);
            Assert.Equal("xon/xoff", (string)json["ser_flowcontrol"]);
            Assert.Equal("direct", (string)json["print_type"]);
        }

        [Fact]
        public void NetworkRecordsParseAndShortOnesReadAsNone()
        {
            byte[] lan = new byte[29];
            // A 29-byte LAN record: bytes 0 to 5 give the MAC in lower-case hex and bytes 6 to 9
            // the IP; bytes 18 and 19 give the port big-endian (0x238C = 9100), byte 23 dhcp, and
            // bytes 24 and 25 the inactivity time (0x0E10 = 3600).
            lan[0] = 0x00; lan[1] = 0x1A; lan[6] = 192; lan[7] = 168; lan[8] = 1; lan[9] = 5;
            lan[18] = 0x23; lan[19] = 0x8C; lan[23] = 1; lan[24] = 0x0E; lan[25] = 0x10;
            JObject json = JObject.Parse(new DeviceInfo().makeJsonLanSettings(lan, 4));
            Assert.Equal("001a00000000", (string)json["mac"]);
            Assert.Equal("192.168.1.5", (string)json["ip"]);
            Assert.Equal(9100, (int)json["port_number"]);
            Assert.Equal(3600, (int)json["inactivity_time"]);
            Assert.Equal(1, (int)json["dhcp"]);

            // Records shorter than expected, 20 bytes for LAN and 619 for WLAN, give network_type
            // none instead of failing.
            Assert.Equal("none", (string)JObject.Parse(new DeviceInfo().makeJsonLanSettings(new byte[20], 4))["network_type"]);
            Assert.Equal("none", (string)JObject.Parse(new DeviceInfo().makeJsonWlanSettings(new byte[619], 4))["network_type"]);
        }

        [Fact]
        public void LabelFirmwareRefusesBadHeaderLengthAndChecksum()
        {
            PrinterConnector printer = new PrinterConnector(true);
            // A section whose fourth header byte is 01 instead of 00 is refused.
            Assert.False(printer.updateLabelFirmware(new byte[] { 0x1B, 0x23, 0x6D, 0x01, 0 }, BCMConst.PRINTER_TYPE_LABEL_DT));
            // One section: 1B 23 6D 00, a byte, length 4 in bytes 5 to 8, two bytes, the sum
            // 0x000A in bytes 11 and 12 (1+2+3+4 = 10), type 20 00, then four data bytes.
            byte[] section = { 0x1B, 0x23, 0x6D, 0x00, 0x00, 0, 0, 0, 4, 0, 0, 0x00, 0x0A, 0x20, 0x00, 1, 2, 3, 4 };
            byte[] tooLong = (byte[])section.Clone();
            // Declaring five data bytes when only four follow is refused.
            tooLong[8] = 5;
            Assert.False(printer.updateLabelFirmware(tooLong, BCMConst.PRINTER_TYPE_LABEL_MOBILE));
            byte[] badSum = (byte[])section.Clone();
            // A sum of 11 instead of 10 is refused.
            badSum[12] = 0x0B;
            Assert.False(printer.updateLabelFirmware(badSum, BCMConst.PRINTER_TYPE_LABEL_MOBILE));
        }

        [Fact]
        public void PackWriteFramesAndStaysSilentBeforeOpen()
        {
            // Port 0 lets the system pick a free port, which is read back to name the target.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string name = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            CYROVIAPortCommon port = new CYROVIAPortCommon();
            int portId = port.CreatePortW(DeviceProtocolCode.ETHERNET, name, 0);
            // Written before OpenPort, the 0xEE byte never reaches the listener; the expected
            // bytes below do not contain it.
            port.packWrite(0, new byte[] { 0xEE }, 1, portId);
            // The test treats any non-zero result as a successful open.
            Assert.NotEqual(0, port.OpenPort(portId, 0, 0, false, true, true));
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                // A count of 2 sends only AA BB of the three bytes, after a two-byte length 00 02,
                // between a fixed lead frame and a fixed end frame.
                port.packWrite(1, new byte[] { 0xAA, 0xBB, 0xCC }, 2, portId);
                byte[] expected = Encoding.ASCII.GetBytes("BXL\0\0\bp\nBXL\n").Concat(new byte[] { 0, 2, 0xAA, 0xBB })
                    .Concat(Encoding.ASCII.GetBytes("BXL\0\0\bq\n")).ToArray();
                byte[] received = new byte[64];
                peer.ReceiveTimeout = 5000;
                int count = 0;
                while (count < expected.Length) count += peer.Client.Receive(received, count, 64 - count, SocketFlags.None);
                Assert.Equal(expected, received.Take(count).ToArray());
            }
            port.ClosePort(portId, 0);
            port.RemovePort(portId, 0);
            listener.Stop();
        }

        [Fact]
        public void SettingsRoundTripAndFallBack()
        {
            SettingManager settings = Service.Settings;
            DeviceInfo info = new DeviceInfo { PortType = DeviceProtocolCode.USB, PortName = "USB001", AuthKey = "K1" };
            info.SetInformation("{\"model_name\":\"RT-1\",\"serial_number\":\"RULEROUND1\",\"fw_version\":\"V9\",\"emulation\":\"30\"}");
            // Saving twice, first with TestDevice true, shows that the second save replaces the
            // stored flag.
            info.TestDevice = true;
            settings.SaveDeviceInfo(info);
            info.TestDevice = false;
            settings.SaveDeviceInfo(info);
            // The serial is matched case-insensitively; after RemoveDevice, GetDeviceInfo returns
            // null.
            DeviceInfo back = settings.GetDeviceInfo(settings.GetSerialNumberList().Single(s => s.ToUpper() == "RULEROUND1"));
            Assert.Equal("RT-1", back.ModelName);
            Assert.Equal("USB001", back.PortName);
            Assert.Equal(DeviceProtocolCode.USB, back.PortType);
            Assert.Equal("K1", back.AuthKey);
            Assert.False(back.TestDevice);
            settings.RemoveDevice("RULEROUND1");
            Assert.Null(settings.GetDeviceInfo("RULEROUND1"));

            string address = settings.ServerAddress;
            int port = settings.ServerPort;
            // A port that is not a number leaves the stored address unchanged as well.
            settings.SaveServerInfo("127.0.0.2", "not a port");
            Assert.Equal(address, settings.ServerAddress);
            // An unreadable port written straight to the registry makes load fall back to 10090.
            SettingManager.WriteRegistry(Service.RegPath, BCMConst.SERVER_PORT, "x");
            settings.load();
            Assert.Equal(10090, settings.ServerPort);
            // The original address and port are saved back for later tests.
            settings.SaveServerInfo(address, port.ToString());
            settings.load();
            Assert.Equal(port, settings.ServerPort);
        }

        [Fact]
        public void SmallHelpersFollowTheirRules()
        {
            // Names are found from a constant's value; a value with no constant gives null.
            Assert.Equal("XPM_SEND_PAUSE", BCMConst.GetConstNameByValue(2020));
            Assert.Null(BCMConst.GetConstNameByValue(-5));
            // For List<int>, Get throws InvalidOperationException instead of returning a value.
            Assert.Throws<InvalidOperationException>(() => BCSingleton<List<int>>.Get());
            Assert.Equal(new byte[] { 0xFC, 0x0A }, Util.HexStringToByteArray("fc0A"));
            // Hex text is read in pairs, with either case; an odd length such as 3 throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Util.HexStringToByteArray("abc"));
            Assert.Equal(42, Util.toInt("42"));
            Assert.Equal(7, Util.toInt((object)null, 7));
            // toInt returns the given fallback for null and for text that is not a number.
            Assert.Equal(7, Util.toInt("x", 7));

            // A file written again holds only the new data.
            string path = System.IO.Path.GetTempFileName();
            Util.writeDataToFile(path, new byte[] { 1, 2, 3, 4 });
            Util.writeDataToFile(path, new byte[] { 9 });
            // The second write replaces the four bytes rather than appending to them or
            // overwriting only the first byte.
            Assert.Equal(new byte[] { 9 }, System.IO.File.ReadAllBytes(path));
        }
    }
}
