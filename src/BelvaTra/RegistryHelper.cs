using Microsoft.Win32;

namespace BelvaTra
{
    /// <summary>
    /// Reads and writes values on one printer's own key, BCMMainService.RegPath\serial under
    /// HKEY_CURRENT_USER, the key SettingManager keeps the printer's record in.
    /// </summary>
    public class RegistryHelper
    {
        private string path;

        public RegistryHelper(string serialNumber)
        {
            path = BCMMainService.Get().RegPath + "\\" + serialNumber;
        }

        public void writeRegKey(string key, object value)
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(path))
            {
                regKey.SetValue(key, value.ToString());
            }
        }

        public string readRegKey(string key, string defaultValue)
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(path))
            {
                return regKey.GetValue(key, defaultValue).ToString();
            }
        }
    }
}
