/*
 * Coordinates devices, settings and server reachability as one process-wide object obtained
 * through BCSingleton. Construction detects test mode and builds a registry path. Settings are
 * loaded only by InitDeviceList, and the UDP emulator exists only after InitUdp. Adding or
 * removing a device updates the DeviceListManager and then raises events. UpdateServerState probes
 * the configured server and notifies listeners only when its state changes.
 */
using System;
using System.Diagnostics;
using System.Threading;
using CalnoTia;
using System.Windows.Forms;

namespace BelvaTra
{
    /// <summary>
    /// Obtained with BCSingleton&lt;BCMMainService&gt;.Get(); the constructor must stay private,
    /// because BCSingleton throws InvalidOperationException if the type has any public constructor.
    /// </summary>
    public class BCMMainService : BCSingleton<BCMMainService>
    {
        #region Member
        private readonly string settingFilePath = "bcmcfg.ini";
        public bool TestMode = false;
        /// <summary>
        /// While false, AddDeviceList clears the list before adding, so only the newest device is
        /// kept; CheckTestMode sets it to true together with TestMode.
        /// </summary>
        public bool SupportMultiDevice = false;

        // Device added event
        public event EventHandler<DeviceEventArgs> deviceAdded = null;
        // Device removed event     
        public event EventHandler<DeviceEventArgs> deviceRemoved = null;
        public event EventHandler<DeviceEventArgs> deviceViewUpdated = null;
        // Server view changed event
        public event EventHandler serverViewChanged = null;
        // device list changed event
        public event EventHandler deviceListUpdated = null;
        public event EventHandler<DeviceEventArgs> deviceUdpAdded = null;

        private DeviceListManager deviceList = null;
        private SettingManager settings = null;
        private UdpEmulator udp = null;

        private int serverState = BCConst.BCM_SERVER_STATE_UNKNOWN;
        private int preServerState = BCConst.BCM_SERVER_STATE_UNKNOWN;

        private string regPath;

        public SettingManager Settings
        {
            get { return settings; }
        }

        public DeviceListManager DeviceList
        {
            get { return deviceList; }
        }

        public int DeviceCount
        {
            get { return deviceList.Count; }
        }

        public int ServerState
        {
            get { return serverState; }
        }

        public string RegPath
        {
            get { return regPath; }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Init runs first, so test mode and RegPath are fixed before the settings object is
        /// fetched; the settings are not loaded here.
        /// </summary>
        private BCMMainService()
        {
            Init();
            settings = BCSingleton<SettingManager>.Get();
            deviceList = new DeviceListManager();

            serverState = BCConst.BCM_SERVER_STATE_UNKNOWN;
            preServerState = BCConst.BCM_SERVER_STATE_UNKNOWN;
        }

        private void Init()
        {
            CheckTestMode();
            SetRegPath();
        }

        private void CheckTestMode()
        {
            string fileName = Process.GetCurrentProcess().MainModule.FileName;

            // Contains tests the whole path, so a folder name such as C:\build_test\app.exe also
            // turns on test mode.
            if (fileName.Contains("_test"))
            {
                TestMode = true;
                SupportMultiDevice = true;
            }
        }

        private void SetRegPath()
        {
            string productName = Application.ProductName;
            productName = productName.Replace(".vshost", "");

            // Example: "HKEY_CURRENT_USER\Software\Microsoft\App\1.0" gets the replacement
            // segment, loses the hive, then the version, giving "Software\<segment>\App". The next
            // cut keeps text up to the end of the nine-character segment, and the product name is
            // appended. Without that segment, IndexOf gives -1 and only eight characters remain.
            regPath = Application.UserAppDataRegistry.Name;

            if (regPath.Contains(@"\Microsoft"))
            {
                regPath = regPath.Replace(@"\Microsoft", @"\SELTETEC");
            }

            regPath = regPath.Substring(regPath.IndexOf(@"\") + 1);
            regPath = regPath.Substring(0, regPath.LastIndexOf(@"\"));
            regPath = regPath.Substring(0, regPath.IndexOf(@"\SELTETEC") + 9);
            regPath = regPath + @"\" + productName;
        }

        public void InitDeviceList()
        {
            // Settings are loaded before the device list is initialised; this is the only place in
            // this class that loads them.
            settings.load();
            deviceList.init();
        }
        #endregion

        #region Finalization
        public void CleanUpService()
        {
            if (udp != null)
                udp.destroy();

            deviceList.destroy();
        }
        #endregion

        public void InitUdp()
        {
            udp = new UdpEmulator();
            udp.init();
        }

        public void UpdateDeviceView(string serialNumber)
        {
            DeviceEventArgs devEvt = new DeviceEventArgs(serialNumber);
            if (deviceViewUpdated != null)
            {
                // The sender is the instance from Get(), the same object as this.
                deviceViewUpdated(BCSingleton<BCMMainService>.Get(), devEvt);
            }
        }

        public void UpdateServerView()
        {
            if (serverViewChanged != null)
            {
                serverViewChanged(this, null);
            }
        }

        public void AddUdpDevice(DeviceInfo devInfo)
        {
            if (deviceUdpAdded != null)
            {
                deviceUdpAdded(this, new DeviceEventArgs(devInfo));
            }
        }

        public void AddDeviceList(DeviceInfo devInfo)
        {
            if (!SupportMultiDevice)
            {
                deviceList.RemoveAll();
            }

            // Test devices are initialised before being stored and announced, so deviceAdded
            // handlers see the initialised info.
            if (devInfo.TestDevice == true)
            {
                devInfo.InitTestDevInfo();
            }

            deviceList.Add(devInfo);

            if (deviceAdded != null)
            {
                DeviceEventArgs devEvt = new DeviceEventArgs(devInfo);
                deviceAdded(this, devEvt);
            }
        }
       
        public void RemoveDeviceList(string serialNumber, bool userRemove)
        {
            if (userRemove == false)
            {
                // A modal box blocks this thread until it is dismissed, before the delays below
                // start.
                MessageBox.Show(StringLib.RemovedPrinter, StringLib.Title);
            }

            // deviceList.Remove(SN) 보다 먼저 호출해야 한다.
            // Alive check로 확인이 되는 것도 있기 때문
            try
            {
                Thread.Sleep(1000);
            }
            catch (ThreadInterruptedException e)
            {
            }

            // Stops the services of every listed device, not only serialNumber's, even in
            // multi-device mode; the two sleeps block the caller for at least 1.5 seconds.
            deviceList.StopServiceAll();

            Thread.Sleep(500);

            if (deviceRemoved != null)
            {
                DeviceEventArgs devEvt = new DeviceEventArgs(serialNumber);
                deviceRemoved(this, devEvt);
            }

            if (!SupportMultiDevice)
            {
                deviceList.RemoveAll();
            }
            else
            {
                deviceList.Remove(serialNumber);
            }
            if (this.deviceListUpdated != null)
            {
                this.deviceListUpdated(this, null);
            }
            UpdateServerView();
        }

        #region Helper Method
        public bool ServerConnected(string serialNumber)
        {
            // An unknown serial gives null here, so this helper returns false and PrinterStatus
            // returns ERROR.
            DeviceManager dm = deviceList[serialNumber]; 

            if (dm != null)
            {
                return dm.ServerConnected;
            }

            return false;
        }

        public bool PrinterConnected(string serialNumber)
        {
            DeviceManager dm = deviceList[serialNumber];
            if (dm != null)
            {
                return dm.PrinterConnected;
            }

            return false;
        }

        public PrinterStatus PrinterStatus(string serialNumber)
        {
            DeviceManager dm = deviceList[serialNumber];
            if (dm != null)
            {
                return dm.PrinterStatus;
            }

            return BelvaTra.PrinterStatus.ERROR;
        }
        #endregion

        public void SaveServerInfo(string serverAddr, string serverPort)
        {
            int portNum = 0;
            // A non-numeric port is ignored and nothing is saved; the range is not checked, so
            // "70000" is saved.
            if (!int.TryParse(serverPort, out portNum))
            {
                return;
            }

            settings.SaveServerInfo(serverAddr, serverPort);
        }

        public bool TestServerConnection(string serverAddr, int serverPort)
        {
            ServerConnector serverConn = new ServerConnector();
            bool isConn = serverConn.connect(serverAddr, serverPort);
            serverConn.disconnect();

            return isConn;
        }

        public void UpdateServerState()
        {
            // An empty address skips the probe; otherwise a live connect attempt decides OK or
            // ERROR, so this call waits on the network.
            if (settings.ServerAddress == "")
                serverState = BCConst.BCM_SERVER_STATE_UNKNOWN;
            else if (TestServerConnection(settings.ServerAddress, settings.ServerPort) == true)
                serverState = BCConst.BCM_SERVER_STATE_OK;
            else
                serverState = BCConst.BCM_SERVER_STATE_ERROR;
            
            // Example: ERROR followed by ERROR raises nothing, while ERROR followed by OK raises
            // serverViewChanged once and stores OK.
            if (this.preServerState != this.serverState)
            {
                UpdateServerView();
                this.preServerState = this.serverState;
            }
        }
    }
}
