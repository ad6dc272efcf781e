/*
 * Gathers the program's shared names and codes as public static fields. These are setting key
 * names, printer info key names, string codes for emulation, printer type and connection type, one
 * port number, and integer message codes. GetConstNameByValue maps an integer back to its field
 * name by scanning this class with reflection. Any int field added here joins that lookup with no
 * further registration, and the string fields never take part in it.
 */
using System.Reflection;

namespace BelvaTra
{
    /// <summary>
    /// Holds only static members and is used through its type name; the lookup below reads the
    /// public static fields of this same type.
    /// </summary>
    internal class BCMConst
    {
        /// <summary>
        /// Returns the name of the first public static int field whose value equals the argument,
        /// or null when none matches; for example 2101 yields "MDM_RESPONSE_ALIVE_CHECK" and 9999
        /// yields null. The int fields here all hold distinct values, so the result does not depend
        /// on the order in which reflection returns fields; with a duplicate value, the name
        /// returned would depend on that order.
        /// </summary>
        public static string GetConstNameByValue(int value)
        {
            // Static and Public select the readonly fields declared below; FlattenHierarchy adds
            // inherited public static fields, of which there are none here.
            var fields = typeof(BCMConst).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            foreach (FieldInfo fi in fields)
            {
                // The type check skips every string field, so codes such as "40" are never matched
                // here; the unboxing cast on the next line relies on this filter, since unboxing a
                // string as int would throw InvalidCastException.
                if (fi.FieldType == typeof(int))
                {
                    // GetValue takes null as the target because the fields are static; the boxed
                    // result is unboxed back to int.
                    int fValue = (int)fi.GetValue(null);
                    if (fValue == value)
                    {
                        return fi.Name;
                    }
                }
            }

            // Reached for any value not held by an int field, including 0 and negative numbers, so
            // callers must handle a null name.
            return null;
        }

        // Server
        public readonly static string SERVER_ADDR = "ServerIP";
        /// <summary>
        /// Each value is a key text spelled differently from its field name, e.g. SERVER_ADDR holds
        /// "ServerIP", so code that reads or writes keys uses the string, not the field name.
        /// </summary>
        public readonly static string SERVER_PORT = "ServerPort";
        public readonly static string UPDATE_CYCLE = "UpdateCycle";

        // Printer Info message Key format
        public readonly static string SERIALNUMBER = "SerialNumber";
        /// <summary>
        /// These keys are strings, so GetConstNameByValue cannot map them back to field names; only
        /// int fields take part in that lookup.
        /// </summary>
        public readonly static string MODEL_NAME = "ModelName";
        public readonly static string FW_VERSION = "FWVersion";
        public readonly static string BGT_FW_VERSION = "BGTFWVersion";
        public readonly static string PORT_NAME = "PortName";
        public readonly static string USB_PATH = "UsbPath";
        public readonly static string PORT_TYPE = "PortType";
        public readonly static string PORT_CONN_TYPE = "PortConnType";
        public readonly static string AUTH_KEY = "AuthKey";
        public readonly static string PRINTER_LISTEN_PORT = "PrinterListenPort";
        public readonly static string MAC_ADDRESS = "MacAddress";
        public readonly static string IP_ADDRESS = "IpAddress";
        public readonly static string EMULATION = "Emulation";
        public readonly static string PRINTER_TYPE = "PrinterType";
        public readonly static string CONNECTION_TYPE = "ConnectionType";
        public readonly static string POWER_ON_SCHEDULE_R_KEY = "PowerOnScheduleRKey";
        public readonly static string POWER_ON_SCHEDULE_ID = "PowerOnScheduleId";
        public readonly static string TEST_DEVICE = "TestDevice";

        // Printer emulation
        public readonly static string EMULATION_SLCS = "30";
        /// <summary>
        /// "30", "40" and "50" are also printer type codes below, and "40" is also a connection
        /// type code, so the same text means different things depending on which key it is stored
        /// under or compared against.
        /// </summary>
        public readonly static string EMULATION_BGATE = "40";
        public readonly static string EMULATION_ESCPOS = "50";

        // Printer type
        public readonly static string PRINTER_TYPE_LABEL_DT = "30";
        /// <summary>
        /// Within each tens group the codes count up from the group's base, e.g. the label types
        /// run "30" to "32" and the types under "50" run "50" to "52".
        /// </summary>
        public readonly static string PRINTER_TYPE_LABEL_INDUS = "31";
        public readonly static string PRINTER_TYPE_LABEL_MOBILE = "32";
        public readonly static string PRINTER_TYPE_BGATE = "40";
        public readonly static string PRINTER_TYPE_BGATE_IF = "41";
        public readonly static string PRINTER_TYPE_POS = "50";
        public readonly static string PRINTER_TYPE_MOBILE = "51";
        public readonly static string PRINTER_TYPE_POS_DOT = "52";

        // Port Connection type
        public readonly static string CONN_TYPE_XCM_ETH = "40";
        /// <summary>
        /// The XCM connection codes run consecutively from "40" to "46", while the Android and iOS
        /// codes stand alone at "50" and "60".
        /// </summary>
        public readonly static string CONN_TYPE_XCM_WLAN = "41";
        public readonly static string CONN_TYPE_XCM_BT = "42";
        public readonly static string CONN_TYPE_XCM_USB = "43";
        public readonly static string CONN_TYPE_XCM_SERIAL = "44";
        public readonly static string CONN_TYPE_XCM_PARALLEL = "45";
        public readonly static string CONN_TYPE_XCM_EMUL = "46";
        public readonly static string CONN_TYPE_BCM_ANDROID = "50";
        public readonly static string CONN_TYPE_BCM_IOS = "60";

        // Server Port
        public readonly static int MDM_BACK_END_SERVER_PORT = 10090;

        // msg code
        public readonly static int XPM_REQUEST_REGISTER_READY = 1000;
        /// <summary>
        /// In most pairs a request or send code is even and its response or receive code is the
        /// next odd number, e.g. 1000 with 1001, 3000 with 3001 and 4000 with 4001.
        /// </summary>
        public readonly static int XPM_RESPONSE_REGISTER_READY = 1001;
        /// <summary>
        /// 1009 sits between the ready pair and the register pair and has no response code of its
        /// own.
        /// </summary>
        public readonly static int XPM_REQUEST_REGISTER_WAIT = 1009;
        public readonly static int XPM_REQUEST_REGISTER = 1010;
        public readonly static int XPM_RESPONSE_REGISTER = 1011;

        /// <summary>
        /// 2010 to 2013 hold two exchanges back to back: a connection request with a crypto list
        /// reply, then a crypto key request with its reply.
        /// </summary>
        public readonly static int XPM_REQUEST_CONNECTION_READY = 2000;
        public readonly static int XPM_RESPONSE_CONNECTION_READY = 2001;
        public readonly static int MDM_REQUEST_CONNECTION = 2010;
        public readonly static int MDM_RESPONSE_CONNECTION_CRYPTO_LIST = 2011;
        public readonly static int MDM_REQUEST_CONNECTION_CRYPTO_KEY = 2012;
        public readonly static int MDM_RESPONSE_CONNECTION_CRYPTO_KEY = 2013;
        /// <summary>
        /// 2020 has no paired code.
        /// </summary>
        public readonly static int XPM_SEND_PAUSE = 2020;

        /// <summary>
        /// The alive check pair has its own hundred block, apart from the connection codes at 2000.
        /// </summary>
        public readonly static int MDM_REQUEST_ALIVE_CHECK = 2100;
        public readonly static int MDM_RESPONSE_ALIVE_CHECK = 2101;

        /// <summary>
        /// SLCS request codes run from 3000 in steps of two up to 3020, then jump to 3098 for the
        /// all-information request, leaving 3022 to 3097 unassigned.
        /// </summary>
        public readonly static int SLCS_REQUEST_SNFW = 3000;
        public readonly static int SLCS_RESPONSE_SNFW = 3001;
        public readonly static int SLCS_REQUEST_PSBL = 3002;
        public readonly static int SLCS_RESPONSE_PSBL = 3003;
        public readonly static int SLCS_REQUEST_STATISTIC = 3004;
        public readonly static int SLCS_RESPONSE_STATISTIC = 3005;
        public readonly static int SLCS_REQUEST_BASE = 3006;
        public readonly static int SLCS_RESPONSE_BASE = 3007;
        public readonly static int SLCS_REQUEST_NETWORK = 3008;
        public readonly static int SLCS_RESPONSE_NETWORK = 3009;
        public readonly static int SLCS_REQUEST_BLUETOOTH = 3010;
        public readonly static int SLCS_RESPONSE_BLUETOOTH = 3011;
        public readonly static int SLCS_REQUEST_SERIAL = 3012;
        public readonly static int SLCS_RESPONSE_SERIAL = 3013;
        public readonly static int SLCS_REQUEST_POWER = 3014;
        public readonly static int SLCS_RESPONSE_POWER = 3015;
        public readonly static int SLCS_REQUEST_TEMPLATE = 3016;
        public readonly static int SLCS_RESPONSE_TEMPLATE = 3017;
        public readonly static int SLCS_REQUEST_SNMP = 3018;
        public readonly static int SLCS_RESPONSE_SNMP = 3019;
        public readonly static int SLCS_REQUEST_BATTERY_STATUS = 3020;
        public readonly static int SLCS_RESPONSE_BATTERY_STATUS = 3021;
        public readonly static int SLCS_REQUEST_PINFORMATION_ALL = 3098;
        public readonly static int SLCS_RESPONSE_PINFORMATION_ALL = 3099;

        /// <summary>
        /// The JSON block at 3300 repeats these three exchanges, configuration, LAN and wireless
        /// LAN, in the same order at 3300 to 3305, then adds more.
        /// </summary>
        public readonly static int XPM_SEND_CONFIGURATION = 3100;
        public readonly static int XPM_RECEIVE_CONFIGURATION = 3101;
        public readonly static int XPM_SEND_LAN = 3102;
        public readonly static int XPM_RECEIVE_LAN = 3103;
        public readonly static int XPM_SEND_WIRELESS_LAN = 3104;
        public readonly static int XPM_RECEIVE_WIRELESS_LAN = 3105;
        
        /// <summary>
        /// Here 3200 pairs with 3201, 3202 is a response with no request code, and the start pair
        /// takes the odd 3203 with 3204, breaking the even and odd pattern.
        /// </summary>
        public readonly static int XPM_SCHEDULE_REGISTER = 3200;
        public readonly static int XPM_RESPONSE_SCHEDULE_REGISTER = 3201;
        public readonly static int XPM_RESPONSE_PRINTER_RESTART = 3202;
        public readonly static int XPM_SCHEDULE_START = 3203;
        public readonly static int XPM_RESPONSE_SCHEDULE_START = 3204;

        /// <summary>
        /// The JSON send and receive pairs run from 3300 to 3317 with no gaps.
        /// </summary>
        public readonly static int XPM_SEND_JSON_CONFIGURATION = 3300;
        public readonly static int XPM_RECEIVE_JSON_CONFIGURATION = 3301;
        public readonly static int XPM_SEND_JSON_LAN = 3302;
        public readonly static int XPM_RECEIVE_JSON_LAN = 3303;
        public readonly static int XPM_SEND_JSON_WIRELESS_LAN = 3304;
        public readonly static int XPM_RECEIVE_JSON_WIRELESS_LAN = 3305;
        public readonly static int XPM_SEND_JSON_BLUETOOTH = 3306;
        public readonly static int XPM_RECEIVE_JSON_BLUETOOTH = 3307;
        public readonly static int XPM_SEND_JSON_SERIALPORT = 3308;
        public readonly static int XPM_RECEIVE_JSON_SERIALPORT = 3309;
        public readonly static int XPM_SEND_JSON_SNMP = 3310;
        public readonly static int XPM_RECEIVE_JSON_SNMP = 3311;
        public readonly static int XPM_SEND_JSON_BGT_SERIAL = 3312;
        public readonly static int XPM_RECEIVE_JSON_BGT_SERIAL = 3313;
        public readonly static int XPM_SEND_JSON_BGT_CUSTOM = 3314;
        public readonly static int XPM_RECEIVE_JSON_BGT_CUSTOM = 3315;
        public readonly static int XPM_SEND_JSON_BGT_CUSTOM_INIT = 3316;
        public readonly static int XPM_RECEIVE_JSON_BGT_CUSTOM_INIT = 3317;

        /// <summary>
        /// 4000 to 4009 cover SLCS templates, images, fonts and firmware, followed by POS NV
        /// images; 4010 to 4015 continue with two POS firmware variants and POS fonts.
        /// </summary>
        public readonly static int SLCS_SEND_TEMPLATE = 4000;
        public readonly static int SLCS_RECEIVE_TEMPLATE = 4001;
        public readonly static int SLCS_SEND_IMAGE = 4002;
        public readonly static int SLCS_RECEIVE_IMAGE = 4003;
        public readonly static int SLCS_SEND_FONT = 4004;
        public readonly static int SLCS_RECEIVE_FONT = 4005;
        public readonly static int SLCS_SEND_FIRMWARE = 4006;
        public readonly static int SLCS_RECEIVE_FIRMWARE = 4007;
        public readonly static int POS_SEND_NVIMAGE = 4008;
        public readonly static int POS_RECEIVE_NVIMAGE = 4009;
        
        public readonly static int POS_SEND_FIRMWARE_RX = 4010;
        public readonly static int POS_RECEIVE_FIRMWARE_RX = 4011;
        public readonly static int POS_SEND_FIRMWARE_GAZA = 4012;
        public readonly static int POS_RECEIVE_FIRMWARE_GAZA = 4013;

        public readonly static int POS_SEND_FONT = 4014;
        public readonly static int POS_RECEIVE_FONT = 4015;

        /// <summary>
        /// POS Printer as a spooler
        /// </summary>
        public readonly static int POS_REQUEST_PRINTER_INFO = 5000;
        /// <summary>
        /// For statistic, base, network, Bluetooth, serial, power and all-information, each POS
        /// code equals its SLCS code plus 2000, e.g. 3004 and 5004. The pairs at 5000 and 5002
        /// differ from 3000 and 3002. SNMP and battery status sit at other offsets: 3018 against
        /// 5024, and 3020 against 5026.
        /// </summary>
        public readonly static int POS_RESPONSE_PRINTER_INFO = 5001;
        public readonly static int POS_REQUEST_PRINTER_STATUS = 5002;
        public readonly static int POS_RESPONSE_PRINTER_STATUS = 5003;
        public readonly static int POS_REQUEST_STATISTIC = 5004;
        public readonly static int POS_RESPONSE_STATISTIC = 5005;
        public readonly static int POS_REQUEST_BASE = 5006;
        public readonly static int POS_RESPONSE_BASE = 5007;
        public readonly static int POS_REQUEST_NETWORK = 5008;
        public readonly static int POS_RESPONSE_NETWORK = 5009;
        public readonly static int POS_REQUEST_BLUETOOTH = 5010;
        public readonly static int POS_RESPONSE_BLUETOOTH = 5011;
        public readonly static int POS_REQUEST_SERIAL = 5012;
        public readonly static int POS_RESPONSE_SERIAL = 5013;
        public readonly static int POS_REQUEST_POWER = 5014;
        public readonly static int POS_RESPONSE_POWER = 5015;
        public readonly static int POS_REQUEST_NVIMAGE = 5016;
        public readonly static int POS_RESPONSE_NVIMAGE = 5017;
        public readonly static int POS_REQUEST_BGT_PERIPHERAL = 5018;
        public readonly static int POS_RESPONSE_BGT_PERIPHERAL = 5019;
        public readonly static int POS_REQUEST_BGT_SERIAL = 5020;
        public readonly static int POS_RESPONSE_BGT_SERIAL = 5021;
        public readonly static int POS_REQUEST_BGT_CUSTOM = 5022;
        public readonly static int POS_RESPONSE_BGT_CUSTOM = 5023;
        public readonly static int POS_REQUEST_SNMP = 5024;
        public readonly static int POS_RESPONSE_SNMP = 5025;
        public readonly static int POS_REQUEST_BATTERY_STATUS = 5026;
        public readonly static int POS_RESPONSE_BATTERY_STATUS = 5027;
        /// <summary>
        /// Dip switch is the last pair before the jump to 5098.
        /// </summary>
        public readonly static int POS_REQUEST_DIP_SWITCH = 5028;
        public readonly static int POS_RESPONSE_DIP_SWITCH = 5029;
        public readonly static int POS_REQUEST_PINFORMATION_ALL = 5098;
        public readonly static int POS_RESPONSE_PINFORMATION_ALL = 5099;
    }
}
