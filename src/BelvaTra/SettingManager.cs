/*
 * Keeps server settings and per-device records under HKEY_CURRENT_USER at
 * BCMMainService.Get().RegPath, with one subkey per device named by its serial number. Every
 * method opens a key through GetRegKey, which creates missing keys, and closes it before
 * returning. SetValue stores ints as DWORD and stores ulong, bool and the int written by
 * WriteRegistry as text. Reads therefore go through ToString and then TryParse or Parse, so both
 * kinds read back. GetDeviceInfo and the Save methods round-trip the same value names.
 */
using CalnoTia;
using Microsoft.Win32;
using System.Windows.Forms;


namespace BelvaTra
{
    /// <summary>
    /// Single shared instance through BCSingleton; its properties mirror the last values loaded or
    /// saved.
    /// </summary>
    public class SettingManager : BCSingleton<SettingManager>
    {
        public string ServerAddress { get; set; }
        public int ServerPort { get; set; }
        public int UpdateCycle { get; set; }

        /// <summary>
        /// These defaults stay in effect until load runs: an empty address, the back-end port
        /// constant and a cycle of 30.
        /// </summary>
        SettingManager()
        {
            this.ServerAddress = "";
            this.ServerPort = BCMConst.MDM_BACK_END_SERVER_PORT;
            this.UpdateCycle = 30;
        }

        /// <summary>
        /// A missing address reads as "". A missing or non-numeric port or cycle falls back to the
        /// same defaults the constructor uses.
        /// </summary>
        public void load()
        {
            RegistryKey regKey = SettingManager.GetRegKey(BCMMainService.Get().RegPath);

            this.ServerAddress = SettingManager.ReadRegString(regKey, BCMConst.SERVER_ADDR);
            this.ServerPort = SettingManager.ReadRegInt(regKey, BCMConst.SERVER_PORT, BCMConst.MDM_BACK_END_SERVER_PORT);
            this.UpdateCycle = SettingManager.ReadRegInt(regKey, BCMConst.UPDATE_CYCLE, 30);
            // Closing releases the handle that GetRegKey opened.
            regKey.Close();
        }

        /// <summary>
        /// Stores the cycle as decimal text; for example, 60 becomes "60", which ReadRegInt parses
        /// back to 60.
        /// </summary>
        public void SaveUpdateCycle(int value)
        {
            WriteRegistry(BCMMainService.Get().RegPath, BCMConst.UPDATE_CYCLE, value);
            // The property is set before runUpdateTimer, so anything that reads UpdateCycle during
            // that call sees the new value.
            this.UpdateCycle = value;
            
            BCMMainService.Get().DeviceList.runUpdateTimer();
        }

        public void SaveServerInfo(string serverAddr, string serverPort)
        {
            int port = 0;
            // If the port text does not parse, for example "abc", nothing is written and both
            // properties keep their old values.
            if (int.TryParse(serverPort, out port))
            {
                RegistryKey regKey = GetRegKey(BCMMainService.Get().RegPath);
                regKey.SetValue(BCMConst.SERVER_ADDR, serverAddr);
                // The raw port string is stored rather than the parsed int; load parses it again
                // with ReadRegInt.
                regKey.SetValue(BCMConst.SERVER_PORT, serverPort);

                regKey.Flush();
                regKey.Close();
                
                this.ServerAddress = serverAddr;
                this.ServerPort = port;
            }
        }

        /// <summary>
        /// GetRegKey creates the device subkey if needed. Once it holds this value,
        /// IsRegisteredDevice counts the serial as registered even if SaveDeviceInfo never ran.
        /// </summary>
        public void SaveAuthKey(string serialNumber, string authKey)
        {
            WriteRegistry(BCMMainService.Get().RegPath + "\\" + serialNumber, BCMConst.AUTH_KEY, authKey);
        }

        public void SaveScheduleData(string serialNumber, ulong recordKey, ulong scheduleKey)
        {
            RegistryKey regKey = GetRegKey(BCMMainService.Get().RegPath + "\\" + serialNumber);
            // ulong values are stored as text, for example "12345", and GetDeviceInfo reads them
            // back with ulong.Parse.
            regKey.SetValue(BCMConst.POWER_ON_SCHEDULE_R_KEY, recordKey);
            regKey.SetValue(BCMConst.POWER_ON_SCHEDULE_ID, scheduleKey);

            regKey.Flush();
            regKey.Close();
        }

        #region - device list -

        /// <summary>
        /// Writes every device field into the subkey named by the serial number, creating it if
        /// needed.
        /// </summary>
        public void SaveDeviceInfo(DeviceInfo devInfo)
        {
            if (devInfo == null)
            {
                return;
            }

            // A device with an empty model name is not persisted, so it cannot become registered
            // through this method.
            if (devInfo.ModelName.Equals(""))
            {
                return;
            }

            RegistryKey regKey = GetRegKey(BCMMainService.Get().RegPath + "\\" + devInfo.SerialNumber);

            regKey.SetValue(BCMConst.MODEL_NAME, devInfo.ModelName);
            regKey.SetValue(BCMConst.FW_VERSION, devInfo.FWVersion);
            regKey.SetValue(BCMConst.BGT_FW_VERSION, devInfo.BgtFWVersion);
            regKey.SetValue(BCMConst.PORT_NAME, devInfo.PortName);
            regKey.SetValue(BCMConst.USB_PATH, devInfo.UsbDevicePath);
            regKey.SetValue(BCMConst.PORT_TYPE, devInfo.PortType);
            regKey.SetValue(BCMConst.PORT_CONN_TYPE, devInfo.PortConnType);
            regKey.SetValue(BCMConst.AUTH_KEY, devInfo.AuthKey);
            regKey.SetValue(BCMConst.PRINTER_LISTEN_PORT, devInfo.PrinterListenPort);
            regKey.SetValue(BCMConst.MAC_ADDRESS, devInfo.MacAddress);
            regKey.SetValue(BCMConst.IP_ADDRESS, devInfo.IpAddress);
            regKey.SetValue(BCMConst.EMULATION, devInfo.Emulation);
            regKey.SetValue(BCMConst.PRINTER_TYPE, devInfo.PrinterType);
            regKey.SetValue(BCMConst.CONNECTION_TYPE, devInfo.ConnectionType);
            // Stored as text like the SaveScheduleData values, so GetDeviceInfo's ulong.Parse
            // reads them back.
            regKey.SetValue(BCMConst.POWER_ON_SCHEDULE_R_KEY, devInfo.scheduleRecordKey);
            regKey.SetValue(BCMConst.POWER_ON_SCHEDULE_ID, devInfo.scheduleNumberKey);

            // Only true is written, and false removes the value. An absent value reads back as
            // false in GetDeviceInfo.
            if (devInfo.TestDevice)
            {
                // A bool is stored as the text "True", which bool.Parse in GetDeviceInfo accepts.
                regKey.SetValue(BCMConst.TEST_DEVICE, devInfo.TestDevice);
            }
            else
            {
                // Passing false makes DeleteValue a no-op when the value is already absent.
                regKey.DeleteValue(BCMConst.TEST_DEVICE, false);
            }

            regKey.Flush();
            regKey.Close();
        }

        public void RemoveDevice(string serialNumber)
        {
            RegistryKey regKey = GetRegKey(BCMMainService.Get().RegPath);
            // The one-argument DeleteSubKey throws when the subkey is missing or has subkeys of
            // its own, so the serial must name an existing leaf subkey.
            regKey.DeleteSubKey(serialNumber);
            regKey.Close();
        }

        /// <summary>
        /// Returns null when the serial is not registered. Otherwise, missing string values come
        /// back as "" and missing ints as 0.
        /// </summary>
        public DeviceInfo GetDeviceInfo(string serialNumber)
        {
            DeviceInfo devInfo = null;

            // Checked first so that an unknown serial does not have an empty subkey created by
            // GetRegKey below.
            if (IsRegisteredDevice(serialNumber) == false)
            {
                return devInfo;
            }

            devInfo = new DeviceInfo(serialNumber);
            RegistryKey regKey = GetRegKey(BCMMainService.Get().RegPath + "\\" + serialNumber);

            // Model and firmware fields are handed to the device as a JSON string through
            // SetInformation rather than assigned one by one.
            JsonHelper jsonHelper = new JsonHelper();
            jsonHelper.addKeyValue("serial_number", serialNumber);
            jsonHelper.addKeyValue("model_name", SettingManager.ReadRegString(regKey, BCMConst.MODEL_NAME));
            jsonHelper.addKeyValue("fw_version", SettingManager.ReadRegString(regKey, BCMConst.FW_VERSION));
            jsonHelper.addKeyValue("bgt_fw_version", SettingManager.ReadRegString(regKey, BCMConst.BGT_FW_VERSION));
            devInfo.SetInformation(jsonHelper.makeJsonString());

            devInfo.PortName = SettingManager.ReadRegString(regKey, BCMConst.PORT_NAME);
            devInfo.UsbDevicePath = SettingManager.ReadRegString(regKey, BCMConst.USB_PATH);
            devInfo.PortType = SettingManager.ReadRegInt(regKey, BCMConst.PORT_TYPE);
            devInfo.PortConnType = SettingManager.ReadRegInt(regKey, BCMConst.PORT_CONN_TYPE);
            devInfo.AuthKey = SettingManager.ReadRegString(regKey, BCMConst.AUTH_KEY);
            devInfo.PrinterListenPort = SettingManager.ReadRegInt(regKey, BCMConst.PRINTER_LISTEN_PORT);
            devInfo.MacAddress = SettingManager.ReadRegString(regKey, BCMConst.MAC_ADDRESS);
            devInfo.IpAddress = SettingManager.ReadRegString(regKey, BCMConst.IP_ADDRESS);
            devInfo.Emulation = SettingManager.ReadRegString(regKey, BCMConst.EMULATION);
            devInfo.PrinterType = SettingManager.ReadRegString(regKey, BCMConst.PRINTER_TYPE);
            devInfo.ConnectionType = SettingManager.ReadRegString(regKey, BCMConst.CONNECTION_TYPE);

            string recordKey = SettingManager.ReadRegString(regKey, BCMConst.POWER_ON_SCHEDULE_R_KEY);

            if (recordKey == "")
            {
                devInfo.scheduleRecordKey = 0;
            }
            else
            {
                // Non-numeric text here makes ulong.Parse throw; only an absent value maps to 0.
                devInfo.scheduleRecordKey = ulong.Parse(recordKey);
            }

            string scheduleKey = SettingManager.ReadRegString(regKey, BCMConst.POWER_ON_SCHEDULE_ID);

            if (scheduleKey == "")
            {
                devInfo.scheduleNumberKey = 0;
            }
            else
            {
                devInfo.scheduleNumberKey = ulong.Parse(scheduleKey);
            }

            // An absent value defaults to "false". A stored "True" or "False" parses without
            // regard to case.
            string testDevice = SettingManager.ReadRegString(regKey, BCMConst.TEST_DEVICE);

            if (testDevice == "")
            {
                testDevice = "false";
            }
            devInfo.TestDevice = bool.Parse(testDevice);
            regKey.Close();

            return devInfo;
        }

        /// <summary>
        /// Returns one entry per subkey in the same order. Subkeys with no values are replaced by
        /// "", so callers must skip empty entries.
        /// </summary>
        public string[] GetSerialNumberList()
        {
            RegistryKey regKey = GetRegKey(BCMMainService.Get().RegPath);
            string[] serialNumbers = regKey.GetSubKeyNames();

            for (int i = 0; i < serialNumbers.Length; i++)
            {
                RegistryKey key = GetRegKey(BCMMainService.Get().RegPath + "\\" + serialNumbers[i]);

                // A subkey with no values, such as one left behind by an earlier GetRegKey call,
                // does not count as a device.
                if (key.GetValueNames().Length == 0)
                {
                    serialNumbers[i] = "";
                }

                key.Close();
            }

            regKey.Close();

            return serialNumbers;
        }

        /// <summary>
        /// Compares ordinally and case-sensitively against the subkey names as GetSubKeyNames
        /// returns them, skipping the "" placeholders.
        /// </summary>
        public bool IsRegisteredDevice(string serialNumber)
        {
            string[] serialNumbers = GetSerialNumberList();

            bool isRegistered = false;

            foreach (string sn in serialNumbers)
            {
                if (sn.Length > 0)
                {
                    if (sn == serialNumber)
                    {
                        isRegistered = true;
                        break;
                    }
                }
            }

            return isRegistered;
        }

        #endregion

        #region - registry -

        /// <summary>
        /// Failures inside SetValue or Flush are shown in a message box and swallowed, so callers
        /// cannot detect them. A failure in GetRegKey happens before the try and propagates.
        /// </summary>
        public static void WriteRegistry(string path, string key, string value)
        {
            RegistryKey regKey = GetRegKey(path);

            try
            {
                regKey.SetValue(key, value);
                regKey.Flush();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, StringLib.Title);
            }
            finally
            {
                regKey.Close();
            }
        }

        /// <summary>
        /// The int is stored as decimal text, not as a DWORD; readers parse it back with TryParse.
        /// </summary>
        public static void WriteRegistry(string path, string key, int value)
        {
            RegistryKey regKey = GetRegKey(path);

            try
            {
                regKey.SetValue(key, "" + value);
                regKey.Flush();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, StringLib.Title);
            }
            finally
            {
                regKey.Close();
            }
        }

        /// <summary>
        /// A missing value yields "". A stored DWORD comes back as its decimal text.
        /// </summary>
        public static string ReadRegistry(string path, string key)
        {
            RegistryKey regKey;

            regKey = GetRegKey(path);
            string retVal = regKey.GetValue(key, "").ToString();
            regKey.Close();

            return retVal;
        }

        /// <summary>
        /// defaultValue is used only when the value is missing and is converted with ToString, so a
        /// default of 5 returns "5".
        /// </summary>
        public static string ReadRegistry(string path, string key, object defaultValue)
        {
            RegistryKey regKey;

            regKey = GetRegKey(path);
            string retVal = regKey.GetValue(key, defaultValue).ToString();
            regKey.Close();

            return retVal;
        }

        /// <summary>
        /// Opens the key with write access under HKEY_CURRENT_USER. If it does not exist,
        /// CreateSubKey makes it, so even a read of an unknown path leaves an empty key behind.
        /// </summary>
        static RegistryKey GetRegKey(string path)
        {
            RegistryKey regKey = null;

            regKey = Registry.CurrentUser.OpenSubKey(path, true);

            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(path);
            }

            return regKey;
        }

        static string ReadRegString(RegistryKey regKey, string key)
        {
            string retVal;

            retVal = regKey.GetValue(key, "").ToString();

            return retVal;
        }

        /// <summary>
        /// A missing value reads as "0", so it yields 0, and text that does not parse also yields
        /// 0; for example, a DWORD 9100 or the text "9100" both return 9100.
        /// </summary>
        static int ReadRegInt(RegistryKey regKey, string key)
        {
            string retVal;

            retVal = regKey.GetValue(key, "0").ToString();

            int wRetVal;

            if (int.TryParse(retVal, out wRetVal))
            {
                return wRetVal;
            }
            
            return 0;
        }

        /// <summary>
        /// A missing value reads as the default's text. Unparsable text, such as "abc" with a
        /// default of 30, returns 30.
        /// </summary>
        static int ReadRegInt(RegistryKey regKey, string key, int defaultVal)
        {
            string str = regKey.GetValue(key, "" + defaultVal).ToString();

            int wRetVal;

            if (int.TryParse(str, out wRetVal))
            {
                return wRetVal;
            }

            return defaultVal;
        }

        #endregion
    }
}
