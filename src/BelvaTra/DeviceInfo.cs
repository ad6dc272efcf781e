/*
 * Holds one printer's identity and connection details, and for a simulated test device it answers
 * settings inquiries from a registry store keyed by the serial number. SetInformation fills the
 * model, firmware, serial, emulation and printer type from the printer's info JSON. The emulation
 * value then chooses between the label branch and the other branch in the status, base-settings
 * and configuration code. Each make…FromRegistry method returns a JSON reply that echoes
 * bes_inquiry_id alongside registry values or fixed defaults, and InitTestDevInfo and the save
 * methods write those same registry keys. Binary LAN and WLAN setting blocks and mixed binary/text
 * configuration streams are decoded into the same JSON keys. Registry access needs the
 * serial-number constructor, and the file writers name their output after ModelName.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace BelvaTra
{
    public class DeviceInfo
    {
        /// <summary>
        /// Registry store for this device's settings, keyed by its serial number. Only the
        /// one-argument constructor creates it. Every method that reads or writes registry keys
        /// needs an instance built that way, or the member access throws NullReferenceException.
        /// </summary>
        private RegistryHelper _registryHelper;
        /**
         * 제조자이름
         */
        private string vendorName = "SELTETEC";
        /**
         * 일련번호
         */
        private string serialNumber = "";
        /**
         * 품번
         */
        private string productNumber = "";
        /**
         * BGT펌웨어버전
         */
        private string fwVersion = "";
        /// <summary>
        /// Filled by SetInformation from bgt_fw_version. A non-empty value switches the device to
        /// the BGATE emulation and printer type. makePrinterInfoJsonFromRegistry emits it only when
        /// non-empty, and ToString appends it when the printer type is one of the two BGATE types.
        /// </summary>
        private string bgtFWVersion = "";
        /**
         * 모델이름
         */
        private string modelName = "";
        /**
         * 배터리 종류
         */
        private string batteryType = "none";
        /**
         * 지원Interface
         */
        private InterFaceFlag supportInterface = InterFaceFlag.ALL;
        /**
         * 항목1: Device 이름
         */
        private string portName = "";

        private string usbDevicePath = "";
        /**
         * 항목2: 포트종류
         */
        private int portType = 0;
        /// <summary>
        /// Connection sub-type exposed through PortConnType. SetInformation sets it to 1 when the
        /// printer reports a BGT firmware version and otherwise leaves it at its current value.
        /// </summary>
        private int portConnType = 0;
        /**
         * 항목3: 리스너포트
         */
        private int printerListenPort = 9100;
        /**
         * 항목4: MAC주소
         */
        private string macAddress = "cccccccccccc";
        /**
         * 항목5: IP주소
         */
        private string ipAddress = "255.255.255.255";
        /**
         * 항목6: Emul종류
         */
        private string emulation = BCMConst.EMULATION_SLCS;
        /**
         * 항목7: 프린터종류
         */
        private string printerType = BCMConst.PRINTER_TYPE_LABEL_DT;
        /**
         * 항목8: 연결종류
         */
        public string connectionType = BCMConst.CONN_TYPE_XCM_ETH;
        /**
         * 항목9: 인증키
         */
        private string authKey = "";
        /**
         * 상태 
         */
        private string printerStatus = "normal";

        public ulong scheduleRecordKey;
        public ulong scheduleNumberKey;
        /// <summary>
        /// Gate for the LAN and WLAN save methods. While false, saveLanSettingToRegistry and
        /// saveWLanSettingToRegistry return without touching the registry or the disk.
        /// </summary>
        public bool TestDevice = false;

        public bool udpDevice = false;

        public string wlanType = "n";

        /// <summary>
        /// Leaves _registryHelper null and keeps every field at its initializer. On such an
        /// instance, the methods that read or write the registry cannot be used. The byte decoders,
        /// ToString and the properties work as normal.
        /// </summary>
        public DeviceInfo()
        {
        }

        /**
         * 주 생성자
         * @param serialNumber
         */
        public DeviceInfo(string serialNumber)
        {
            // Stores the serial number and replaces the default IP and MAC with values taken from
            // the local machine. It then creates the registry helper for this serial, which every
            // later registry read and write goes through.
            this.serialNumber = serialNumber;
            byte[] ipAddr = CalnoTia.Util.getLocalIpAddress();
            ipAddress = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", ipAddr[0], ipAddr[1], ipAddr[2], ipAddr[3]);
            macAddress = CalnoTia.NetHelper.GetMacAddressFast();
            if (_registryHelper == null)
            {
                _registryHelper = new RegistryHelper(serialNumber);
            }
        }

        /**
         * 스트링화
         * @return
         */
        public override string ToString()
        {
            // Joins eight fields with colons in a fixed order: MAC, IP, emulation, printer type,
            // connection type, model, serial and firmware version. Reordering these lines changes
            // the string every caller receives.
            string sTemp = "";
            sTemp += MacAddress + ":";
            sTemp += IpAddress + ":";
            sTemp += Emulation + ":";
            sTemp += PrinterType + ":";
            sTemp += ConnectionType + ":";
            sTemp += ModelName + ":";
            sTemp += SerialNumber + ":";
            sTemp += FWVersion;
            // BGATE and BGATE_IF devices get a ninth colon-separated field, the BGT firmware
            // version. Other types end at the firmware version without a trailing colon.
            if (printerType == BCMConst.PRINTER_TYPE_BGATE || printerType == BCMConst.PRINTER_TYPE_BGATE_IF)
            {
                sTemp += ":" + BgtFWVersion;
            }

            return sTemp;
        }

        /**
         * 제조자이름(vendor_name)
         * @return
         */
        public string VendorName
        {
            get
            {
                return this.vendorName;
            }
        }

        /**
         * 일련번호(serial_number
         * @return
         */
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
        }

        public string ProductNumber
        {
            get
            {
                return this.productNumber;
            }
        }

        /**
         * BGT펌웨어버전(fw_version)
         * @return
         */

        public string FWVersion
        {
            get
            {
                return this.fwVersion;
            }
        }

        public string BgtFWVersion
        {
            get
            {
                return this.bgtFWVersion;
            }
        }

        /**
         * 모델이름(model_name)
         * @return
         */
        public string ModelName
        {
            get
            {
                return this.modelName;
            }
        }

        /**
         * 배터리종류(battery_type)
         * @return
         */
        public string BatteryType
        {
            get
            {
                return this.batteryType;
            }
        }

        /**
         * 프린터정보 JSON을 해석하여 설정한다.
         * @param printerInfo
         */
        public bool SetInformation(string printerInfo)
        {
            // Null or empty input is rejected before a parser is created, so false means either no
            // text, unparsable text or a missing model name.
            if ((printerInfo == null) || printerInfo == "")
            {
                return false;
            }

            // CR, LF and NUL are removed anywhere in the text, not only at the ends. A reply
            // padded with NULs or split over several lines therefore still parses, and those
            // characters also disappear from inside values.
            printerInfo = printerInfo.Replace("\r", "").Replace("\n", "").Replace("\0", "");
            JsonHelper jsonHelper = new JsonHelper();
            if (!jsonHelper.parse(printerInfo))
            {
                return false;
            }

            // model_name
            modelName = jsonHelper.getValue("model_name").Trim();
            // fw_version
            fwVersion = jsonHelper.getValue("fw_version").Trim();
            // bgt_fw_version
            bgtFWVersion = jsonHelper.getValue("bgt_fw_version").Trim();
            // model_name is the only required key. When this returns false, the model, firmware
            // and BGT firmware fields above have already been overwritten, while serial, product
            // number, emulation and printer type keep their earlier values.
            if (modelName == "")
            {
                return false;
            }
            // serial_number
            serialNumber = jsonHelper.getValue("serial_number").Trim();
            // product_number
            productNumber = jsonHelper.getValue("product_number").Trim();

            // A non-empty BGT firmware version forces BGATE emulation, BGATE printer type and
            // connection sub-type 1, and ignores any emulation or printer_type in the JSON.
            // Otherwise both values are copied from the JSON after trimming.
            if (bgtFWVersion != "")
            {
                portConnType = 1;
                emulation = BCMConst.EMULATION_BGATE;
                printerType = BCMConst.PRINTER_TYPE_BGATE;
            }
            else
            {
                // emulation
                emulation = jsonHelper.getValue("emulation").Trim();
                // printer_type
                printerType = jsonHelper.getValue("printer_type").Trim();
            }
            // battery_type
            if (jsonHelper.getValue("battery_type").Trim() != "")
            {
                // battery_type replaces the current value only when it is present and not blank. A
                // missing key keeps "none", or whatever an earlier successful call stored.
                batteryType = jsonHelper.getValue("battery_type").Trim();
            }
            return true;
        }

        /**
         * 지원인터페이스(support_interface)
         * @return
         */
        public int SupportInterface
        {
            get
            {
                // Returns the flag set as its integer value. The ALL default applies until
                // SetSupportInterface succeeds.
                return (int)this.supportInterface;
            }
        }

        /**
         * 지원인터페이스설정
         * @param baseSetting
         */
        public bool SetSupportInterface(string baseSetting)
        {
            // Reads support_interface from a base-settings JSON, which is the same key name that
            // makeBaseSettingsJsonFromRegistry emits. A parse failure returns false and leaves the
            // current flags in place.
            JsonHelper jsonHelper = new JsonHelper();
            if (!jsonHelper.parse(baseSetting))
            {
                return false;
            }

            // Only this one value is cleaned of CR, LF and NUL and then trimmed; the whole text is
            // parsed as given. A blank value returns false without changing the flags.
            string value = jsonHelper.getValue("support_interface").Replace("\r", "").Replace("\n", "").Replace("\0", "").Trim();
            if (value == "")
            {
                return false;
            }

            // Int32.Parse throws FormatException for non-numeric text and OverflowException
            // outside the int range, and both reach the caller. Any integer is accepted by the
            // enum cast, including combinations that match no defined member.
            supportInterface = (InterFaceFlag)Int32.Parse(value);
            return true;
        }

        /**
         * 항목1: Device 이름({device_name})
         * @return
         */
        public string PortName
        {
            get
            {
                return this.portName;
            }

            set
            {
                this.portName = value;
            }
        }

        public string UsbDevicePath
        {
            get
            {
                return this.usbDevicePath;
            }

            set
            {
                this.usbDevicePath = value;
            }
        }

        /**
         * 항목2: 포트종류({connection_type})
         * @return
         */
        public int PortType
        {
            get
            {
                return this.portType;
            }

            set
            {
                this.portType = value;
            }
        }

        public int PortConnType
        {
            get
            {
                return this.portConnType;
            }

            set
            {
                this.portConnType = value;
            }
        }

        /**
         * 항목3: 리스너포트({listen_port})
         * @return
         */
        public int PrinterListenPort
        {
            get
            {
                return this.printerListenPort;
            }

            set
            {
                this.printerListenPort = value;
            }
        }

        /**
         * 항목4: MAC주소({mac})
         * @return
         */
        public string MacAddress
        {
            get
            {
                return this.macAddress;
            }

            set
            {
                this.macAddress = value;
            }
        }

        /**
         * 항목5: IP주소({ip})
         * @return
         */
        public string IpAddress
        {
            get
            {
                return this.ipAddress;
            }

            set
            {
                this.ipAddress = value;
            }
        }

        /**
         * 항목6: Emul종류({emulation})
         * @return
         */
        public string Emulation
        {
            get
            {
                return this.emulation;
            }

            set
            {
                this.emulation = value;
            }
        }

        /**
         * 항목7: 프린터종류({model})
         * @return
         */
        public string PrinterType
        {
            get
            {
                return this.printerType;
            }

            set
            {
                this.printerType = value;
            }
        }

        /**
         * 항목8: 연결종류({connection_type})
         * @return
         */
        public string ConnectionType
        {
            get
            {
                return this.connectionType;
            }

            set
            {
                this.connectionType = value;
            }
        }

        /**
         * 항목9: 인증키({auth_key})
         * @return
         */
        public string AuthKey
        {
            get
            {
                return this.authKey;
            }

            set
            {
                this.authKey = value;
            }
        }

        /**
         * 상태({PrinterStatus})
         * @return
         */
        public string PrinterStatus
        {
            get
            {
                return this.printerStatus;
            }

            set
            {
                // A null or empty status is ignored, so the last status stays in place.
                // makePrinterStatusJsonFromRegistry writes the field directly and bypasses this
                // check.
                if (value == null || value == "")
                {
                    return;
                }

                this.printerStatus = value;
            }
        }

        /**
         * 인증전문취득
         * @param nonce
         * @return
         */
        public string getSerialNonce(string nonce)
        {
            // Builds the colon-separated text used for the authentication exchange. With no auth
            // key it has three parts, so serial "S1" and nonce "N1" give "S1:N1:" followed by
            // VendorName. With key "K", the same text gets "K:" in front.
            if (this.authKey == "")
            {
                return this.serialNumber + ":" + nonce + ":" + this.VendorName;
            }
            else
            {
                return this.authKey + ":" + this.serialNumber + ":" + nonce + ":" + this.VendorName;
            }
        }

        #region TestDevice
        /// <summary>
        /// Fills the registry with random settings so that a test device can answer every settings
        /// inquiry. Each Util.random(n) result here indexes an n-entry array, so it has to fall
        /// between 0 and n−1.
        /// </summary>
        public void InitTestDevInfo()
        {
            // Numeric settings get random values bounded by the argument, for example darkness
            // under 20, paper width under 864 and paper length under 1200. The key names match
            // those that makeBaseSettingsJsonFromRegistry reads back.
            _registryHelper.writeRegKey("darkness", CalnoTia.Util.random(20));
            _registryHelper.writeRegKey("speed", CalnoTia.Util.random(10));
            String[] printTypes = { "transfer", "direct" };
            _registryHelper.writeRegKey("print_type", printTypes[CalnoTia.Util.random(printTypes.Length)]);
            String[] mediaTypes = { "gap", "continuous", "mark sensing" };
            _registryHelper.writeRegKey("media_type", mediaTypes[CalnoTia.Util.random(mediaTypes.Length)]);
            _registryHelper.writeRegKey("p_width", CalnoTia.Util.random(864));
            _registryHelper.writeRegKey("p_length", CalnoTia.Util.random(1200));
            _registryHelper.writeRegKey("top_margin", CalnoTia.Util.random(30));
            _registryHelper.writeRegKey("left_margin", CalnoTia.Util.random(10));
            String[] orientations = { "t", "b" };
            _registryHelper.writeRegKey("orientation", orientations[CalnoTia.Util.random(orientations.Length)]);
            String[] operationTypes = { "tearoff", "peeloff", "cutter" };
            _registryHelper.writeRegKey("operation_method", operationTypes[CalnoTia.Util.random(operationTypes.Length)]);
            _registryHelper.writeRegKey("tearoff_position", CalnoTia.Util.random(100));
            _registryHelper.writeRegKey("offset", CalnoTia.Util.random(100));
            String[] feedTypes = { "feedlable", "calibrate", "setlength", "nofeed" };
            _registryHelper.writeRegKey("feed_option", feedTypes[CalnoTia.Util.random(feedTypes.Length)]);
            String[] networkTypes = { "none", "ethernet", "wlan" };
            _registryHelper.writeRegKey("network_type", networkTypes[CalnoTia.Util.random(networkTypes.Length)]);
            // The address values are fixed and equal the fallbacks in makeNetworkJsonFromRegistry,
            // so the network reply looks the same whether or not this ran.
            _registryHelper.writeRegKey("mac", "00:15:94:01:02:03");
            _registryHelper.writeRegKey("dhcp", CalnoTia.Util.random(1));
            _registryHelper.writeRegKey("ip", "192.168.192.123");
            _registryHelper.writeRegKey("subnet", "255.255.255.0");
            _registryHelper.writeRegKey("gateway", "192.168.192.254");
            _registryHelper.writeRegKey("port_number", 9100);
            _registryHelper.writeRegKey("inactivity_time", CalnoTia.Util.random(3600));
            _registryHelper.writeRegKey("wlan_ssid", "PRINTER_TEST_AP");
            String[] wlanModes = { "infra", "adhoc", "wi-di", "softap" };
            _registryHelper.writeRegKey("wlan_mode", wlanModes[CalnoTia.Util.random(wlanModes.Length)]);
            String[] wlanAuthentications = { "open", "shared", "wpa-psk", "wpa2-psk", "wpa-eap", "wpa2-eap" };
            _registryHelper.writeRegKey("wlan_authentication", wlanAuthentications[CalnoTia.Util.random(wlanAuthentications.Length)]);
            String[] wlanEncryptionShared = { "none", "wep-64/128" };
            String[] wlanEncryption = { "tkip", "aes", "aes-tkip" };
            // The encryption choice depends on the authentication just written, which is read back
            // from the registry. Open or shared picks none or WEP; every other mode picks TKIP,
            // AES or AES-TKIP.
            if (_registryHelper.readRegKey("wlan_authentication", "") == "open" ||
                _registryHelper.readRegKey("wlan_authentication", "") == "shared")
            {
                _registryHelper.writeRegKey("wlan_encryption", wlanEncryptionShared[CalnoTia.Util.random(wlanEncryptionShared.Length)]);
            }
            else
            {
                _registryHelper.writeRegKey("wlan_encryption", wlanEncryption[CalnoTia.Util.random(wlanEncryption.Length)]);
            }
            // wep64_key is written only when WEP was picked. Otherwise any earlier value stays in
            // the registry and still appears in the network reply.
            if (_registryHelper.readRegKey("wlan_encryption", "") == "wep-64/128")
            {
                _registryHelper.writeRegKey("wep64_key", "12345");
            }
            _registryHelper.writeRegKey("wlan_key", "12345678");
            _registryHelper.writeRegKey("eap_mode", CalnoTia.Util.random(4));
            _registryHelper.writeRegKey("eap_id", "eaptest");
            _registryHelper.writeRegKey("eap_password", "eappassword");
            _registryHelper.writeRegKey("rf_mode", CalnoTia.Util.random(3));
            // bt
            String[] yesno1 = { "y", "n" };
            // Bluetooth keys match the ones makeBluetoothJsonFromRegistry reads. yesno1 supplies
            // the y or n answer for each on/off key.
            _registryHelper.writeRegKey("bt_usage", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("bt_fw_version", "V2.0.4");
            _registryHelper.writeRegKey("bt_mac", "74:f0:1d:01:02:03");
            _registryHelper.writeRegKey("bt_enable", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("bt_name", "TestBluetooth");
            String[] btModes = { "classic", "ble" };
            _registryHelper.writeRegKey("bt_mode", btModes[CalnoTia.Util.random(btModes.Length)]);
            _registryHelper.writeRegKey("bt_enc", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("bt_connmode", CalnoTia.Util.random(3));
            String[] btSSPs = { "disable", "just", "numeric", "passkey" };
            _registryHelper.writeRegKey("bt_ssp", btSSPs[CalnoTia.Util.random(btSSPs.Length)]);
            _registryHelper.writeRegKey("bt_pincode", "0000");
            _registryHelper.writeRegKey("bt_dongle", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            // serial interface
            String[] baudRates = { "9600", "19200", "38400", "57600", "115200" };
            // Serial values are stored as strings from fixed lists, so the serial reply returns
            // one of the listed baud rates, data bits, parities, stop bits and flow controls.
            _registryHelper.writeRegKey("ser_baudrate", baudRates[CalnoTia.Util.random(baudRates.Length)]);
            String[] dataBits = { "5", "6", "7", "8" };
            _registryHelper.writeRegKey("ser_databits", dataBits[CalnoTia.Util.random(dataBits.Length)]);
            String[] parities = { "none", "odd", "even" };
            _registryHelper.writeRegKey("ser_parity", parities[CalnoTia.Util.random(parities.Length)]);
            String[] stopbits = { "1", "2" };
            _registryHelper.writeRegKey("ser_stopbits", stopbits[CalnoTia.Util.random(stopbits.Length)]);
            String[] flowControls = { "none", "hardware", "xon/xoff", "rts/cts" };
            _registryHelper.writeRegKey("ser_flowcontrol", flowControls[CalnoTia.Util.random(flowControls.Length)]);
            // power setting
            _registryHelper.writeRegKey("power_off", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("power_off_time", CalnoTia.Util.random(384)); // unit: minitue, range: 0~384
            _registryHelper.writeRegKey("power_save", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("power_save_time", CalnoTia.Util.random(90)); // unit: sec, range 0~90
            // Resets the stored template list that writeTestTemplate appends to, so after
            // initialisation the template reply carries only the inquiry id.
            _registryHelper.writeRegKey("template", "");
            // SNMP keys match the ones makeSNMPJsonFromRegistry reads. The protocol values use
            // random(1), whose only index-safe result is 0.
            _registryHelper.writeRegKey("snmp", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("snmp_read_key", "public");
            _registryHelper.writeRegKey("snmp_readwrite_key", "private");
            _registryHelper.writeRegKey("snmp_trap_enable", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("snmp_trap_ip", "192.168.0.1");
            _registryHelper.writeRegKey("snmp_trap_key", "private");
            _registryHelper.writeRegKey("snmp_v3_support", yesno1[CalnoTia.Util.random(yesno1.Length)]);
            _registryHelper.writeRegKey("snmp_v3_name", "v3community");
            _registryHelper.writeRegKey("snmp_v3_authen_password", "authen_password");
            _registryHelper.writeRegKey("snmp_v3_privacy_password", "privacy_password");
            _registryHelper.writeRegKey("snmp_v3_authen_protocol", CalnoTia.Util.random(1));
            _registryHelper.writeRegKey("snmp_v3_privacy_protocol", CalnoTia.Util.random(1));
        }
        /**
             * 테스트상태테이블
             * @return
             */
        public string updateStatusTestDev()
        {
            // Picks a status string from a table chosen by emulation. The index is fixed at 0, so
            // both branches return "normal".
            int index = 0;
            if (this.emulation == BCMConst.EMULATION_SLCS)
            {
                string[] sStatus = {
                "normal",
                "cover open",
                "paper empty",
                "cutter jam",
                "tph overheat",
                "motor overheat",
                "battery overheat",
                "autosensing error",
                "ribbon",
                "battery low",
                "standby",
                "printing"};
                new Random();
                index = 0;
                return sStatus[index];
            }
            else
            {
                // This table drops "ribbon" and adds near end, blackMark position, media taken,
                // cashdrawer and feed key. Indexes past 10 exist only in this table.
                string[] sStatus = {
                    "normal",
                    "cover open",
                    "paper empty",
                    "cutter jam",
                    "tph overheat",
                    "motor overheat",
                    "battery overheat",
                    "autosensing error",
                    "battery low",
                    "standby",
                    "printing",
                    "near end",
                    "blackMark position",
                    "media taken",
                    "cashdrawer",
                    "feed key"
                    };
                new Random();
                index = 0;
                return sStatus[index];
            }
        }
        /**
         * 레지스트리에서 프린터인포메이션 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makePrinterInfoJsonFromRegistry(int inquiryId)
        {
            // Identity comes from the fields that SetInformation set, and battery data comes from
            // the registry. product_number and bgt_fw_version are left out when empty, while
            // fw_version and model_name are always present.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            jsonHelper.addKeyValue("serial_number", this.serialNumber);
            if (ProductNumber != "")
            {
                jsonHelper.addKeyValue("product_number", this.ProductNumber);
            }
            jsonHelper.addKeyValue("fw_version", this.fwVersion);
            if (this.BgtFWVersion != "")
            {
                jsonHelper.addKeyValue("bgt_fw_version", this.BgtFWVersion);
            }
            jsonHelper.addKeyValue("model_name", this.modelName);
            // The battery type is read from the registry with "smart" as the default, not from the
            // batteryType field that SetInformation fills. Only a smart battery adds battery_sn to
            // the reply.
            string batteryType = _registryHelper.readRegKey("battery_type", "smart");
            jsonHelper.addKeyValue("battery_type", batteryType);
            if (batteryType == "smart")
            {
                jsonHelper.addKeyValue("battery_sn", _registryHelper.readRegKey("battery_sn", "BATTEST19040001"));
            }
            return jsonHelper.makeJsonString();
        }


        /**
         * 레지스트리에서 프린터상태 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makePrinterStatusJsonFromRegistry(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            // Each call overwrites printerStatus with the test-table result, so a status set
            // through the PrinterStatus property does not survive a status inquiry.
            printerStatus = updateStatusTestDev();
            jsonHelper.addKeyValue("printer_status", printerStatus);
            // battery_level is left out when the registry lacks it or holds "0". The reply
            // therefore carries a level only for a stored nonzero value.
            string batteryLevel = _registryHelper.readRegKey("battery_level", "0");
            if (batteryLevel != "0")
            {
                jsonHelper.addKeyValue("battery_level", batteryLevel);
            }
            return jsonHelper.makeJsonString();
        }



        /**
         * 레지스트리에서 통계향목 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeStatisticJsonFromRegistry(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            // Each usage figure falls back to a fixed default when the registry has no value, so a
            // fresh test device reports 80, 100, 100, 50, 50 and 50.
            jsonHelper.addKeyValue("memory_used", _registryHelper.readRegKey("memory_used", "80"));
            jsonHelper.addKeyValue("motor_usage", _registryHelper.readRegKey("motor_usage", "100"));
            jsonHelper.addKeyValue("tph_usage", _registryHelper.readRegKey("tph_usage", "100"));
            jsonHelper.addKeyValue("cutter_usage", _registryHelper.readRegKey("cutter_usage", "50"));
            jsonHelper.addKeyValue("tph_percentage", _registryHelper.readRegKey("tph_percentage", "50"));
            jsonHelper.addKeyValue("cutter_percentage", _registryHelper.readRegKey("cutter_percentage", "50"));
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 기본설정 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeBaseSettingsJsonFromRegistry(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            // Label (SLCS) emulation reports the label media keys. Any other emulation reports the
            // cutting, buzzer and paper-saving keys with their own defaults, for example darkness
            // 10 versus 3 and speed 10 versus 5.
            if (emulation == BCMConst.EMULATION_SLCS)
            {
                jsonHelper.addKeyValue("darkness", _registryHelper.readRegKey("darkness", "10"));
                jsonHelper.addKeyValue("speed", _registryHelper.readRegKey("speed", "10"));
                jsonHelper.addKeyValue("print_type", _registryHelper.readRegKey("print_type", "transfer"));
                jsonHelper.addKeyValue("media_type", _registryHelper.readRegKey("media_type", "gap"));
                jsonHelper.addKeyValue("p_width", _registryHelper.readRegKey("p_width", "864"));
                jsonHelper.addKeyValue("p_length", _registryHelper.readRegKey("p_length", "1200"));
                jsonHelper.addKeyValue("left_margin", _registryHelper.readRegKey("left_margin", "0"));
                jsonHelper.addKeyValue("top_margin", _registryHelper.readRegKey("top_margin", "0"));
                jsonHelper.addKeyValue("orientation", _registryHelper.readRegKey("orientation", "t"));
                jsonHelper.addKeyValue("operation_method", _registryHelper.readRegKey("operation_method", "tearoff"));
                jsonHelper.addKeyValue("tearoff_position", _registryHelper.readRegKey("tearoff_position", "10"));
                jsonHelper.addKeyValue("offset", _registryHelper.readRegKey("offset", "10"));
                jsonHelper.addKeyValue("feed_option", _registryHelper.readRegKey("feed_option", "nofeed"));
            }
            else
            {
                jsonHelper.addKeyValue("darkness", _registryHelper.readRegKey("darkness", "3"));
                jsonHelper.addKeyValue("speed", _registryHelper.readRegKey("speed", "5"));
                jsonHelper.addKeyValue("cutting", _registryHelper.readRegKey("cutting", "partial"));
                jsonHelper.addKeyValue("buzzer_after_cut", _registryHelper.readRegKey("buzzer_after_cut", "no"));
                jsonHelper.addKeyValue("buzzer_count", _registryHelper.readRegKey("buzzer_count", "3"));
                jsonHelper.addKeyValue("paper_saving_level", _registryHelper.readRegKey("paper_saving_level", "1"));
                jsonHelper.addKeyValue("paper_saving_correction_cut", _registryHelper.readRegKey("paper_saving_correction_cut", "y"));
            }
            // support_interface is added for every emulation and defaults to 127 when the registry
            // lacks it. SetSupportInterface parses this key back as an integer.
            jsonHelper.addKeyValue("support_interface", _registryHelper.readRegKey("support_interface", (127).ToString()));
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 네트워크JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeNetworkJsonFromRegistry(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            // With network type "none", which is also the default for a missing key, the reply
            // holds only bes_inquiry_id.
            string networkType = _registryHelper.readRegKey("network_type", "none");
            if (networkType != "none")
            {
                jsonHelper.addKeyValue("network_type", networkType);
                jsonHelper.addKeyValue("net_fw_version", _registryHelper.readRegKey("net_fw_version", "V02.03(2305)"));
                jsonHelper.addKeyValue("mac", _registryHelper.readRegKey("mac", "00:15:94:01:02:03"));
                jsonHelper.addKeyValue("dhcp", _registryHelper.readRegKey("dhcp", "0"));
                jsonHelper.addKeyValue("ip", _registryHelper.readRegKey("ip", "192.168.192.123"));
                jsonHelper.addKeyValue("subnet", _registryHelper.readRegKey("subnet", "255.255.255.0"));
                jsonHelper.addKeyValue("gateway", _registryHelper.readRegKey("gateway", "192.168.192.254"));
                jsonHelper.addKeyValue("dns", _registryHelper.readRegKey("dns", "8.8.8.8"));
                jsonHelper.addKeyValue("port_number", _registryHelper.readRegKey("port_number", "9100"));
                jsonHelper.addKeyValue("inactivity_time", _registryHelper.readRegKey("inactivity_time", "0"));
                // Only wlan adds the wireless keys; ethernet stops at the address, port and
                // timeout keys.
                if (networkType == "wlan")
                {
                    jsonHelper.addKeyValue("wlan_ssid", _registryHelper.readRegKey("wlan_ssid", ""));
                    jsonHelper.addKeyValue("wlan_mode", _registryHelper.readRegKey("wlan_mode", ""));
                    jsonHelper.addKeyValue("wlan_authentication", _registryHelper.readRegKey("wlan_authentication", ""));
                    jsonHelper.addKeyValue("wlan_encryption", _registryHelper.readRegKey("wlan_encryption", ""));
                    jsonHelper.addKeyValue("wep64_key", _registryHelper.readRegKey("wep64_key", ""));
                    jsonHelper.addKeyValue("wlan_key", _registryHelper.readRegKey("wlan_key", ""));
                    jsonHelper.addKeyValue("eap_mode", _registryHelper.readRegKey("eap_mode", "0"));
                    jsonHelper.addKeyValue("eap_id", _registryHelper.readRegKey("eap_id", ""));
                    jsonHelper.addKeyValue("eap_password", _registryHelper.readRegKey("eap_password", ""));
                    jsonHelper.addKeyValue("rf_mode", _registryHelper.readRegKey("rf_mode", "0"));
                }
                // The login keys are appended for both ethernet and wlan, with fixed fallbacks
                // when they are missing.
                jsonHelper.addKeyValue("user_id", _registryHelper.readRegKey("user_id", "admin"));
                jsonHelper.addKeyValue("user_password", _registryHelper.readRegKey("user_password", "password"));
            }
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 BLUETOOTH JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeBluetoothJsonFromRegistry(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            // Every Bluetooth key falls back to "n", a fixed MAC or an empty string, so the reply
            // always has the same eleven keys plus the inquiry id.
            jsonHelper.addKeyValue("bt_usage", _registryHelper.readRegKey("bt_usage", "n"));
            jsonHelper.addKeyValue("bt_fw_version", _registryHelper.readRegKey("bt_fw_version", "n"));
            jsonHelper.addKeyValue("bt_mac", _registryHelper.readRegKey("bt_mac", "74:F0:7D:01:02:03"));
            jsonHelper.addKeyValue("bt_enable", _registryHelper.readRegKey("bt_enable", "n"));
            jsonHelper.addKeyValue("bt_name", _registryHelper.readRegKey("bt_name", ""));
            jsonHelper.addKeyValue("bt_mode", _registryHelper.readRegKey("bt_mode", ""));
            jsonHelper.addKeyValue("bt_enc", _registryHelper.readRegKey("bt_enc", ""));
            jsonHelper.addKeyValue("bt_connmode", _registryHelper.readRegKey("bt_connmode", ""));
            jsonHelper.addKeyValue("bt_ssp", _registryHelper.readRegKey("bt_ssp", ""));
            jsonHelper.addKeyValue("bt_pincode", _registryHelper.readRegKey("bt_pincode", ""));
            jsonHelper.addKeyValue("bt_dongle", _registryHelper.readRegKey("bt_dongle", "n"));
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 SERIAL JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeSerialJsonFromRegistry(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            // When keys are missing, the defaults describe 115200 baud, 8 data bits, 1 stop bit,
            // no parity and hardware flow control.
            jsonHelper.addKeyValue("ser_set_mode", _registryHelper.readRegKey("ser_set_mode", "msw"));
            jsonHelper.addKeyValue("ser_baudrate", _registryHelper.readRegKey("ser_baudrate", "115200"));
            jsonHelper.addKeyValue("ser_databits", _registryHelper.readRegKey("ser_databits", "8"));
            jsonHelper.addKeyValue("ser_stopbits", _registryHelper.readRegKey("ser_stopbits", "1"));
            jsonHelper.addKeyValue("ser_parity", _registryHelper.readRegKey("ser_parity", "none"));
            jsonHelper.addKeyValue("ser_flowcontrol", _registryHelper.readRegKey("ser_flowcontrol", "hardware"));
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 POWER JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makePowerJsonFromRegistry(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            // Power-save and power-off flags default to "n" and their times default to "0".
            // makeJsonConfiguration produces the same four keys from binary commands.
            jsonHelper.addKeyValue("power_save", _registryHelper.readRegKey("power_save", "n"));
            jsonHelper.addKeyValue("power_save_time", _registryHelper.readRegKey("power_save_time", "0"));
            jsonHelper.addKeyValue("power_off", _registryHelper.readRegKey("power_off", "n"));
            jsonHelper.addKeyValue("power_off_time", _registryHelper.readRegKey("power_off_time", "0"));
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 템플릿들명을 JSON에 넣어서 돌려준다.
         * @param inquiryId
         * @return
         */
        public string makeTemplateJsonFromRegistry(int inquiryId)
        {
            // The stored list is split on "|" with empty entries dropped, so "a||b" gives
            // template1 = a and template2 = b. An empty list yields only bes_inquiry_id.
            string template = _registryHelper.readRegKey("template", "");
            string[] tmplArray = template.Split(new String[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            JsonHelper jsonHelper = new JsonHelper();

            if (tmplArray.Length > 0)
            {
                int index = 1;
                foreach (string tmpl in tmplArray)
                {
                    // index++ is applied after the concatenation, so numbering starts at template1
                    // and increases by one per non-empty entry.
                    jsonHelper.addKeyValue("template" + index++, tmpl);
                }
            }
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 NV이미지정보 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeNvImageJsonFromRegistry(int inquiryId)
        {
            // Both NV keys fall back to empty strings, so the reply always carries them.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            jsonHelper.addKeyValue("nv_list", _registryHelper.readRegKey("nv_list", ""));
            jsonHelper.addKeyValue("nv_memory", _registryHelper.readRegKey("nv_memory", ""));
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 BGT주변기기설정 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeBgtPeripheralJsonFromRegistry(int inquiryId)
        {
            // Echoes only the inquiry id; no peripheral keys are added.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 BGT시리얼설정 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeBgtSerialJsonFromRegistry(int inquiryId)
        {
            // Like the peripheral reply, this carries only the inquiry id.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 BGT추가설정 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeBgtCustomJsonFromRegistry(int inquiryId)
        {
            // Also returns only the inquiry id, with no custom keys.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 SNMP설정 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeSNMPJsonFromRegistry(int inquiryId)
        {
            // Each SNMP key falls back to a fixed test value. The key set matches what
            // InitTestDevInfo writes.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            jsonHelper.addKeyValue("snmp", _registryHelper.readRegKey("snmp", "y"));
            jsonHelper.addKeyValue("snmp_read_key", _registryHelper.readRegKey("snmp_read_key", "public"));
            jsonHelper.addKeyValue("snmp_readwrite_key", _registryHelper.readRegKey("snmp_readwrite_key", "private"));
            jsonHelper.addKeyValue("snmp_trap_enable", _registryHelper.readRegKey("snmp_trap_enable", "y"));
            jsonHelper.addKeyValue("snmp_trap_ip", _registryHelper.readRegKey("snmp_trap_ip", "192.168.0.1"));
            jsonHelper.addKeyValue("snmp_trap_key", _registryHelper.readRegKey("snmp_trap_key", "private"));
            jsonHelper.addKeyValue("snmp_v3_support", _registryHelper.readRegKey("snmp_v3_support", "y"));
            jsonHelper.addKeyValue("snmp_v3_name", _registryHelper.readRegKey("snmp_v3_name", "v3community"));
            jsonHelper.addKeyValue("snmp_v3_authen_password", _registryHelper.readRegKey("snmp_v3_authen_password", "authen_password"));
            jsonHelper.addKeyValue("snmp_v3_privacy_password", _registryHelper.readRegKey("snmp_v3_privacy_password", "privacy_password"));
            jsonHelper.addKeyValue("snmp_v3_authen_protocol", _registryHelper.readRegKey("snmp_v3_authen_protocol", "0"));
            jsonHelper.addKeyValue("snmp_v3_privacy_protocol", _registryHelper.readRegKey("snmp_v3_privacy_protocol", "0"));
            return jsonHelper.makeJsonString();
        }

        /**
         * 레지스트리에서 BATTERY 설정 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeBatteryJsonFromRegistry(int inquiryId)
        {
            // Every battery field falls back to a fixed test value when missing. Unlike the
            // printer-info reply, battery_sn is included whatever the battery type.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            jsonHelper.addKeyValue("battery_sn", _registryHelper.readRegKey("battery_sn", "BAT19030001"));
            jsonHelper.addKeyValue("battery_temp", _registryHelper.readRegKey("battery_temp", (40).ToString()));
            jsonHelper.addKeyValue("battery_level", _registryHelper.readRegKey("battery_level", (78).ToString()));
            jsonHelper.addKeyValue("battery_voltage", _registryHelper.readRegKey("battery_voltage", "12.1"));
            jsonHelper.addKeyValue("battery_current", _registryHelper.readRegKey("battery_current", "3.2"));
            jsonHelper.addKeyValue("battery_status", _registryHelper.readRegKey("battery_status", "normal"));
            jsonHelper.addKeyValue("battery_recycle", _registryHelper.readRegKey("battery_recycle", (789).ToString()));
            jsonHelper.addKeyValue("battery_date", _registryHelper.readRegKey("battery_date", "2019-05-05"));
            jsonHelper.addKeyValue("battery_vendor", _registryHelper.readRegKey("battery_vendor", "TEST_VENDOR"));
            jsonHelper.addKeyValue("battery_name", _registryHelper.readRegKey("battery_name", "TEST_BATTERY"));
            jsonHelper.addKeyValue("battery_fg_data_version", _registryHelper.readRegKey("battery_fg_data_version", "DFSDFHF"));
            jsonHelper.addKeyValue("battery_safety_status", _registryHelper.readRegKey("battery_safety_status", "arkjfadf"));
            jsonHelper.addKeyValue("battery_operation_status", _registryHelper.readRegKey("battery_operation_status", "asdfoiaudf"));
            jsonHelper.addKeyValue("battery_fg_fw_version", _registryHelper.readRegKey("battery_fg_fw_version", "BAT_V01.00"));
            return jsonHelper.makeJsonString();
        }

        /**
         * DIP스위치 설정 JSON을 생성한다.
         * @param inquiryId
         * @return
         */
        public string makeDipSwitchJsonFromRegistry(int inquiryId)
        {
            // Reports a fixed on/off pattern for switches 1-1 to 2-8 without reading the registry,
            // so every call returns the same values.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            jsonHelper.addKeyValue("1-1", "on");
            jsonHelper.addKeyValue("1-2", "off");
            jsonHelper.addKeyValue("1-3", "on");
            jsonHelper.addKeyValue("1-4", "on");
            jsonHelper.addKeyValue("1-5", "on");
            jsonHelper.addKeyValue("1-6", "off");
            jsonHelper.addKeyValue("1-7", "on");
            jsonHelper.addKeyValue("1-8", "off");
            jsonHelper.addKeyValue("2-1", "on");
            jsonHelper.addKeyValue("2-2", "on");
            jsonHelper.addKeyValue("2-3", "off");
            jsonHelper.addKeyValue("2-4", "on");
            jsonHelper.addKeyValue("2-5", "off");
            jsonHelper.addKeyValue("2-6", "off");
            jsonHelper.addKeyValue("2-7", "on");
            jsonHelper.addKeyValue("2-8", "on");
            return jsonHelper.makeJsonString();
        }
        #endregion

        /**
         * ESC/POS Scheduled Configuration 실행을 처리를 한다.
         * @param cfgData
         * @return
         */
        public string makeJsonConfiguration(byte[] cfgData)
        {
            // Works in two passes over the same buffer. The first scans for binary sequences that
            // start with 0x1b 0x19 0x19 and turns the sub-code byte that follows into bt_mode or
            // power keys. The second decodes what remains of the buffer as text lines of caret and
            // tilde commands into label and serial settings.
            JsonHelper jsonHelper = new JsonHelper();
            try
            {
                // A sequence cut off at the end of the buffer throws IndexOutOfRangeException,
                // which ends the binary pass. Keys already added stay, and the text pass still
                // runs on cfgData as it was last trimmed.
                int idx = 0;
                int ssl;
                // Each handled sequence trims cfgData to the bytes after it and restarts at 0. The
                // text pass therefore sees only the bytes after the last handled sequence; bytes
                // before it are no longer in the buffer.
                while (idx < cfgData.Length)
                {
                    // idx++ inside each comparison consumes the byte even when it does not match,
                    // so a mismatch resumes scanning at the following byte.
                    if (cfgData[idx++] == 0x1b)
                    {
                        if (cfgData[idx++] == 0x19)
                        {
                            if (cfgData[idx++] == 0x19)
                            {
                                // Sub-code 24 maps value 0 to classic and 1 to ble. Any other
                                // value adds no key, but the value byte is still consumed.
                                if (cfgData[idx] == 24)
                                { // BT Mode
                                    idx++;
                                    if (cfgData[idx] == 0)
                                    {
                                        jsonHelper.addKeyValue("bt_mode", "classic");
                                    }
                                    else if (cfgData[idx] == 1)
                                    {
                                        jsonHelper.addKeyValue("bt_mode", "ble");
                                    }
                                    idx++;
                                }
                                else if (cfgData[idx] == 19)
                                { // Power Off
                                    // Sub-codes 19 and 21 follow the same pattern: 0 gives "n", 1
                                    // gives "y", and any other value is skipped without a key.
                                    idx++;
                                    if (cfgData[idx] == 0)
                                    {
                                        jsonHelper.addKeyValue("power_off", "n");
                                    }
                                    else if (cfgData[idx] == 1)
                                    {
                                        jsonHelper.addKeyValue("power_off", "y");
                                    }
                                    idx++;
                                }
                                else if (cfgData[idx] == 20)
                                { // Power Off Time
                                    idx++;
                                    // Power-off time is two bytes with the high byte first, so
                                    // 0x01 0x2C gives 1 × 256 + 44 = 300.
                                    ssl = cfgData[idx] * 256 + cfgData[idx + 1];
                                    jsonHelper.addKeyValue("power_off_time", (ssl).ToString());
                                    idx++;
                                    idx++;
                                }
                                else if (cfgData[idx] == 21)
                                { // Power Save
                                    idx++;
                                    if (cfgData[idx] == 0)
                                    {
                                        jsonHelper.addKeyValue("power_save", "n");
                                    }
                                    else if (cfgData[idx] == 1)
                                    {
                                        jsonHelper.addKeyValue("power_save", "y");
                                    }
                                    idx++;
                                }
                                else if (cfgData[idx] == 22)
                                { // Power Save Time
                                    idx++;
                                    // Power-save time is a single byte, so it ranges from 0 to
                                    // 255.
                                    jsonHelper.addKeyValue("power_save_time", (cfgData[idx]).ToString());
                                    idx++;
                                }
                                // An unknown sub-code after the prefix is not consumed. Trimming
                                // leaves it as the first byte, and scanning resumes there.
                                cfgData = cfgData.Skip(idx).ToArray();
                                idx = 0;
                            }
                        }
                        else if (cfgData[idx - 1] == 0x1c)
                        {
                            if (cfgData[idx++] == 0x4a)
                            {
                                char hci_state = (char)cfgData[idx];
                            }
                        }
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
            }

            // The remaining bytes are turned into text and split on CR only, so each command must
            // end with a carriage return. Commands separated only by LF reach the checks below as
            // a single line.
            string str = CalnoTia.Util.toString(cfgData);
            string[] arr = str.Split(new String[] { "\r" }, StringSplitOptions.None);
            // The checks form one else-if chain, so each line yields at most one key and earlier
            // checks win: a line with both ^PW and ^LL reports only p_width. The final "SM" test
            // has no caret, so it matches any remaining line that contains those letters.
            foreach (string s in arr)
            {
                string ss = "";
                if (s.Contains("^SC"))
                {
                    // "^SC9600,8,N,1,X" gives baud 9600, 8 data bits, parity none, 1 stop bit and
                    // xon/xoff. Fewer than five fields make sarr[2] to sarr[4] throw
                    // IndexOutOfRangeException, and this pass does not catch it.
                    ss = s.Substring(s.IndexOf("^SC") + 3);
                    string[] sarr = ss.Split(new String[] { "," }, StringSplitOptions.None);
                    jsonHelper.addKeyValue("ser_baudrate", sarr[0]);
                    jsonHelper.addKeyValue("ser_databits", sarr[1]);
                    // Only O and E are mapped; any other letter, such as N, is reported as none.
                    if (sarr[2] == "O")
                    {
                        jsonHelper.addKeyValue("ser_parity", "odd");
                    }
                    else if (sarr[2] == "E")
                    {
                        jsonHelper.addKeyValue("ser_parity", "even");
                    }
                    else
                    {
                        jsonHelper.addKeyValue("ser_parity", "none");
                    }

                    jsonHelper.addKeyValue("ser_stopbits", sarr[3]);
                    // X maps to xon/xoff and R maps to rts/cts; every other letter is reported as
                    // hardware.
                    if (sarr[4] == "X")
                    {
                        jsonHelper.addKeyValue("ser_flowcontrol", "xon/xoff");
                    }
                    else if (sarr[4] == "R")
                    {
                        jsonHelper.addKeyValue("ser_flowcontrol", "rts/cts");
                    }
                    else
                    {
                        jsonHelper.addKeyValue("ser_flowcontrol", "hardware");
                    }
                }
                else if (s.Contains("~SD"))
                { //darkness
                    // ~SD and the other prefix commands take everything after the three-character
                    // code as the value, so "~SD15" gives darkness "15". Trailing spaces are kept.
                    ss = s.Substring(s.IndexOf("~SD") + 3);
                    jsonHelper.addKeyValue("darkness", ss);
                }
                else if (s.Contains("~TA"))
                {
                    ss = s.Substring(s.IndexOf("~TA") + 3);
                    jsonHelper.addKeyValue("tearoff_position", ss);
                }
                else if (s.Contains("^PW"))
                {
                    ss = s.Substring(s.IndexOf("^PW") + 3);
                    jsonHelper.addKeyValue("p_width", ss);
                }
                else if (s.Contains("^LL"))
                {
                    ss = s.Substring(s.IndexOf("^LL") + 3);
                    jsonHelper.addKeyValue("p_length", ss);
                }
                else if (s.Contains("^PO"))
                {
                    if (s.Contains("N"))
                    {
                        jsonHelper.addKeyValue("orientation", "t");
                    }
                    else if (s.Contains("I"))
                    {
                        jsonHelper.addKeyValue("orientation", "b");
                    }
                }
                else if (s.Contains("^PR"))
                {
                    // ^PR keeps only the text after the first comma, so "^PR2,4" gives speed "4".
                    // With no comma, IndexOf returns -1 and the whole line, including ^PR, becomes
                    // the value.
                    ss = s.Substring(s.IndexOf(",") + 1);
                    jsonHelper.addKeyValue("speed", ss);
                }
                else if (s.Contains("^MT"))
                {
                    if (s.Contains("^MTT"))
                    {
                        jsonHelper.addKeyValue("print_type", "transfer");
                    }
                    else if (s.Contains("^MTD"))
                    {
                        jsonHelper.addKeyValue("print_type", "direct");
                    }
                }
                else if (s.Contains("^MYN"))
                {
                    // gap comes from ^MYN, continuous from ^MNN and mark sensing from ^MNMD. A ^MN
                    // line of any other form adds no media_type.
                    jsonHelper.addKeyValue("media_type", "gap");
                }
                else if (s.Contains("^MN"))
                {
                    if (s.Contains("^MNN"))
                    {
                        jsonHelper.addKeyValue("media_type", "continuous");
                    }
                    else if (s.Contains("^MNMD"))
                    {
                        jsonHelper.addKeyValue("media_type", "mark sensing");
                    }
                }
                else if (s.Contains("^LT"))
                {
                    ss = s.Substring(s.IndexOf("^LT") + 3);
                    jsonHelper.addKeyValue("offset", ss);
                }
                else if (s.Contains("^MM"))
                {
                    // Only the T, P and C forms followed by ",N" are mapped; any other ^MM form
                    // adds no operation_method.
                    if (s.Contains("^MMT,N"))
                    {
                        jsonHelper.addKeyValue("operation_method", "tearoff");
                    }
                    else if (s.Contains("^MMP,N"))
                    {
                        jsonHelper.addKeyValue("operation_method", "peeloff");
                    }
                    else if (s.Contains("^MMC,N"))
                    {
                        jsonHelper.addKeyValue("operation_method", "cutter");
                    }
                }
                else if (s.Contains("^MF"))
                {
                    // Each ^MF form has to repeat its letter after the comma, as in ^MFC,C for
                    // calibrate, or no feed_option is added.
                    if (s.Contains("^MFF,F"))
                    {
                        jsonHelper.addKeyValue("feed_option", "feedlabel");
                    }
                    else if (s.Contains("^MFC,C"))
                    {
                        jsonHelper.addKeyValue("feed_option", "calibrate");
                    }
                    else if (s.Contains("^MFL,L"))
                    {
                        jsonHelper.addKeyValue("feed_option", "setlength");
                    }
                    else if (s.Contains("^MFN,N"))
                    {
                        jsonHelper.addKeyValue("feed_option", "nofeed");
                    }
                }
                else if (s.Contains("SM"))
                {
                    // The value is split at the first comma, so "^SM12,5" gives top_margin "12"
                    // and left_margin "5". The comma has to come after SM; otherwise the computed
                    // length is negative and Substring throws ArgumentOutOfRangeException.
                    int commaIdx = s.IndexOf(",");
                    ss = s.Substring(s.IndexOf("SM") + 2, commaIdx - s.IndexOf("SM") - 2);
                    jsonHelper.addKeyValue("top_margin", ss);
                    ss = s.Substring(s.IndexOf(",") + 1);
                    jsonHelper.addKeyValue("left_margin", ss);
                }
            }
            return jsonHelper.makeJsonString();
        }

        /**
         * Configuration설정을 레지스터에 쓰고, JSON파일을 생성한다.
         * @param jsonStr
         * @return
         */
        public void saveConfigurationToRegistry(string jsonStr)
        {
            // Registry keys are written only when the JSON parses and the emulation is SLCS. The
            // file below is written in every case, from whatever the helper holds.
            JsonHelper jsonHelper = new JsonHelper();
            if (jsonHelper.parse(jsonStr))
            {
                if (emulation == BCMConst.EMULATION_SLCS)
                {
                    // Every listed key is written whether or not the JSON contains it, so a
                    // missing key stores whatever getValue returns for it.
                    _registryHelper.writeRegKey("darkness", jsonHelper.getValue("darkness"));
                    _registryHelper.writeRegKey("speed", jsonHelper.getValue("speed"));
                    _registryHelper.writeRegKey("print_type", jsonHelper.getValue("print_type"));
                    _registryHelper.writeRegKey("media_type", jsonHelper.getValue("media_type"));
                    _registryHelper.writeRegKey("p_width", jsonHelper.getValue("p_width"));
                    _registryHelper.writeRegKey("p_length", jsonHelper.getValue("p_length"));
                    _registryHelper.writeRegKey("top_margin", jsonHelper.getValue("top_margin"));
                    _registryHelper.writeRegKey("left_margin", jsonHelper.getValue("left_margin"));
                    _registryHelper.writeRegKey("orientation", jsonHelper.getValue("orientation"));
                    _registryHelper.writeRegKey("operation_method", jsonHelper.getValue("operation_method"));
                    _registryHelper.writeRegKey("tearoff_position", jsonHelper.getValue("tearoff_position"));
                    _registryHelper.writeRegKey("offset", jsonHelper.getValue("offset"));
                    _registryHelper.writeRegKey("feed_option", jsonHelper.getValue("feed_option"));
                    _registryHelper.writeRegKey("ser_baudrate", jsonHelper.getValue("ser_baudrate"));
                    _registryHelper.writeRegKey("ser_databits", jsonHelper.getValue("ser_databits"));
                    _registryHelper.writeRegKey("ser_parity", jsonHelper.getValue("ser_parity"));
                    _registryHelper.writeRegKey("ser_stopbits", jsonHelper.getValue("ser_stopbits"));
                    _registryHelper.writeRegKey("ser_flowcontrol", jsonHelper.getValue("ser_flowcontrol"));
                }
            }
            // The path is the sanitized model name, a backslash, a prefix and a timestamp of
            // two-digit year, month, day, hour, minute and second. Two saves in the same second
            // build the same name.
            string fileName = toPathSegment(ModelName) + "\\configuration_" + DateTime.Now.ToString("yyMMddHHmmss") + ".txt";
            CalnoTia.Util.writeDataToFile(fileName, jsonHelper.makeJsonBuffer());
        }

        /**
         * 유선랜설정 바이트정보를 JSON으로 만들어 리턴한다.
         * @param lan_setting
         * @return
         */
        public string makeJsonLanSettings(byte[] lan_setting, int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            // Input shorter than 26 bytes is reported as network type none. The fields read below
            // are MAC at 0–5, IP at 6–9, subnet at 10–13, gateway at 14–17, port at 18–19, a dummy
            // byte at 20, version at 21–22, DHCP at 23 and inactivity time at 24–25, so a full
            // parse reads 26 bytes.
            if (lan_setting.Length < 26)
            {
                jsonHelper.addKeyValue("network_type", "none");
                return jsonHelper.makeJsonString();
            }

            int idx = 0;
            // C# evaluates arguments left to right, so the idx++ calls read consecutive bytes. The
            // six MAC bytes become 12 lowercase hex digits with no separator, so 0A 0B 0C 0D 0E 0F
            // gives "0a0b0c0d0e0f".
            string macAddr = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}", lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++]);
            string ipAddr = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++]);
            string subnetMask = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++]);
            string gatewayAddr = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++]);
            // The port is big-endian: 0x23 0x8C gives 35 × 256 + 140 = 9100.
            int printerPort = lan_setting[idx++] * 256 + lan_setting[idx++];
            idx++;//skip dummy
            idx += 2;//skip ver
            int nDHCP = lan_setting[idx++];
            // The inactivity time uses the same high-byte-first order, so it ranges from 0 to
            // 65535.
            int inactivityTime = lan_setting[idx++] * 256 + lan_setting[idx++];
            jsonHelper.addKeyValue("network_type", "ethernet");
            jsonHelper.addKeyValue("mac", macAddr);
            // dhcp is the raw byte as a number, not a y or n string.
            jsonHelper.addKeyValue("dhcp", nDHCP);
            jsonHelper.addKeyValue("ip", ipAddr);
            jsonHelper.addKeyValue("subnet", subnetMask);
            jsonHelper.addKeyValue("gateway", gatewayAddr);
            jsonHelper.addKeyValue("port_number", printerPort);
            jsonHelper.addKeyValue("inactivity_time", inactivityTime);
            // The login values are fixed strings and are not taken from the bytes.
            jsonHelper.addKeyValue("user_id", "admin");
            jsonHelper.addKeyValue("user_password", "password");
            return jsonHelper.makeJsonString();
        }

        /**
         * 유선랜 설정을 레지스터에 쓰고, JSON파일을 생성한다.
         * @param jsonStr
         * @return
         */
        public void saveLanSettingToRegistry(string jsonStr)
        {
            // Only test devices store anything. The parsed keys go to the registry one by one, and
            // the raw JSON text goes to a LanSet file. Non-test or unparsable input leaves both
            // the registry and the disk untouched.
            if (TestDevice)
            {
                JsonHelper jsonHelper = new JsonHelper();
                if (jsonHelper.parse(jsonStr))
                {
                    _registryHelper.writeRegKey("network_type", jsonHelper.getValue("network_type"));
                    _registryHelper.writeRegKey("mac", jsonHelper.getValue("mac"));
                    _registryHelper.writeRegKey("dhcp", jsonHelper.getValue("dhcp"));
                    _registryHelper.writeRegKey("ip", jsonHelper.getValue("ip"));
                    _registryHelper.writeRegKey("subnet", jsonHelper.getValue("subnet"));
                    _registryHelper.writeRegKey("gateway", jsonHelper.getValue("gateway"));
                    _registryHelper.writeRegKey("port_number", jsonHelper.getValue("port_number"));
                    _registryHelper.writeRegKey("inactivity_time", jsonHelper.getValue("inactivity_time"));
                    _registryHelper.writeRegKey("user_id", jsonHelper.getValue("user_id"));
                    _registryHelper.writeRegKey("user_password", jsonHelper.getValue("user_password"));
                    string fileName = toPathSegment(ModelName) + "\\LanSet_" + DateTime.Now.ToString("yyMMddHHmmss") + ".txt";
                    CalnoTia.Util.writeDataToFile(fileName, CalnoTia.Util.toByteArray(jsonStr));
                }
            }
        }

        /**
         * 무선랜설정의 바이트정보를 JSON으로 만들어 리턴한다.
         * @param wlan_setting
         * @return
         */
        public string makeJsonWlanSettings(byte[] wlan_setting, int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            // Decodes a fixed 620-byte block. The offsets below add up to exactly 620, so this
            // check keeps every direct read in range; the table lookups can still throw.
            if (wlan_setting.Length < 620)
            {
                jsonHelper.addKeyValue("network_type", "none");
                return jsonHelper.makeJsonString();
            }

            int idx = 0;
            // The first 64 bytes and byte 64 are skipped. The mode byte at offset 65 indexes a
            // four-entry table, so a value above 3 throws IndexOutOfRangeException.
            idx = 64;
            idx++;
            String[] wlanModes = { "infra", "adhoc", "wi-di", "softap" };
            string wlanMode = wlanModes[wlan_setting[idx++]];
            int nDHCP = wlan_setting[idx++];
            // IP is read at 67–70, subnet at 71–74 and gateway at 75–78, each printed in dotted
            // decimal.
            string ipAddr = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++]);
            string subnetMask = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++]);
            string gatewayAddr = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++]);
            // The SSID occupies offsets 79–110 and its NUL padding is removed, so "AP" followed by
            // 30 NULs gives "AP".
            string wlanSSID = CalnoTia.Util.toString(wlan_setting, idx, 32);
            wlanSSID = wlanSSID.Replace("\0", "");
            idx = idx + 32;
            String[] wlanAuthenticationTypes =
            {
                "open",
                "shared",
                "wpa-psk",
                "wpa2-psk",
                "wpa-eap",
                "wpa2-eap"
            };
            // The authentication byte at 111 indexes six names, and a value above 5 throws.
            string wlanAuthentication = wlanAuthenticationTypes[wlan_setting[idx++]];
            String[] wlanEncruptionTypes =
            {
                "none",
                "",
                "wep-64/128",
                "tkip",
                "aes",
                "aes-tkip"
            };
            // The encryption byte at 112 also indexes six entries, and value 1 maps to an empty
            // string.
            string wlanEncryption = wlanEncruptionTypes[wlan_setting[idx++]];
            // A 26-byte key at 113 is reported. The next three 26-byte slots, 139–216, are
            // skipped, and the 64-byte key follows at 217–280.
            string wep64Key = CalnoTia.Util.toString(wlan_setting, idx, 26).Replace("\0", "");
            idx = idx + 26;
            idx = idx + 26;
            idx = idx + 26;
            idx = idx + 26;
            string wlanKey = CalnoTia.Util.toString(wlan_setting, idx, 64);
            wlanKey = wlanKey.Replace("\0", "");
            idx = idx + 64;
            // Offset 281 is skipped. EAP mode is at 282, EAP id at 283–314 and EAP password at
            // 315–346.
            idx++;// adhoc channel
            int eapMode = wlan_setting[idx++];
            string eapId = CalnoTia.Util.toString(wlan_setting, idx, 32).Replace("\0", "");
            idx = idx + 32;
            string eapPassword = CalnoTia.Util.toString(wlan_setting, idx, 32).Replace("\0", "");
            idx = idx + 32;
            // Offsets 347–423 are skipped, and the port is then read big-endian from 424–425,
            // followed by a skipped byte at 426.
            idx++;// p2p conn mode
            idx = idx + 9;
            idx = idx + 3;
            idx = idx + 32;// user name
            idx = idx + 32;// user password
            int printerPort = wlan_setting[idx++] * 256 + wlan_setting[idx++];
            idx++;// dummy
            // Contact and location at 427–554 and seven single bytes at 555–561 are skipped. Three
            // 16-byte community strings and a 4-byte trap IP follow, up to offset 613.
            idx = idx + 64;// sys contact
            idx = idx + 64;// sys location
            idx++;// ip default TTL
            idx++;
            idx++;
            idx++;
            idx++;
            idx++;
            idx++;
            idx = idx + 16;// SNMP set community
            idx = idx + 16;// SNMP get community
            idx = idx + 16;// SNMP trap community
            idx = idx + 4;// trap ip
            // The inactivity time is at 614–615 big-endian and the RF mode is at 616. A skipped
            // byte and two checksum bytes close the block at 620, and the checksum is not
            // compared.
            int inactivityTime = wlan_setting[idx++] * 256 + wlan_setting[idx++];
            int rfMode = wlan_setting[idx++];
            idx++;// dummy
            idx = idx + 2;// checksum

            jsonHelper.addKeyValue("network_type", "wlan");
            jsonHelper.addKeyValue("dhcp", nDHCP);
            jsonHelper.addKeyValue("ip", ipAddr);
            jsonHelper.addKeyValue("subnet", subnetMask);
            jsonHelper.addKeyValue("gateway", gatewayAddr);
            jsonHelper.addKeyValue("port_number", printerPort);
            jsonHelper.addKeyValue("inactivity_time", inactivityTime);
            jsonHelper.addKeyValue("wlan_ssid", wlanSSID);
            jsonHelper.addKeyValue("wlan_mode", wlanMode);
            jsonHelper.addKeyValue("wlan_authentication", wlanAuthentication);
            jsonHelper.addKeyValue("wlan_encryption", wlanEncryption);
            jsonHelper.addKeyValue("wep64_key", wep64Key);
            jsonHelper.addKeyValue("wlan_key", wlanKey);
            // EAP keys are added only for the two authentication modes whose names contain "eap".
            if (wlanAuthentication.Contains("eap"))
            {
                jsonHelper.addKeyValue("eap_mode", eapMode);
                jsonHelper.addKeyValue("eap_id", eapId);
                jsonHelper.addKeyValue("eap_password", eapPassword);
            }
            jsonHelper.addKeyValue("rf_mode", rfMode);
            jsonHelper.addKeyValue("user_id", "admin");
            jsonHelper.addKeyValue("user_password", "password");
            return jsonHelper.makeJsonString();
        }

        /**
         * 무선 설정을 레지스터에 쓰고, JSON파일을 생성한다.
         * @param jsonStr
         * @return
         */
        public void saveWLanSettingToRegistry(string jsonStr)
        {
            // Works like saveLanSettingToRegistry with the wireless keys added. The raw JSON goes
            // to a WlanSet file, and nothing happens unless TestDevice is true and the JSON
            // parses.
            if (TestDevice)
            {
                JsonHelper jsonHelper = new JsonHelper();
                if (jsonHelper.parse(jsonStr))
                {
                    _registryHelper.writeRegKey("network_type", jsonHelper.getValue("network_type"));
                    _registryHelper.writeRegKey("mac", jsonHelper.getValue("mac"));
                    _registryHelper.writeRegKey("dhcp", jsonHelper.getValue("dhcp"));
                    _registryHelper.writeRegKey("ip", jsonHelper.getValue("ip"));
                    _registryHelper.writeRegKey("subnet", jsonHelper.getValue("subnet"));
                    _registryHelper.writeRegKey("gateway", jsonHelper.getValue("gateway"));
                    _registryHelper.writeRegKey("port_number", jsonHelper.getValue("port_number"));
                    _registryHelper.writeRegKey("inactivity_time", jsonHelper.getValue("inactivity_time"));
                    _registryHelper.writeRegKey("wlan_ssid", jsonHelper.getValue("wlan_ssid"));
                    _registryHelper.writeRegKey("wlan_mode", jsonHelper.getValue("wlan_mode"));
                    _registryHelper.writeRegKey("wlan_authentication", jsonHelper.getValue("wlan_authentication"));
                    _registryHelper.writeRegKey("wlan_encryption", jsonHelper.getValue("wlan_encryption"));
                    _registryHelper.writeRegKey("wep64_key", jsonHelper.getValue("wep64_key"));
                    _registryHelper.writeRegKey("wlan_key", jsonHelper.getValue("wlan_key"));
                    _registryHelper.writeRegKey("eap_mode", jsonHelper.getValue("eap_mode"));
                    _registryHelper.writeRegKey("eap_id", jsonHelper.getValue("eap_id"));
                    _registryHelper.writeRegKey("eap_password", jsonHelper.getValue("eap_password"));
                    _registryHelper.writeRegKey("rf_mode", jsonHelper.getValue("rf_mode"));
                    _registryHelper.writeRegKey("user_id", jsonHelper.getValue("user_id"));
                    _registryHelper.writeRegKey("user_password", jsonHelper.getValue("user_password"));
                    string fileName = toPathSegment(ModelName) + "\\WlanSet_" + DateTime.Now.ToString("yyMMddHHmmss") + ".txt";
                    CalnoTia.Util.writeDataToFile(fileName, CalnoTia.Util.toByteArray(jsonStr));
                }
            }
        }

        /**
         * TestDevice용 템플릿 등록을 처리한다.
         * @param buffer
         * @param templateName
         */
        public void writeTestTemplate(byte[] buffer, string templateName)
        {
            // Appends the name to the "|"-separated list that makeTemplateJsonFromRegistry splits.
            // The first name is stored alone and later ones get "|" in front, so adding A and then
            // B stores "A|B".
            string template = _registryHelper.readRegKey("template", "");
            if (template != "")
            {
                template += "|" + templateName;
            }
            else
            {
                template = templateName;
            }
            _registryHelper.writeRegKey("template", template);
            // Both the model name and the template name pass through toPathSegment, so a template
            // named "a/b" is saved as "a_b" on disk while the registry list keeps "a/b".
            string fileName = toPathSegment(ModelName) + "\\" + toPathSegment(templateName) + "_" + DateTime.Now.ToString("yyMMddHHmmss") + ".tmp";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }

        /**
         * TestDevice용 폰트파일저장
         * @param buffer
         */
        public void writeSlcsFontToFile(byte[] buffer)
        {
            // Stores the raw buffer under the model's segment with a timestamped name, so two
            // writes in the same second build the same name.
            string fileName = toPathSegment(ModelName) + "\\font_" + DateTime.Now.ToString("yyMMddHHmmss") + ".fnt";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }
        /**
         * TestDevice용 PCX 이미지 파일저장
         * @param buffer
         */
        public void writePcxImageToFile(byte[] buffer)
        {
            string fileName = toPathSegment(ModelName) + "\\image_" + DateTime.Now.ToString("yyMMddHHmmss") + ".pcx";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }


        /**
         * TestDevice용 펌웨어 파일저장
         * @param buffer
         */
        public void writeFirmwareToFile(byte[] buffer)
        {
            // Replaces the reported firmware version with a marker that carries the month, day,
            // hour and minute, so later info replies and ToString show the upload. The new version
            // is held only in this object.
            fwVersion = "V90.90 EMUL " + DateTime.Now.ToString("MMddHHmm");
            string fileName = toPathSegment(ModelName) + "\\firmware_" + DateTime.Now.ToString("yyMMddHHmmss") + ".fls";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }

        /**
         * TestDevice용 가자펌웨어 파일저장
         * @param buffer
         */
        public void writeGazaFirmwareToFile(byte[] buffer)
        {
            // Same as writeFirmwareToFile, but with the .bfs extension and the same version
            // marker.
            fwVersion = "V90.90 EMUL " + DateTime.Now.ToString("MMddHHmm");
            string fileName = toPathSegment(ModelName) + "\\firmware_" + DateTime.Now.ToString("yyMMddHHmmss") + ".bfs";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }


        /**
         * TestDevice용 POS NV이미지파일저장
         * @param buffer
         */
        public void writePosNvImageToFile(byte[] buffer)
        {
            // Raw data is written with the same timestamped naming as the other test files.
            string fileName = toPathSegment(ModelName) + "\\nvimage" + DateTime.Now.ToString("yyMMddHHmmss") + ".bin";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }

        /**
         * TestDevice용 POS Rx펌웨어파일저장
         * @param buffer
         */
        public void writeRxFirmwareToFile(byte[] buffer)
        {
            string fileName = toPathSegment(ModelName) + "\\rxFirmware" + DateTime.Now.ToString("yyMMddHHmmss") + ".fls";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }

        /**
         * TestDevice용 POS 폰트파일저장
         * @param buffer
         */
        public void writePosFontToFile(byte[] buffer)
        {
            string fileName = toPathSegment(ModelName) + "\\posFont" + DateTime.Now.ToString("yyMMddHHmmss") + ".fnt";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
        }


        /**
         * TestDevice용 JSON설정파일을 저장한다.
         * @param buffer
         */
        public string writeJsonSettingToFile(byte[] buffer)
        {
            // Saves the full buffer, including its first four bytes, and then builds the
            // acknowledgement from that same buffer.
            string fileName = toPathSegment(ModelName) + "\\jsonSetting_" + DateTime.Now.ToString("yyMMddHHmmss") + ".json";
            CalnoTia.Util.writeDataToFile(fileName, buffer);
            return makeSettingCompletedJson(buffer);
        }

        /**
         * Setting 완료을 나타내는 JSON을 만든다.
         * @param buffer
         * @return
         */
        public string makeSettingCompletedJson(byte[] buffer)
        {
            string retStr = "";
            JsonHelper jsonHelper = new JsonHelper();
            // The first four bytes are skipped before parsing, so the JSON has to begin at offset
            // 4. If parsing fails, the method returns an empty string instead of a reply.
            if (jsonHelper.parse(buffer.Skip(4).ToArray()))
            {
                string bes_inquiry_id = jsonHelper.getValue("bes_inquiry_id");
                JsonHelper retJsonHelper = new JsonHelper();
                // bes_inquiry_id is echoed as the string that getValue returns, without a numeric
                // conversion.
                retJsonHelper.addKeyValue("bes_inquiry_id", bes_inquiry_id);
                retJsonHelper.addKeyValue("setting", "completed");
                retStr = retJsonHelper.makeJsonString();
            }
            return retStr;
        }

        /// <summary>
        /// Makes a name usable as a single path segment. Null or empty is returned unchanged, "."
        /// and ".." become "_", and each character from Path.GetInvalidFileNameChars becomes "_",
        /// so "A/B:C" gives "A_B_C" on Windows.
        /// </summary>
        private static string toPathSegment(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // ".." contains no invalid character. Without this branch it would stay a
            // parent-directory reference once joined with a backslash.
            if (name == "." || name == "..")
            {
                return "_";
            }
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /**
         * 유선랜설정을 people speakable string으로 변경한다.
         * @param lan_setting
         * @return
         */
        private string lanToString(byte[] lan_setting)
        {
            // Builds a multi-line text view of the wired block. It reads 29 bytes, three more than
            // makeJsonLanSettings, with an HTTPS byte at 26 and two more bytes at 27–28, so
            // shorter input throws IndexOutOfRangeException.
            string sTemp = "";
            int idx = 0;
            // The MAC is colon-separated here, whereas the JSON form has no separators.
            sTemp += string.Format("\nMAC:{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}", lan_setting[idx++], lan_setting[idx++],
                    lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++]);
            sTemp += string.Format("\nPrinter IP:{0:d}.{1:d}.{2:d}.{3:d}", lan_setting[idx++], lan_setting[idx++], lan_setting[idx++], lan_setting[idx++]);
            sTemp += string.Format("\nSubnet:{0:d}.{1:d}.{2:d}.{3:d}", lan_setting[idx++], lan_setting[idx++],
                    lan_setting[idx++], lan_setting[idx++]);
            sTemp += string.Format("\nGateway:{0:d}.{1:d}.{2:d}.{3:d}", lan_setting[idx++], lan_setting[idx++],
                    lan_setting[idx++], lan_setting[idx++]);
            sTemp += string.Format("\nPrinter Port:{0:d}", lan_setting[idx++] * 256 + lan_setting[idx++]);
            sTemp += string.Format("\nDummy[1]:{0:x2}", lan_setting[idx++]);
            // The version prints its two bytes in hex, so 02 03 gives "02.03".
            sTemp += string.Format("\nversion:{0:x2}.{1:x2}", lan_setting[idx++], lan_setting[idx++]);
            sTemp += string.Format("\nDHCP[1]:{0:d}", lan_setting[idx++]);
            sTemp += string.Format("\nInactivity time:{0:d}sec", lan_setting[idx++] * 256 + lan_setting[idx++]);
            sTemp += string.Format("\nHTTPS[1]:{0:d}", lan_setting[idx++]);
            sTemp += string.Format("\nDummy[2]:{0:x2}{1:x2}", lan_setting[idx++], lan_setting[idx++]);

            return sTemp;
        }

        /**
        * 무선랜설정을 people speakable string으로 변경한다.
        * @param wlan_setting
        * @return
        */
        private string wlanToString(byte[] wlan_setting)
        {
            // Text dump of the 620-byte wireless block that labels the offsets
            // makeJsonWlanSettings skips. It reads up to offset 619, so shorter input throws
            // IndexOutOfRangeException.
            string sTemp = "";
            int idx = 0;
            sTemp += "\nSystem Name:" + CalnoTia.Util.toString(wlan_setting, 0, 64).Replace("\0", "");
            idx = 64;
            // Offset 64 is shown as Region and offset 66 as IpConfigMode; the JSON decoder skips
            // the first and reports the second as dhcp.
            sTemp += string.Format("\nRegion:{0:d}", wlan_setting[idx++]);
            sTemp += string.Format("\nNetworkMode:{0:d}", wlan_setting[idx++]);
            sTemp += string.Format("\nIpConfigMode:{0:d}", wlan_setting[idx++]);
            sTemp += string.Format("\nPrinter IP:{0:d}.{1:d}.{2:d}.{3:d}", wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++]);
            sTemp += string.Format("\nSubnet IP:{0:d}.{1:d}.{2:d}.{3:d}", wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++]);
            sTemp += string.Format("\nGateway IP:{0:d}.{1:d}.{2:d}.{3:d}", wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++]);
            sTemp += "\nSSID" + CalnoTia.Util.toString(wlan_setting, idx, 32).Replace("\0", "");
            idx = idx + 32;
            sTemp += string.Format("\nAuthentication:{0:d}", wlan_setting[idx++]);
            sTemp += string.Format("\nEncryption:{0:d}", wlan_setting[idx++]);
            sTemp += "\nWep64Key" + CalnoTia.Util.toString(wlan_setting, idx, 26).Replace("\0", "");
            idx = idx + 26;
            idx = idx + 26;
            idx = idx + 26;
            idx = idx + 26;
            sTemp += "\nPSKKey" + CalnoTia.Util.toString(wlan_setting, idx, 64).Replace("\0", "");
            idx = idx + 64;
            sTemp += string.Format("\nAdhocChannel:{0:d}", wlan_setting[idx++]);
            sTemp += string.Format("\nEAPMode:{0:d}", wlan_setting[idx++]);
            sTemp += "\nEAPId" + CalnoTia.Util.toString(wlan_setting, idx, 32).Replace("\0", "");
            idx = idx + 32;
            sTemp += "\nEAPpassword" + CalnoTia.Util.toString(wlan_setting, idx, 32).Replace("\0", "");
            idx = idx + 32;
            sTemp += string.Format("\nP2PConnMode:{0:d}", wlan_setting[idx++]);
            sTemp += "\nP2PPinCode" + CalnoTia.Util.toString(wlan_setting, idx, 9).Replace("\0", "");
            idx = idx + 9;
            sTemp += "\nP2PChannel" + CalnoTia.Util.toString(wlan_setting, idx, 3).Replace("\0", "");
            idx = idx + 3;
            sTemp += "\nuserName" + CalnoTia.Util.toString(wlan_setting, idx, 32).Replace("\0", "");
            idx = idx + 32;
            sTemp += "\nuserPassword" + CalnoTia.Util.toString(wlan_setting, idx, 32).Replace("\0", "");
            idx = idx + 32;
            sTemp += string.Format("\nPrinter Port:{0:d}", wlan_setting[idx++] * 256 + wlan_setting[idx++]);
            sTemp += string.Format("\nDummy[1]:{0:x2}", wlan_setting[idx++]);
            sTemp += "\nsysContact" + CalnoTia.Util.toString(wlan_setting, idx, 64).Replace("\0", "");
            idx = idx + 64;
            sTemp += "\nsysLocation" + CalnoTia.Util.toString(wlan_setting, idx, 64).Replace("\0", "");
            idx = idx + 64;
            sTemp += string.Format("\nipDefaultTTL:{0:x2}", wlan_setting[idx++]);
            sTemp += string.Format("\nDummy:{0:x2}", wlan_setting[idx++]);

            // The seven single bytes after sysLocation are TTL, a dummy byte and five on/off
            // flags, all printed as two hex digits.
            sTemp += string.Format("\nisWebSSL:{0:x2}", wlan_setting[idx++]);
            sTemp += string.Format("\nisTelnet:{0:x2}", wlan_setting[idx++]);
            sTemp += string.Format("\nisFTP:{0:x2}", wlan_setting[idx++]);
            sTemp += string.Format("\nisSNMP:{0:x2}", wlan_setting[idx++]);
            sTemp += string.Format("\nisSNMPTrap:{0:x2}", wlan_setting[idx++]);

            sTemp += "\nSNMPSetCommunity" + CalnoTia.Util.toString(wlan_setting, idx, 16).Replace("\0", "");
            idx = idx + 16;
            sTemp += "\nSNMPGetCommunity" + CalnoTia.Util.toString(wlan_setting, idx, 16).Replace("\0", "");
            idx = idx + 16;
            sTemp += "\nSNMPTrapCommunity" + CalnoTia.Util.toString(wlan_setting, idx, 16).Replace("\0", "");
            idx = idx + 16;
            sTemp += string.Format("\nTrap IP:{0:d}.{1:d}.{2:d}.{3:d}", wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++], wlan_setting[idx++]);
            sTemp += string.Format("\nInactivity time:{0:d}sec", wlan_setting[idx++] * 256 + wlan_setting[idx++]);
            sTemp += string.Format("\nRFmode:{0:x2}", wlan_setting[idx++]);
            sTemp += string.Format("\nDummy:{0:x2}", wlan_setting[idx++]);
            // The checksum bytes are printed as four hex digits and are not checked against the
            // data.
            sTemp += string.Format("\nCheckSum[2]:{0:x2}{1:x2}", wlan_setting[idx++], wlan_setting[idx++]);

            return sTemp;
        }

    }

}
