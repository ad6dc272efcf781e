/*
 * Wraps the port calls of CYROVIAPortLib in an instance class, and adds static helpers that list
 * ports and look up USB device details. An instance keeps one open counter: OpenPort sets it from
 * the library's result and ClosePort lowers it. While that counter is zero, every read, write,
 * query and callback-registration method returns 0 or false, or does nothing, without calling the
 * library. Setters and port create/remove calls forward to the library whatever the counter is, so
 * they can be used before opening. The static list helpers have the library fill a text buffer
 * with a capacity of 4096 and split that text on '|'.
 */
using System;
using System.Text;
using System.Timers;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;


namespace BelvaTra
{
    /// <summary>
    /// Stores no port or device ids; callers pass them on each call. The single counter is shared
    /// across whatever ids are passed, so one instance tracks opens as one count.
    /// </summary>
    class CYROVIAPortCommon
    {
        /// <summary>
        /// Zero means closed to this wrapper. OpenPort replaces the value rather than adding to it,
        /// and ClosePort calls the library only when the count falls to zero.
        /// </summary>
        int openCount;

        public CYROVIAPortCommon()
        {
            openCount = 0;
        }
        
        
        public void SetTrace(int traceMode, bool binaryMode)
        {
            CYROVIAPortLib.SetTrace(traceMode, binaryMode);
        }
        public int CreatePortW(int portType, String portName, int deviceType)
        {
            return CYROVIAPortLib.CreatePortW(portType, portName, deviceType);
        }
        public int CreatePortA(int portType, String portName, int deviceType)
        {
            return CYROVIAPortLib.CreatePortA(portType, portName, deviceType);
        }
        public int RemovePort(int portId, int deviceId)
        {
            return CYROVIAPortLib.RemovePort(portId, deviceId);
        }
        public void SetOutputBufferSize(int portId, int outBufferSize)
        {
            CYROVIAPortLib.SetOutputBufferSize(portId, outBufferSize);
        }
        public void SetConnectMode(int portId, int connectMode)
        {
            CYROVIAPortLib.SetConnectMode(portId, connectMode);
        }
        public void SetReadThreadInterval(int portId, int readThreadInterval)
        {
            CYROVIAPortLib.SetReadThreadInterval(portId, readThreadInterval);
        }
        public void SetUseReadThread(int portId, bool useThread)
        {
            CYROVIAPortLib.SetUseReadThread(portId, useThread);
        }
        public void SetUseOverlappedIO(int portId, bool useOverlapped)
        {
            CYROVIAPortLib.SetUseOverlappedIO(portId, useOverlapped);
        }
        public void SetUseWriteNullByte(int portId, bool useWriteNullByte)
        {
            CYROVIAPortLib.SetUseWriteNullByte(portId, useWriteNullByte);
        }
        public void SetNetworkConnectionTimeout(int portId, int connectTimeout, int pingTimeout, int pingCount)
        {
            CYROVIAPortLib.SetNetworkConnectionTimeout(portId, connectTimeout, pingTimeout, pingCount);
        }
        public void SetNetworkWriteTimeout(int portId, int wouldBlockWaitTime, int wouldBlockTimeout)
        {
            CYROVIAPortLib.SetNetworkWriteTimeout(portId, wouldBlockWaitTime, wouldBlockTimeout);
        }

        public void SetComPortDevCtrl(int portId, bool enableCtrl)
        {
            CYROVIAPortLib.SetComPortDevCtrl(portId, enableCtrl);
        }

        public void SetCheckModemStatus(int portId, bool bCheckCTS, bool bCheckDSR)
        {
            CYROVIAPortLib.SetCheckModemStatus(portId, bCheckCTS, bCheckDSR);
        }

        public void SetSleepAfterWriting(int portId, int sleepTime)
        {
            CYROVIAPortLib.SetSleepAfterWriting(portId, sleepTime);
        }

        /// <summary>
        /// Applies connect mode, null-byte writing, read thread and overlapped I/O to the port,
        /// then opens it. The library's return value becomes the counter, so a return of 0 leaves
        /// every gated method inactive.
        /// </summary>
        public int OpenPort(int portId, int deviceId, int connectMode, bool useWriteNull, bool useReadThread, bool useOverlappedIO)
        {
            CYROVIAPortLib.SetConnectMode(portId, connectMode);
            CYROVIAPortLib.SetUseWriteNullByte(portId, useWriteNull);
            CYROVIAPortLib.SetUseReadThread(portId, useReadThread);
            CYROVIAPortLib.SetUseOverlappedIO(portId, useOverlappedIO);
            openCount = CYROVIAPortLib.OpenPort(portId, deviceId);

            return openCount;
        }
    
        /// <summary>
        /// Returns false only when the counter is already zero. Example: with a counter of 2, the
        /// first call drops it to 1 and returns true without touching the library; the second drops
        /// it to 0 and closes the native port.
        /// </summary>
        public bool ClosePort(int portId, int deviceId)
        {
            if (openCount == 0) return false;

            openCount -= 1;
            if (openCount > 0) return true;
            openCount = 0;

            CYROVIAPortLib.ClosePort(portId, deviceId);
            return true;
        }

        /// <summary>
        /// Returns 0 without reading while closed; otherwise returns the byte count the library
        /// reported.
        /// </summary>
        public int Read(byte[] readBuffer, int reqReadLen, int timeout, int portId, int deviceId)
        {
            if (openCount == 0) return 0;

            // Native scratch block of twice the requested length. The library writes into it, and
            // the data is then copied to managed memory.
            IntPtr unmanagedPointer = Marshal.AllocHGlobal(reqReadLen*2);

            int read_len = CYROVIAPortLib.Read(unmanagedPointer, reqReadLen, timeout, portId, deviceId);

            // Copies exactly the reported count into readBuffer from index 0, so readBuffer must
            // hold at least that many bytes. The native block is freed straight after the copy.
            Marshal.Copy(unmanagedPointer, readBuffer, 0, read_len);
            Marshal.FreeHGlobal(unmanagedPointer);

            return read_len;
        }

        public int ReadAvailable(int portId, int deviceId)
        {
            if (openCount == 0) return 0;

            return CYROVIAPortLib.ReadAvailable(portId, deviceId);
        }
        /// <summary>
        /// Polls until at least minReadCount bytes are waiting or timeout milliseconds have passed,
        /// and returns the last count seen. If minReadCount is 0 or less it never stops early and
        /// always waits the full timeout. If timeout is 0 or less the loop is skipped and 0 is
        /// returned.
        /// </summary>
        public int ReadAvailable(int timeout, int minReadCount, int portId, int deviceId)
        {
            if (openCount == 0) return 0;

            // The result of this first query is discarded; only the counts taken inside the loop
            // are returned.
            CYROVIAPortLib.ReadAvailable(portId, deviceId);

            int avaDataCount = 0;

            int startTime = Environment.TickCount;
            while (Environment.TickCount - startTime < timeout)
            {
                // If the port is closed during the wait, returns the count from the previous pass.
                if (openCount == 0) return avaDataCount;

                avaDataCount = ReadAvailable(portId, deviceId);

                if (minReadCount > 0 && avaDataCount >= minReadCount) break;

                // Sets the poll interval: 50 ms for timeouts over 500, otherwise a tenth of the
                // timeout. Example: timeout 300 sleeps 30 ms per pass and timeout 1000 sleeps 50
                // ms; timeouts under 10 give Sleep(0).
                if (timeout > 500)
                    Thread.Sleep(50);
                else
                    Thread.Sleep(timeout/10);
            }

            return avaDataCount;
        }

        public int Write(byte[] writeBuffer, int writeLen, int portId)
        {
            if (openCount == 0) return 0;
            return CYROVIAPortLib.Write(writeBuffer, writeLen, portId);
        }

        /// <summary>
        /// Same gating as Write; afterSleep is passed straight to the library call.
        /// </summary>
        public int WriteWithSleep(byte[] writeBuffer, int writeLen, int afterSleep, int portId)
        {
            if (openCount == 0) return 0;
            return CYROVIAPortLib.WriteWithSleep(writeBuffer, writeLen, afterSleep, portId);
        }

        public void SetWriteLock(bool isWriteLock, int portId)
        {
            if (openCount == 0) return;
            CYROVIAPortLib.SetWriteLock(isWriteLock, portId);
        }

        public void Clear(int portId, int deviceId)
        {
            if (openCount == 0) return;

            CYROVIAPortLib.Clear(portId, deviceId);
        }

        /// <summary>
        /// Reports open only when the counter is nonzero and the library's power-state query for
        /// the port returns true.
        /// </summary>
        public bool IsOpen(int portId)
        {
            if (openCount == 0) return false;
            return CYROVIAPortLib.IsPowerState(portId);
        }

        public bool GetAsbMode(int portId, int deviceId)
        {
            if (openCount == 0) return false;
            return CYROVIAPortLib.GetAsbMode(portId, deviceId);
        }
        public bool GetPnPMode(int portId)
        {
            if (openCount == 0) return false;
            return CYROVIAPortLib.GetPnPMode(portId);
        }
        /// <summary>
        /// While closed, this and the other callback setters below drop the registration silently,
        /// so register callbacks after OpenPort.
        /// </summary>
        public void SetDataReceiver(int portId, int deviceId, CYROVIAPortLib.fnSetDataReceiver DataReceiver)
        {
            if (openCount == 0) return;
            CYROVIAPortLib.SetDataReceiver(portId, deviceId, DataReceiver);
        }

        public void SetPowerStatusReceiver(int portId, int deviceId, CYROVIAPortLib.fnReceivePowerStatusCb ReceivePowerStatusCb)
        {
            if (openCount == 0) return;
            CYROVIAPortLib.SetPowerStatusReceiver(portId, deviceId, ReceivePowerStatusCb);
        }

        public void SetAsbMode(bool enabled, int portId, int deviceId, CYROVIAPortLib.fnReceiveASBCb ReceiveASBCb)
        {
            if (openCount == 0) return;
            CYROVIAPortLib.SetAsbMode(enabled, portId, deviceId, ReceiveASBCb);
        }
        public void SetPnPMode(bool enabled, int portId, CYROVIAPortLib.fnReceivePnPCb ReceivePnPCb)
        {
            if (openCount == 0) return;
            CYROVIAPortLib.SetPnPMode(enabled, portId, ReceivePnPCb);
        }

        public void SetBgateAlarmReceiver(int portId, int deviceId, CYROVIAPortLib.fnReceiveBgateAlarmCb ReceiveBgateAlarmCb)
        {
            if (openCount == 0) return;
            CYROVIAPortLib.SetBgateAlarmReceiver(portId, deviceId, ReceiveBgateAlarmCb);
        }
        /// <summary>
        /// Sends buf either framed (packetType 1) or as its first bufLength bytes unchanged. Every
        /// other packetType value takes the unframed path. The bytes go out through Write, so
        /// nothing is sent while closed.
        /// </summary>
        public void packWrite(int packetType, byte[] buf, int bufLength, int portId)
        {
            if (openCount == 0) return;

            List<Byte> packList = new List<Byte>();
            if (packetType == 1)
            {
                // Fixed 8-byte opening frame; the closing frame below differs from it only in the
                // seventh byte.
                byte[] header = { (byte)'B', (byte)'X', (byte)'L', 0x00, 0x00, 0x08, (byte)'p', 0x0A };
                packList.AddRange(header);

                // Length block in which bytes 4 and 5 hold bufLength, high byte first. Example:
                // bufLength 300 gives 0x01 and 0x2C, and the whole packet is 8 + 6 + 300 + 8 = 322
                // bytes.
                byte[] size = { (byte)'B', (byte)'X', (byte)'L', 0x0A, 0x00, 0x00 };
                size[4] = (byte)(bufLength / 256);
                size[5] = (byte)(bufLength % 256);
                packList.AddRange(size);

                // Takes only the first bufLength bytes of buf, so bufLength must not exceed
                // buf.Length.
                packList.AddRange(new ArraySegment<Byte>(buf, 0, bufLength));

                byte[] tail = { (byte)'B', (byte)'X', (byte)'L', 0x00, 0x00, 0x08, (byte)'q', 0x0A };
                packList.AddRange(tail);
            }
            else
            {
                packList.AddRange(new ArraySegment<Byte>(buf, 0, bufLength));
            }

            Write(packList.ToArray(), packList.Count, portId);
        }

        /// <summary>
        /// Has the library write '|'-separated port names into the builder, passing 2000 as the
        /// third argument. Empty entries are removed, so an empty result or doubled separators give
        /// an empty array rather than blank names.
        /// </summary>
        public static String[] getPortList(int portType)
		{
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetPortListW(portType, pPortName, 2000);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
		}

        /// <summary>
        /// Same buffer and split as getPortList, with the listing done by the USB-specific library
        /// call.
        /// </summary>
        public static String[] getUsbPortList()
        {
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetUsbPortListW(pPortName);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
        }

        /// <summary>
        /// Same buffer and split, listing serial ports.
        /// </summary>
        public static String[] getSerialPortList()
        {
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetSerialPortListW(pPortName);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
        }

        /// <summary>
        /// Same buffer and split, listing parallel ports.
        /// </summary>
        public static String[] getParallelPortList()
        {
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetParallelPortListW(pPortName);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
        }

        /// <summary>
        /// Same buffer and split, listing Bluetooth ports.
        /// </summary>
        public static String[] getBluetoothPortList()
        {
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetBluetoothPortListW(pPortName);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
        }

        /// <summary>
        /// findTimeout and includePort go straight to the library; the text it returns is split on
        /// '|' with empty entries removed.
        /// </summary>
        public static String[] getNetworkPortList(int findTimeout, bool includePort)
        {
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetNetworkPortListW(pPortName, findTimeout, includePort);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
        }

        /// <summary>
        /// Same pattern as getNetworkPortList, using the Ethernet-specific library call.
        /// </summary>
        public static String[] getEthernetPortList(int findTimeout, bool includePort)
        {
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetEthernetPortListW(pPortName, findTimeout, includePort);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
        }

        /// <summary>
        /// Same pattern as getNetworkPortList, using the WLAN-specific library call.
        /// </summary>
        public static String[] getWlanPortList(int findTimeout, bool includePort)
        {
            StringBuilder pPortName = new StringBuilder(4096);

            CYROVIAPortLib.GetWlanPortListW(pPortName, findTimeout, includePort);

            string[] portList = pPortName.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return portList;
        }

        /// <summary>
        /// Returns USB PIDs instead of port names, split on '|' like the port lists.
        /// </summary>
        public static String[] getUSBPidList()
        {
            StringBuilder pPortPid = new StringBuilder(4096);

            CYROVIAPortLib.GetUsbPidListW(pPortPid);

            string[] pidList = pPortPid.ToString().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            return pidList;
        }

        /// <summary>
        /// Returns an empty string, not null, when the library reports failure, so callers should
        /// test for an empty result.
        /// </summary>
        public static String getUSBDevicePath(String usbPid)
        {
            StringBuilder _pDevicePath = new StringBuilder(4096);
            String _usbDevicePath = "";

            if (CYROVIAPortLib.GetUSBDevicePathW(usbPid, _pDevicePath))
            {
                _usbDevicePath = _pDevicePath.ToString();
            }
            return _usbDevicePath;
        }
        /// <summary>
        /// Maps a USB port name to a device path; returns an empty string on failure, like
        /// getUSBDevicePath.
        /// </summary>
        public static String convertUSBDevicePath(String usbPortName)
        {
            StringBuilder _pDevicePath = new StringBuilder(4096);
            String _usbDevicePath = "";

            if (CYROVIAPortLib.ConvertUSBDevicePathW(usbPortName, _pDevicePath))
            {
                _usbDevicePath = _pDevicePath.ToString();
            }
            return _usbDevicePath;
        }

        /// <summary>
        /// Looks up a device name by PID; returns an empty string when the library call returns
        /// false.
        /// </summary>
        public static String getDeviceName(String usbPid)
        {
            StringBuilder _pDeviceName = new StringBuilder(4096);
            String _deviceName = "";

            if (CYROVIAPortLib.GetDeviceNameW(usbPid, _pDeviceName))
            {
                _deviceName = _pDeviceName.ToString();
            }
            return _deviceName;
        }

        /// <summary>
        /// Reverse of getDeviceName: looks up a PID by device name, with an empty string on
        /// failure.
        /// </summary>
        public static String getDevicePid(String usbDeviceName)
        {
            StringBuilder _pDevicePid = new StringBuilder(4096);
            String _devicePid = "";

            if (CYROVIAPortLib.GetDevicePidW(usbDeviceName, _pDevicePid))
            {
                _devicePid = _pDevicePid.ToString();
            }
            return _devicePid;
        }

        /// <summary>
        /// Forwards straight to the library; the meaning of the returned integer and of detailType
        /// is left to the library.
        /// </summary>
        public static int getDeviceType(String usbPid, bool detailType)
        {
            return CYROVIAPortLib.GetDeviceTypeW(usbPid, detailType);
        }

        /// <summary>
        /// Same as getDeviceType, but keyed by device name instead of PID.
        /// </summary>
        public static int getDeviceTypeFromName(String usbDeviceName, bool detailType)
        {
            return CYROVIAPortLib.GetDeviceTypeFromNameW(usbDeviceName, detailType);
        }
    }
}
