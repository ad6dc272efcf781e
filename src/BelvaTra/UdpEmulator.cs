/*
 * Emulates three UDP network devices (label, POS and BGT) that answer a server's discovery and
 * setup broadcasts. The constructor builds one DeviceInfo of each kind and subscribes to the
 * socket, and init then starts it. Every received datagram goes to all three send methods in turn,
 * and each one checks the 18-byte command tag itself. On "__[BMM]__[SVR_FND]" each broadcasts a
 * length-prefixed description of its current device. On "__[BMM]__[SVR_SET]" only the device whose
 * serial matches the payload is registered with BCMMainService, acknowledged, and replaced by a
 * new device with fresh digits, while the shared addingDevice flag holds off other commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalnoTia;

namespace BelvaTra
{
    class UdpEmulator
    {
        private UDPSocket udp;

        private DeviceInfo slcsTestDevice;
        private DeviceInfo posTestDevice;
        private DeviceInfo bgtTestDevice;

        /// <summary>
        /// Set only while an SVR_SET is being handled and cleared on every return path of that
        /// branch, so it blocks discovery replies and further sets only while a set is still in
        /// progress.
        /// </summary>
        private bool addingDevice;

        private String MakeRandomString()
        {
            // Util.random's bound is exclusive, so the value is always five digits, from 10000 to
            // 99999, and its one generator gives devices made in the same tick different digits.
            int randomInt = 10000 + Util.random(90000);
            // Appending "0" up to nine characters turns, for example, 48213 into "482130000", so
            // Substring(0, 5) yields the random part and Substring(0, 6) yields it plus one zero.
            string retString = string.Format("{0:d}",randomInt);
            while(retString.Length != 9)
                retString += "0";
            return retString;
        }

        /// <summary>
        /// Builds the label device; its serial, e.g. "LABEL0U482130000", is the value the SVR_SET
        /// handler later compares against the serial in the received payload.
        /// </summary>
        internal DeviceInfo makeUdpLabelTestDevice()
        {
            String randomDigits = MakeRandomString();
            JsonHelper jsonhelper = new JsonHelper();
            jsonhelper.addKeyValue("model_name", "U-Label-" + randomDigits.Substring(0, 5));
            jsonhelper.addKeyValue("fw_version", "V30.30 EMUL " + randomDigits.Substring(0, 6));
            jsonhelper.addKeyValue("serial_number", "LABEL0U" + randomDigits);
            // The same serial string goes into the constructor and into the JSON given to
            // SetInformation, so both places agree.
            DeviceInfo device = new DeviceInfo("LABEL0U" + randomDigits);
            device.SetInformation(jsonhelper.makeJsonString());
            device.PortName = "UDP" + randomDigits.Substring(0, 5);
            device.PortType = DeviceProtocolCode.ETHERNET_UDP;
            device.UsbDevicePath = "test_port";
            // Unlike the POS and BGT makers, this one also sets IpAddress, from the first address
            // NetHelper reports.
            device.IpAddress = NetHelper.GetLocalIPAddress()[0];
            // The 12 hex digits are turned into the leading bytes of the discovery record by
            // makeUdpLabelTestData.
            device.MacAddress = "fcfcfcfcfcfc";
            device.PrinterStatus = "normal";
            device.TestDevice = true;
            return device;
        }
        /// <summary>
        /// Builds the POS device the same way as the label device, with the "POS000U" serial
        /// prefix, its own firmware text and MAC string, and no IpAddress.
        /// </summary>
        internal DeviceInfo makeUdpPosTestDevice()
        {
            String randomDigits = MakeRandomString();
            JsonHelper jsonhelper = new JsonHelper();
            jsonhelper.addKeyValue("model_name", "U-POS-" + randomDigits.Substring(0, 5));
            jsonhelper.addKeyValue("fw_version", "V50.50 EMUL " + randomDigits.Substring(0, 6));
            jsonhelper.addKeyValue("serial_number", "POS000U" + randomDigits);
            DeviceInfo device = new DeviceInfo("POS000U" + randomDigits);
            device.SetInformation(jsonhelper.makeJsonString());

            device.PortName = "UDP" + randomDigits.Substring(0, 5);
            device.PortType = DeviceProtocolCode.ETHERNET_UDP;
            device.UsbDevicePath = "test_port";
            device.MacAddress = "fbfbfbfbfbfb";
            device.PrinterStatus = "normal";
            device.TestDevice = true;
            return device;
        }
   
        /// <summary>
        /// Builds the BGT device with the "BGT000U" prefix and an extra "bgt_fw_version" key, which
        /// makeUdpBgtTestData sends as an additional field.
        /// </summary>
        internal DeviceInfo makeUdpBgtTestDevice()
        {
            String randomDigits = MakeRandomString();
            JsonHelper jsonhelper = new JsonHelper();
            jsonhelper.addKeyValue("model_name", "U-BGT-" + randomDigits.Substring(0, 5));
            jsonhelper.addKeyValue("fw_version", "V40.40 EMUL " + randomDigits.Substring(0, 6));
            jsonhelper.addKeyValue("bgt_fw_version", "V99.99 BGT " + randomDigits.Substring(0, 6));
            jsonhelper.addKeyValue("serial_number", "BGT000U" + randomDigits);
            DeviceInfo device = new DeviceInfo("BGT000U" + randomDigits);
            device.SetInformation(jsonhelper.makeJsonString());
            device.PortName = "UDP" + randomDigits.Substring(0, 5);
            device.PortType = DeviceProtocolCode.ETHERNET_UDP;
            device.UsbDevicePath = "test_port";
            device.MacAddress = "fafafafafafa";
            device.PrinterStatus = "normal";
            device.TestDevice = true;
            return device;
        }

        #region ##### MAKE_RESPONSE_DATA_UDP #####
        /// <summary>
        /// Lays out the discovery record as MAC bytes, the local IP from Util.getLocalIpAddress
        /// (not info.IpAddress), five header bytes, then each string field as 0x5F, its bytes and a
        /// 0x00 terminator, ending with 0x91 0x00. The caller sends the record length as one byte,
        /// so the record has to stay under 256 bytes.
        /// </summary>
        public static byte[] makeUdpLabelTestData(DeviceInfo info)
        {
            List<byte> byteList = new List<byte>();
            byteList.AddRange(Util.HexStringToByteArray(info.MacAddress));
            byteList.AddRange(Util.getLocalIpAddress());
            byteList.Add(0x30);//type 0
            byteList.Add(0x30);//type 0
            byteList.Add(0x40);
            byteList.Add(0x00);
            byteList.Add(0x00);
            byteList.Add(0x5F);
            byteList.AddRange(Util.toByteArray(info.ModelName));
            byteList.Add(0x00);
            byteList.Add(0x5F);
            byteList.AddRange(Util.toByteArray(info.SerialNumber));
            byteList.Add(0x00);
            byteList.Add(0x5f);
            byteList.AddRange(Util.toByteArray(info.FWVersion));
            byteList.Add(0x00);
            byteList.Add(0x5f);
            byteList.AddRange(Util.toByteArray(info.VendorName));
            byteList.Add(0x00);
            byteList.Add(0x91);
            byteList.Add(0x00);
            return byteList.ToArray<byte>();
        }

        /// <summary>
        /// Same layout as the label record, except that the first two header bytes are 0x50.
        /// </summary>
        public static byte[] makeUdpPosTestData(DeviceInfo info)
        {
            List<byte> byteList = new List<byte>();
            byteList.AddRange(Util.HexStringToByteArray(info.MacAddress));
            byteList.AddRange(Util.getLocalIpAddress());
            byteList.Add(0x50);//type POS
            byteList.Add(0x50);//type POS
            byteList.Add(0x40);
            byteList.Add(0x00);
            byteList.Add(0x00);
            byteList.Add(0x5F);
            byteList.AddRange(Util.toByteArray(info.ModelName));
            byteList.Add(0x00);
            byteList.Add(0x5F);
            byteList.AddRange(Util.toByteArray(info.SerialNumber));
            byteList.Add(0x00);
            byteList.Add(0x5f);
            byteList.AddRange(Util.toByteArray(info.FWVersion));
            byteList.Add(0x00);
            byteList.Add(0x5f);
            byteList.AddRange(Util.toByteArray(info.VendorName));
            byteList.Add(0x00);

            byteList.Add(0x91);
            byteList.Add(0x00);
            return byteList.ToArray<byte>();
        }
  
        /// <summary>
        /// The header starts with three 0x40 bytes instead of two type bytes and 0x40, and a fifth
        /// string field carries BgtFWVersion before the closing 0x91 0x00.
        /// </summary>
        public static byte[] makeUdpBgtTestData(DeviceInfo info)
        {
            List<byte> byteList = new List<byte>();
            byteList.AddRange(Util.HexStringToByteArray(info.MacAddress));
            byteList.AddRange(Util.getLocalIpAddress());
            byteList.Add(0x40);//type Printer
            byteList.Add(0x40);//type Printer
            byteList.Add(0x40);//type Printer
            byteList.Add(0x00);
            byteList.Add(0x00);
            byteList.Add(0x5F);
            byteList.AddRange(Util.toByteArray(info.ModelName));
            byteList.Add(0x00);
            byteList.Add(0x5F);
            byteList.AddRange(Util.toByteArray(info.SerialNumber));
            byteList.Add(0x00);
            byteList.Add(0x5f);
            byteList.AddRange(Util.toByteArray(info.FWVersion));
            byteList.Add(0x00);
            byteList.Add(0x5f);
            byteList.AddRange(Util.toByteArray(info.VendorName));
            byteList.Add(0x00);
            byteList.Add(0x5f);
            byteList.AddRange(Util.toByteArray(info.BgtFWVersion));
            byteList.Add(0x00);

            byteList.Add(0x91);
            byteList.Add(0x00);
            return byteList.ToArray<byte>();
        }
        #endregion
        /// <summary>
        /// addingDevice starts cleared so the first discovery is answered. Each device is created
        /// once here and afterwards only replaced after a successful SVR_SET.
        /// </summary>
        public UdpEmulator()
        {
            addingDevice = false;
            udp = new UDPSocket();
            udp.DataReceived += this.udp_DataReceived;
            slcsTestDevice = makeUdpLabelTestDevice();
            posTestDevice = makeUdpPosTestDevice();
            bgtTestDevice = makeUdpBgtTestDevice();
 
        }
      
        /// <summary>
        /// Closes the socket. Nothing here reopens it, so the emulator cannot be used again after
        /// this call.
        /// </summary>
        public void destroy()
        {
            if (this.udp != null)
            {
                udp.close();
            }
        }

        private  byte[] localIPAddr = new byte[4];

        /// <summary>
        /// The first 18 bytes hold the command tag, which is exactly the length of
        /// "__[BMM]__[SVR_FND]". Every handler sees every datagram, so one discovery yields three
        /// PRT_RSP broadcasts, in the order label, POS, BGT.
        /// </summary>
        void udp_DataReceived(object sender, DataReceiveEventArgs e)
        {
            string recvStr = Util.toString(e.Buffer.Take(18).ToArray());
            Console.WriteLine("Receive UDP : " + recvStr);
            sendSLCSTestDevice(e.Buffer);   // SEND SLCS
            sendPOSTestDevice(e.Buffer);    // SEND POS
            sendBgtTestDevice(e.Buffer);    // SEND BT SCANNER
        }

        #region ##### Send_TEST_Device #####
        private void sendSLCSTestDevice(byte[] recvBuffer)
        {
            // Take(18) on a shorter buffer just gives fewer bytes, so the string cannot equal
            // either tag and the method does nothing.
            String recvStr = Util.toString(recvBuffer.Take(18).ToArray());
            if (recvStr.Equals("__[BMM]__[SVR_FND]"))
            {
                if (this.addingDevice == true)
                {
                    return;
                }
                List<byte> send_byte = new List<byte>();
                send_byte.AddRange(Util.toByteArray("__[BMM]__[PRT_RSP]"));
                byte[] response = makeUdpLabelTestData(this.slcsTestDevice);
                // A one-byte length prefix comes before the record, so the receiver can find where
                // it ends.
                send_byte.Add((byte)response.Length);
                send_byte.AddRange(response);
                udp.sendBroadcast(send_byte.ToArray(), 49000);
            }
            else if (recvStr.Equals("__[BMM]__[SVR_SET]"))
            {
                if (this.addingDevice == true)
                {
                    return;
                }
                this.addingDevice = true;
                // Drops the 18-byte tag and the byte after it. The payload then begins with a
                // 6-byte MAC, a 4-byte server IP and a 2-byte port.
                byte[] recvData = recvBuffer.Skip(19).ToArray();
                int current = 0;
                // 17 bytes is 6 MAC, 4 IP, 2 port and 5 skipped bytes, the offset where the serial
                // starts. Exactly 17 bytes gives an empty serial, which the comparison below
                // rejects.
                if (recvData.Length < 17)
                {
                    this.addingDevice = false;
                    return;
                }
                String log = "UDP Setting data";
                // C# evaluates arguments left to right, so each current++ reads the next byte in
                // order and current ends at 6.
                log += string.Format("\nMAC:{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}", recvData[current++], recvData[current++], recvData[current++], recvData[current++], recvData[current++], recvData[current++]);
                log += string.Format("\nServer IP:{0:d}.{1:d}.{2:d}.{3:d}", recvData[current++], recvData[current++], recvData[current++], recvData[current++]);
                // Port is big-endian: bytes 0xBF, 0x68 give 191 * 256 + 104 = 49000. current ends
                // at 12.
                log += string.Format("\nServer Port:{0:d}", (recvData[current++] * 16 * 16 + recvData[current++]));
                // The five bytes after the port are stepped over without being read, which puts
                // current at 17.
                current += 2;
                current += 2;
                current++;
                List<byte> temp = new List<byte>();
                // Reads the serial up to a 0x00 terminator or the end of the buffer, whichever
                // comes first.
                while (current < recvData.Length && recvData[current] != 0)
                {
                    temp.Add(recvData[current]);
                    current++;
                }
                log += string.Format("\nSerial Number:" + Util.toString(temp.ToArray<byte>()));

                // A different serial means the set is meant for one of the other emulated devices.
                // The flag is cleared and the method returns without logging.
                if (this.slcsTestDevice.SerialNumber != Encoding.ASCII.GetString(temp.ToArray<byte>()))
                {
                    this.addingDevice = false;
                    return;
                }
                Console.WriteLine(log);
                // The device object itself is handed over, and it is replaced just below. That way
                // the next discovery advertises a new serial and this one is not offered again.
                BCSingleton<BCMMainService>.Get().AddUdpDevice(this.slcsTestDevice);
                List<byte> send_byte = new List<byte>();

                send_byte.AddRange(Util.toByteArray("__[BMM]__[SET_RSP]"));
                send_byte.Add(0x00);
                udp.sendBroadcast(send_byte.ToArray(), 49000);
                // The new device gets new random digits, and so a new serial, name, port name and
                // firmware text.
                this.slcsTestDevice = makeUdpLabelTestDevice();
                this.addingDevice = false;
            }

        }

        /// <summary>
        /// Same flow as sendSLCSTestDevice, but it answers for posTestDevice with
        /// makeUdpPosTestData and registers and replaces that device.
        /// </summary>
        private void sendPOSTestDevice(byte[] recvBuffer)
        {
            String recvStr = Util.toString(recvBuffer.Take(18).ToArray());
            if (recvStr.Equals("__[BMM]__[SVR_FND]"))
            {
                if (this.addingDevice == true)
                {
                    return;
                }
                List<byte> send_byte = new List<byte>();
                send_byte.AddRange(Util.toByteArray("__[BMM]__[PRT_RSP]"));
                byte[] response = makeUdpPosTestData(this.posTestDevice);
                send_byte.Add((byte)response.Length);
                send_byte.AddRange(response);
                udp.sendBroadcast(send_byte.ToArray(), 49000);
            }
            else if (recvStr.Equals("__[BMM]__[SVR_SET]"))
            {
                if (this.addingDevice == true)
                {
                    return;
                }
                this.addingDevice = true;
                byte[] recvData = recvBuffer.Skip(19).ToArray();
                int current = 0;
                if (recvData.Length < 17)
                {
                    this.addingDevice = false;
                    return;
                }
                String log = "UDP Setting data";
                log += string.Format("\nMAC:{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}", recvData[current++], recvData[current++], recvData[current++], recvData[current++], recvData[current++], recvData[current++]);
                log += string.Format("\nServer IP:{0:d}.{1:d}.{2:d}.{3:d}", recvData[current++], recvData[current++], recvData[current++], recvData[current++]);
                log += string.Format("\nServer Port:{0:d}", (recvData[current++] * 16 * 16 + recvData[current++]));
                current += 2;
                current += 2;
                current++;
                List<byte> temp = new List<byte>();
                while (current < recvData.Length && recvData[current] != 0)
                {
                    temp.Add(recvData[current]);
                    current++;
                }
                log += string.Format("\nSerial Number:" + Util.toString(temp.ToArray<byte>()));

                if (this.posTestDevice.SerialNumber != Encoding.ASCII.GetString(temp.ToArray<byte>()))
                {
                    this.addingDevice = false;
                    return;
                }
                Console.WriteLine(log);
                BCSingleton<BCMMainService>.Get().AddUdpDevice(this.posTestDevice);
                List<byte> send_byte = new List<byte>();

                send_byte.AddRange(Util.toByteArray("__[BMM]__[SET_RSP]"));
                send_byte.Add(0x00);
                udp.sendBroadcast(send_byte.ToArray(), 49000);
                this.posTestDevice = makeUdpPosTestDevice();
                this.addingDevice = false;
            }
        }
 
        /// <summary>
        /// Same flow as the other two handlers for bgtTestDevice. Because the three run one after
        /// another on each datagram, at most one of them matches a given serial.
        /// </summary>
        private void sendBgtTestDevice(byte[] recvBuffer)
        {
            String recvStr = Util.toString(recvBuffer.Take(18).ToArray());
            if (recvStr.Equals("__[BMM]__[SVR_FND]"))
            {
                if (this.addingDevice == true)
                {
                    return;
                }
                List<byte> send_byte = new List<byte>();
                send_byte.AddRange(Util.toByteArray("__[BMM]__[PRT_RSP]"));
                byte[] response = makeUdpBgtTestData(this.bgtTestDevice);
                send_byte.Add((byte)response.Length);
                send_byte.AddRange(response);
                udp.sendBroadcast(send_byte.ToArray(), 49000);
            }
            else if (recvStr.Equals("__[BMM]__[SVR_SET]"))
            {
                if (this.addingDevice == true)
                {
                    return;
                }
                this.addingDevice = true;
                byte[] recvData = recvBuffer.Skip(19).ToArray();
                int current = 0;
                if (recvData.Length < 17)
                {
                    this.addingDevice = false;
                    return;
                }
                String log = "UDP Setting data";
                log += string.Format("\nMAC:{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}", recvData[current++], recvData[current++], recvData[current++], recvData[current++], recvData[current++], recvData[current++]);
                log += string.Format("\nServer IP:{0:d}.{1:d}.{2:d}.{3:d}", recvData[current++], recvData[current++], recvData[current++], recvData[current++]);
                log += string.Format("\nServer Port:{0:d}", (recvData[current++] * 16 * 16 + recvData[current++]));
                current += 2;
                current += 2;
                current++;
                List<byte> temp = new List<byte>();
                while (current < recvData.Length && recvData[current] != 0)
                {
                    temp.Add(recvData[current]);
                    current++;
                }
                log += string.Format("\nSerial Number:" + Util.toString(temp.ToArray<byte>()));

                if (this.bgtTestDevice.SerialNumber != Encoding.ASCII.GetString(temp.ToArray<byte>()))
                {
                    this.addingDevice = false;
                    return;
                }
                Console.WriteLine(log);
                BCSingleton<BCMMainService>.Get().AddUdpDevice(this.bgtTestDevice);
                List<byte> send_byte = new List<byte>();


                send_byte.AddRange(Util.toByteArray("__[BMM]__[SET_RSP]"));
                send_byte.Add(0x00);
                udp.sendBroadcast(send_byte.ToArray(), 49000);
                this.bgtTestDevice = null;
                this.bgtTestDevice = makeUdpBgtTestDevice();
                this.addingDevice = false;
            }
        }
        #endregion


        /// <summary>
        /// Passes 43337 and 49000 to the socket; 49000 is also the port every reply is broadcast
        /// to.
        /// </summary>
        public void init()
        {
            udp.init(43337, 49000);
        }
    }
}
