namespace BelvaTra
{
    /// <summary>
    /// Server states kept by BCMMainService.ServerState.
    /// </summary>
    class BCConst
    {
        public const int BCM_SERVER_STATE_UNKNOWN = 0;
        public const int BCM_SERVER_STATE_OK = 1;
        public const int BCM_SERVER_STATE_ERROR = 2;
    }

    public enum PrinterStatus
    {
        NOMAL,
        WARNING,
        ERROR
    }

    /// <summary>
    /// Steps of the server login, in the order ServerConnector walks them.
    /// </summary>
    public enum LOGIN_STATE
    {
        SESSION_READY,
        SENDING_REQUEST_REGISTER_READY,
        RECEIVING_RESPONSE_REGISTER_READY,
        SENDING_REQUEST_REGISTER,
        RECEIVING_RESPONSE_REGISTER,
        SENDING_REQUEST_CONNECTION_READY,
        RECEIVING_RESPONSE_CONNECTION_READY,
        SENDING_REQUEST_CONNECTION,
        RECEIVING_RESPONSE_CONNECTION_CRYPTO_LIST,
        SENDING_REQUEST_CONNECTION_CRYPTO_KEY,
        RECEIVEING_RESPONSE_CONNECTION_CRYPTO_KEY,
        COMPLETED
    }

    /// <summary>
    /// The value is the info-type byte of the printer command 1F 'W' 'X' type '{' id '}'.
    /// </summary>
    public enum PRINTER_XPM_INFO
    {
        GET_PRINTER_INFO = 0x01,
        GET_STATUS_BATTERY = 0x02,
        GET_STATISTICS = 0x03,
        GET_BASE_SETTING = 0x04,
        GET_ETHERNET_SETTING = 0x05,
        GET_WLAN_SETTING = 0x06,
        GET_BLUETOOTH_SETTING = 0x07,
        GET_SERIAL_SETTING = 0x08,
        GET_POWER_SETTING = 0x09,
        GET_TEMPLATE_LIST = 0x0A,
        GET_SNMP = 0x0B,
        GET_SMART_BATTERY = 0x0C,
        GET_NVIMAGE = 0x0D,
        GET_BGT_PERIPHERAL = 0x0E,
        GET_BGT_SERIAL = 0x0F,
        GET_BGT_CUSTOM = 0x10,
        GET_DIP_SWITCH = 0x11
    }

    /// <summary>
    /// support_interface bits: 1 Ethernet, 2 WLAN, 4 Bluetooth, 8 serial, 64 SNMP.
    /// </summary>
    [System.Flags]
    public enum InterFaceFlag
    {
        ALL = 127
    }

    /// <summary>
    /// Port types of the port library, with the values UC_DeviceView compares.
    /// </summary>
    class DeviceProtocolCode
    {
        public const int ETHERNET = 2;
        public const int BLUETOOTH = 4;
        public const int USB = 16;
        public const int SERIAL = 32;
        public const int PARALLEL = 64;
        public const int ETHERNET_UDP = 128;
    }
}
