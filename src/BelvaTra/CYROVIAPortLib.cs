/*
 * Declares the managed entry points into the native port library and the delegate types it calls
 * back through, so the rest of the program can create, configure, open, read, write and close
 * ports with plain static calls. Most calls are keyed by an int portId, and the open, close,
 * remove, read and clear calls also take a deviceId. Registering a callback hands a managed
 * delegate to native code. The port and device lookups write into StringBuilder buffers that the
 * caller sizes. Three private kernel32 imports let this class load a library and look up an export
 * by name.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace BelvaTra {
    class CYROVIAPortLib {
        /// <summary>
        /// The runtime finds this DLL through the normal Windows search on the first call to any
        /// import that names it, not when the class loads. A missing library therefore shows up as
        /// a DllNotFoundException at that first call.
        /// </summary>
        private const String PORT_LIB_NAME = "bxlport.dll";

        /// <summary>
        /// The module handle comes back as an int, and GetProcAddress takes it in that same form.
        /// CharSet.Ansi on GetProcAddress marshals the export name as a narrow string, the only
        /// form that API accepts.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int LoadLibrary(string libraryName);

        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(int hwnd, string procedureName);

        /// <summary>
        /// Native code keeps only a function pointer to a delegate passed through the Set*Receiver,
        /// SetAsbMode or SetPnPMode calls. The caller must keep the delegate instance referenced
        /// for as long as it is registered; if the garbage collector reclaims it, the next native
        /// callback runs through a released thunk. For fnSetDataReceiver, readBuffer is a native
        /// pointer, so copy len bytes out with Marshal.Copy to keep the data.
        /// </summary>
        public delegate void fnSetDataReceiver(IntPtr readBuffer, int len);
        public delegate void fnReceivePowerStatusCb(int powerStatus);
        public delegate void fnReceiveASBCb(IntPtr asb);
        public delegate void fnReceiveBgateAlarmCb(int alarm, int type, int status);
        public delegate void fnReceivePnPCb(IntPtr connected, int pnpCount);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetTrace(int traceMode, bool binaryMode);

        /// <summary>
        /// Both create calls take the same arguments and differ only in marshalling. LPWStr passes
        /// portName as UTF-16, while LPStr converts it to the system ANSI code page, so characters
        /// outside that code page may not survive CreatePortA.
        /// </summary>
        [DllImport(PORT_LIB_NAME)]
        public static extern int CreatePortW(int portType, [MarshalAs(UnmanagedType.LPWStr)] String portName, int deviceType);

        [DllImport(PORT_LIB_NAME)]
        public static extern int CreatePortA(int portType, [MarshalAs(UnmanagedType.LPStr)] String portName, int deviceType);

        [DllImport(PORT_LIB_NAME)]
        public static extern int RemovePort(int portId, int deviceId);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetOutputBufferSize(int portId, int outBufferSize);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetConnectMode(int portId, int connectMode);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetReadThreadInterval(int portId, int readThreadInterval);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetUseReadThread(int portId, bool useThread);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetUseOverlappedIO(int portId, bool useOverlapped);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetUseWriteNullByte(int portId, bool useWriteNullByte);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetNetworkConnectionTimeout(int portId, int connectTimeout, int pingTimeout, int pingCount);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetNetworkWriteTimeout(int portId, int wouldBlockWaitTime, int wouldBlockTimeout);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetComPortDevCtrl(int portId, bool enableCtrl);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetCheckModemStatus(int portId, bool bCheckCTS, bool bCheckDSR);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetSleepAfterWriting(int portId, int sleepTime);

        [DllImport(PORT_LIB_NAME)]
        public static extern int OpenPort(int portId, int deviceId);

        [DllImport(PORT_LIB_NAME)]
        public static extern void ClosePort(int portId, int deviceId);

        /// <summary>
        /// readBuffer is a raw pointer, so the caller supplies unmanaged memory, for example from
        /// Marshal.AllocHGlobal, copies the result out and frees the memory afterwards.
        /// </summary>
        [DllImport(PORT_LIB_NAME)]
        public static extern int Read(IntPtr readBuffer, int reqReadLen, int timeout, int portId, int deviceId);

        [DllImport(PORT_LIB_NAME)]
        public static extern int ReadAvailable(int portId, int deviceId);

        /// <summary>
        /// The byte array is pinned and passed as a pointer to its first element for the duration
        /// of the call. The length native code sees is writeLen, not the array's length.
        /// </summary>
        [DllImport(PORT_LIB_NAME)]
        public static extern int Write(byte[] writeBuffer, int writeLen, int portId);

        [DllImport(PORT_LIB_NAME)]
        public static extern int WriteWithSleep(byte[] writeBuffer, int writeLen, int afterSleep, int portId);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetWriteLock(bool isWriteLock, int portId);

        [DllImport(PORT_LIB_NAME)]
        public static extern void Clear(int portId, int deviceId);

        /// <summary>
        /// With no MarshalAs, each bool return and bool parameter in this class crosses as a 4-byte
        /// Win32 BOOL, and any nonzero value reads as true.
        /// </summary>
        [DllImport(PORT_LIB_NAME)]
        public static extern bool IsPowerState(int portId);

        [DllImport(PORT_LIB_NAME)]
        public static extern bool GetAsbMode(int portId, int deviceId);

        [DllImport(PORT_LIB_NAME)]
        public static extern bool GetPnPMode(int portId);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetDataReceiver(int portId, int deviceId, fnSetDataReceiver DataReceiver);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetPowerStatusReceiver(int portId, int deviceId, fnReceivePowerStatusCb ReceivePowerStatusCb);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetAsbMode(bool enabled, int portId, int deviceId, fnReceiveASBCb ReceiveASBCb);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetPnPMode(bool enabled, int portId, fnReceivePnPCb ReceivePnPCb);

        [DllImport(PORT_LIB_NAME)]
        public static extern void SetBgateAlarmReceiver(int portId, int deviceId, fnReceiveBgateAlarmCb ReceiveBgateAlarmCb);

        /// <summary>
        /// The StringBuilder's Capacity sets the size of the buffer native code writes into, so
        /// size it before the call, for example new StringBuilder(4096). The text is copied back
        /// into the builder when the call returns.
        /// </summary>
        [DllImport(PORT_LIB_NAME)]
        public static extern int GetPortListW(int portType, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB, int netFindTimeout);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetUsbPortListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetSerialPortListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetParallelPortListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetBluetoothPortListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetNetworkPortListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB, int findTimeout, bool includePort);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetEthernetPortListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB, int findTimeout, bool includePort);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetWlanPortListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder portListSB, int findTimeout, bool includePort);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetUsbPidListW([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pidListSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern bool GetUSBDevicePathW([MarshalAs(UnmanagedType.LPWStr)] String usbPid, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder usbDevicePathSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern bool ConvertUSBDevicePathW([MarshalAs(UnmanagedType.LPWStr)] String usbPortName, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder usbDevicePathSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern bool GetDeviceNameW([MarshalAs(UnmanagedType.LPWStr)] String usbPid, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder usbDeviceNameSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern bool GetDevicePidW([MarshalAs(UnmanagedType.LPWStr)] String usbDeviceName, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder usbPidSB);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetDeviceTypeW([MarshalAs(UnmanagedType.LPWStr)] String usbPid, bool detailType);

        [DllImport(PORT_LIB_NAME)]
        public static extern int GetDeviceTypeFromNameW([MarshalAs(UnmanagedType.LPWStr)] String usbDeviceName, bool detailType);
    }
}
