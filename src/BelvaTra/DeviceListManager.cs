/*
 * Keeps an in-memory list of DeviceManager objects in step with the device entries held by
 * SettingManager, and polls printer status on a timer. init loads the saved entries and starts the
 * timer. Add, Remove and RemoveAll change the list and the saved settings together, and a device's
 * service is stopped before it leaves the list. The list object is also the lock, and loops that
 * call out to devices walk a copy so the lock is not held during those calls.
 */
using System.Collections.Generic;
using System.Threading;
using CalnoTia;

namespace BelvaTra
{
    /// <summary>
    /// The registered printers, one DeviceManager each, in registration order. A timer polls the
    /// status of every connected printer each Settings.UpdateCycle seconds.
    /// </summary>
    public class DeviceListManager
    {
        private List<DeviceManager> devices = new List<DeviceManager>();
        private Timer updateTimer;

        public int Count
        {
            get { lock (devices) { return devices.Count; } }
        }

        /// <summary>
        /// Indexes in registration order; an index outside 0..Count-1 throws as List does.
        /// </summary>
        public DeviceManager this[int index]
        {
            get { lock (devices) { return devices[index]; } }
        }

        /// <summary>
        /// null for a serial number that is not in the list. Serial numbers are the registry's key
        /// names, which compare without case.
        /// </summary>
        public DeviceManager this[string serialNumber]
        {
            get
            {
                lock (devices)
                {
                    return devices.Find(dm => string.Equals(dm.SerialNumber, serialNumber, System.StringComparison.OrdinalIgnoreCase));
                }
            }
        }

        private SettingManager Settings
        {
            get { return BCSingleton<BCMMainService>.Get().Settings; }
        }

        /// <summary>
        /// Entries with an empty name or no stored DeviceInfo are skipped. Only the polling timer
        /// starts here; no service is started.
        /// </summary>
        public void init()
        {
            foreach (string serialNumber in Settings.GetSerialNumberList())
            {
                if (serialNumber == "") continue;
                DeviceInfo devInfo = Settings.GetDeviceInfo(serialNumber);
                if (devInfo != null)
                {
                    lock (devices) { devices.Add(new DeviceManager(devInfo)); }
                }
            }
            runUpdateTimer();
        }

        public void Add(DeviceInfo devInfo)
        {
            Settings.SaveDeviceInfo(devInfo);
            DeviceManager old = this[devInfo.SerialNumber];
            // A second Add for the same serial number, matched without case, stops and replaces
            // the old manager rather than adding a duplicate. The new manager's service is not
            // started here.
            if (old != null) old.stopService();
            lock (devices)
            {
                if (old != null) devices.Remove(old);
                devices.Add(new DeviceManager(devInfo));
            }
        }

        public void Remove(string serialNumber)
        {
            DeviceManager dm = this[serialNumber];
            // An unknown serial number changes nothing, neither the list nor the saved settings.
            if (dm == null) return;
            dm.stopService();
            lock (devices) { devices.Remove(dm); }
            Settings.RemoveDevice(serialNumber);
        }

        public void RemoveAll()
        {
            // Remove changes the list, so the loop walks a copy.
            foreach (DeviceManager dm in snapshot())
            {
                Remove(dm.SerialNumber);
            }
        }

        /// <summary>
        /// A copy to walk while services start, stop or leave the list.
        /// </summary>
        private List<DeviceManager> snapshot()
        {
            lock (devices) { return new List<DeviceManager>(devices); }
        }

        public bool RunService(string serialNumber)
        {
            DeviceManager dm = this[serialNumber];
            return dm != null && dm.RunService();
        }

        public void StopService(string serialNumber)
        {
            DeviceManager dm = this[serialNumber];
            if (dm != null) dm.stopService();
        }

        public void StopServiceAll()
        {
            foreach (DeviceManager dm in snapshot())
            {
                dm.stopService();
            }
        }

        public void runUpdateTimer()
        {
            // UpdateCycle is in seconds and Timer takes milliseconds. A cycle of 5 gives 5000, so
            // the first tick comes 5 s after the call and then every 5 s. Calling again
            // reschedules the existing timer with the current setting.
            int period = Settings.UpdateCycle * 1000;
            if (updateTimer == null)
                updateTimer = new Timer(updateTimer_Tick, null, period, period);
            else
                updateTimer.Change(period, period);
        }

        private void updateTimer_Tick(object state)
        {
            BCMMainService service = BCSingleton<BCMMainService>.Get();
            foreach (DeviceManager dm in snapshot())
            {
                // In test mode, devices marked TestDevice are polled even when no printer is
                // connected.
                bool testDevice = service.TestMode && dm.Info.TestDevice;
                if (dm.PrinterConnected || testDevice)
                {
                    // Runs on a thread-pool thread. An exception from one device is written to the
                    // console and the loop goes on to the next device.
                    try
                    {
                        dm.UpdatePrinterStatus(-1);
                    }
                    catch (System.Exception e)
                    {
                        System.Console.WriteLine(dm.Info.ModelName + " status update failed: " + e.Message);
                    }
                }
            }
        }

        public void destroy()
        {
            if (updateTimer != null)
            {
                // Disposed before the services stop, so no new tick is scheduled against stopping
                // devices.
                updateTimer.Dispose();
                updateTimer = null;
            }
            StopServiceAll();
        }
    }
}
