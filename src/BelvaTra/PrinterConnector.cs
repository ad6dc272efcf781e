/*
 * Drives one printer through a CYROVIAPortCommon port: connect opens the port and registers two
 * static callbacks, which route incoming bytes and power changes to the most recently connected
 * instance. Incoming bytes either raise dataReceived or are buffered in receiveQueue, depending on
 * isAgentHandling, which each method that talks to the printer sets for the length of its
 * exchange. Request methods write under the port's write lock and poll receiveQueue for the reply,
 * with ReadDeviceInfo framing replies by start and end markers behind a large set of overloads.
 * updateLabelFirmware splits a firmware image into sections, checks them and sends them in a fixed
 * order with waits between, tightening port settings during the transfer and restoring them
 * afterwards. The other methods address the port through the portId that connect stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using CalnoTia;

namespace BelvaTra
{
    /// <summary>
    /// Derives from BCThread, whose Sleep paces the idle polling in ReadDeviceInfo.
    /// </summary>
    class PrinterConnector : BCThread
    {
        /// <summary>
        /// Every port call in this class goes through this one object, passing portId and, for most
        /// calls, deviceId.
        /// </summary>
        CYROVIAPortCommon port;
        int deviceId;
        /// <summary>
        /// Handle returned by CreatePortW in connect, set back to 0 when OpenPort fails.
        /// </summary>
        int portId;
        /// <summary>
        /// Stored by connect and read only by updateLabelFirmware, which uses a pause of 100
        /// instead of 25 between chunked writes when it is 1 or 4.
        /// </summary>
        int portType;

        /// <summary>
        /// Set during transferBuffer and updateLabelFirmware; while it is true, readXPMInfo answers
        /// with empty JSON instead of querying the printer.
        /// </summary>
        public bool isUpdateFirmware;
        /// <summary>
        /// Has the same effect on readXPMInfo as isUpdateFirmware; within this class only the
        /// constructor assigns it, to false.
        /// </summary>
        public bool isListenerHandling;
        /// <summary>
        /// Chooses where DataReceiveEvent puts incoming bytes: true sends them to receiveQueue for
        /// a method waiting on a reply, false raises dataReceived when it has handlers. Methods set
        /// it at the start of an exchange and clear it at the end, including on their early-return
        /// paths.
        /// </summary>
        public bool isAgentHandling;

        public event EventHandler<DataReceiveEventArgs> dataReceived;
        /// <summary>
        /// printerConnected fires from connect unless noServer was given, and from
        /// PowerStatusReceiveEvent when the status is 1; printerDisconnected fires from disconnect
        /// and on any other status. Both pass null event args.
        /// </summary>
        public event EventHandler printerConnected;
        public event EventHandler printerDisconnected;

        /// <summary>
        /// Static link from the static callbacks to an instance. connect sets it on success, so
        /// with several instances the last one connected receives the callbacks of every port.
        /// </summary>
        private static PrinterConnector owner;
        /// <summary>
        /// Shared between DataReceiveEvent and the request methods; enqueueing, dequeueing and bulk
        /// reads lock on the queue itself.
        /// </summary>
        Queue<byte> receiveQueue = new Queue<byte>();

        /// <summary>
        /// The delegates are kept in fields so they stay referenced after connect returns, for as
        /// long as the port library may still invoke them; disconnect drops them only after the
        /// receivers are unregistered.
        /// </summary>
        private CYROVIAPortLib.fnSetDataReceiver fnDataReceiveEvent = null;
        private CYROVIAPortLib.fnReceivePowerStatusCb fnPowerStatusReceiveEvent = null;

        /// <summary>
        /// Last known link state: set by a successful connect or a power status of 1, cleared by
        /// disconnect or any other power status.
        /// </summary>
        bool connected = false;
        public bool Connected
        {
            get
            {
                return connected;
            }
        }
        /// <summary>
        /// When true, connect does not raise printerConnected; the power status callback and
        /// disconnect still raise their events.
        /// </summary>
        bool m_noServer;

        /// <summary>
        /// Creates the port object only; no port exists until connect calls CreatePortW.
        /// </summary>
        public PrinterConnector (bool noServer)
        {
            port = new CYROVIAPortCommon();
            isListenerHandling = false;
            connected = false;
            m_noServer = noServer;
        }

        /// <summary>
        /// Callback the port library invokes with len bytes at readBuffer. The bytes are copied
        /// into a managed array before routing, so neither handlers nor the queue hold the pointer;
        /// routing goes through the static owner.
        /// </summary>
        public static void DataReceiveEvent(IntPtr readBuffer, int len)
        {
            Console.WriteLine("-----------------------------From Printer--------------------------");
            byte[] buffer = new byte[len];
            Marshal.Copy(readBuffer, buffer, 0, len);
            // While a method waits for a reply, bytes go to the queue even if dataReceived has
            // handlers, so the reply is not handed to a listener instead.
            if (owner.isAgentHandling)
            {
                Console.WriteLine("\tInput receiveQueue by agent handling");
                lock (owner.receiveQueue)
                {
                    foreach (byte be in buffer)
                    {
                        owner.receiveQueue.Enqueue(be);
                    }
                }
            }
            else if (owner.dataReceived != null)
            {
                Console.WriteLine("\tthru DataEvent");
                owner.dataReceived(owner, new DataReceiveEventArgs(buffer));
            }
            else
            {
                // With no handler attached the bytes are kept rather than dropped; a later
                // ReadDeviceInfo clears them before writing, while writeAndRead returns them as
                // part of its reply.
                Console.WriteLine("\tInput receiveQueue not register data received event");
                lock (owner.receiveQueue)
                {
                    foreach (byte be in buffer)
                    {
                        owner.receiveQueue.Enqueue(be);
                    }
                }
            }
        }

        /// <summary>
        /// Any value other than 1 counts as disconnected. Unlike connect, this raises
        /// printerConnected even when noServer was given.
        /// </summary>
        public static void PowerStatusReceiveEvent(int powerStatus)
        {
            Console.WriteLine("PowerStatusReceiveEvent : " + powerStatus.ToString());
            if (powerStatus == 1)
            {
                owner.connected = true;
                if(owner.printerConnected != null)
                    owner.printerConnected(owner, null);
            }
            else
            {
                owner.connected = false;
                if (owner.printerDisconnected != null)
                    owner.printerDisconnected(owner, null);
            }
        }

        /// <summary>
        /// Creates and opens the port, then registers both callbacks only when OpenPort returns
        /// nonzero, which is treated as success and returned as true. portType and deviceId are
        /// stored even when opening fails; writeNull goes to OpenPort unchanged.
        /// </summary>
        public bool connect(int portType, string portName, int deviceId, bool writeNull)
        {
            this.portType = portType;
            this.deviceId = deviceId;
            port.SetTrace(0, false);
            portId = port.CreatePortW(portType, portName, deviceId);

            int result = port.OpenPort(portId, deviceId, 0, writeNull, true, true);

            // 4096 is the output buffer size that transfers restore after dropping it to 2048; it
            // is set before the result is checked, so also on a failed open.
            port.SetOutputBufferSize(portId, 4096);


            if (0 != result)
            {
                // owner is set before the receivers are registered, so a callback arriving right
                // after registration already finds this instance.
                owner = this;
                fnDataReceiveEvent = new CYROVIAPortLib.fnSetDataReceiver(PrinterConnector.DataReceiveEvent);
                port.SetDataReceiver(portId, deviceId, fnDataReceiveEvent);
                fnPowerStatusReceiveEvent = new CYROVIAPortLib.fnReceivePowerStatusCb(PrinterConnector.PowerStatusReceiveEvent);
                port.SetPowerStatusReceiver(portId, deviceId, fnPowerStatusReceiveEvent);
                connected = true;
                // noServer suppresses only this initial event; later power status changes still
                // raise it.
                if (!m_noServer && printerConnected != null)
                {
                    printerConnected(this, null);
                }
            }
            else
            {
                // The port that did not open is let go; a later disconnect finds no port 0.
                port.RemovePort(portId, deviceId);
                portId = 0;
            }

            return !(0 == result);
        }

        /// <summary>
        /// Unregisters both receivers before ClosePort and RemovePort, so the library holds no
        /// callback into this class once the port is removed. printerDisconnected is raised on
        /// every call, and owner keeps pointing at this instance.
        /// </summary>
        public void disconnect()
        {
            connected = false;
            fnDataReceiveEvent = null;
            fnPowerStatusReceiveEvent = null;
            port.SetDataReceiver(portId, deviceId, null);
            port.SetPowerStatusReceiver(portId, deviceId, null);
            port.ClosePort(portId, deviceId);
            port.RemovePort(portId, deviceId);
            if (printerDisconnected != null)
                printerDisconnected(this, null);
        }

        /// <summary>
        /// Returns the count port.Write reports as written; no reply is read, but isAgentHandling
        /// keeps bytes arriving during the write in receiveQueue.
        /// </summary>
        public int write(byte[] writeBuf)
        {
            Console.WriteLine("+write : " + writeBuf.Length);
            isAgentHandling = true;
            port.SetWriteLock(true, portId);
            int ret = port.Write(writeBuf, writeBuf.Length, portId);
            port.SetWriteLock(false, portId);
            isAgentHandling = false;
            Console.WriteLine("-write : " + writeBuf.Length);
            return ret;
        }

        /// <summary>
        /// Returns null when fewer bytes were written than given; otherwise returns everything in
        /// the queue once it holds at least 7 bytes or timeout milliseconds pass, which may be an
        /// empty array.
        /// </summary>
        public byte[] writeAndRead(byte[] writeBuf, int timeout)
        {
            Console.WriteLine("+writeAndRead : " + writeBuf.Length);
            isAgentHandling = true;
            port.SetWriteLock(true, portId);
            int writeLength = port.Write(writeBuf, writeBuf.Length, portId);
            port.SetWriteLock(false, portId);
            if (writeLength != writeBuf.Length)
            {
                isAgentHandling = false;
                return null;
            }
            // The count is read before each 100 ms sleep and the timeout checked after it.
            // Example: timeout 500 with no reply gives six sleeps, so the loop ends about 600 ms
            // after the write.
            int curTime = Environment.TickCount;
            // The queue is not cleared before the write, so bytes buffered earlier are returned
            // along with the reply.
            int readAvailable = owner.receiveQueue.Count;
            while (readAvailable < 7)
            {
                readAvailable = owner.receiveQueue.Count;
                Console.WriteLine("ReadAvailable from printer : " + readAvailable);
                System.Threading.Thread.Sleep(100);
                if ((Environment.TickCount - curTime) > timeout)
                {
                    break;
                }
            }
            byte[] result;
            // Snapshot and clear happen under one lock, so no byte from DataReceiveEvent lands
            // between them and is lost.
            lock (owner.receiveQueue)
            {
                result = owner.receiveQueue.ToArray();
                owner.receiveQueue.Clear();
            }
            isAgentHandling = false;
            Console.WriteLine("-writeAndRead : " + writeBuf.Length);
            return result;
        }

        /// <summary>
        /// Sends a whole buffer through WriteWithSleep with a pause value of 100, under the write
        /// lock, a 2048 output buffer and 500/10000 network write timeouts. Success and failure
        /// both set these back to 4096 and 100/2000. Success means the full length was reported
        /// written; no reply is read.
        /// </summary>
        public bool transferBuffer(byte[] buffer)
        {
            Console.WriteLine("+transferBuffer : " + buffer.Length);
            isAgentHandling = true;
            isUpdateFirmware = true;
            port.SetWriteLock(true, portId);
            port.SetOutputBufferSize(portId, 2048);
            port.SetNetworkWriteTimeout(portId, 500, 10000);

            if (port.WriteWithSleep(buffer, buffer.Length, 100, portId) != buffer.Length)
            {
                Console.WriteLine("*********************************** Failed transferBuffer");
                port.SetOutputBufferSize(portId, 4096);
                port.SetNetworkWriteTimeout(portId, 100, 2000);
                port.SetWriteLock(false, portId);
                isAgentHandling = false;
                isUpdateFirmware = false;
                return false;
            }
            port.SetOutputBufferSize(portId, 4096);
            port.SetNetworkWriteTimeout(portId, 100, 2000);
            port.SetWriteLock(false, portId);
            isAgentHandling = false;
            isUpdateFirmware = false;
            Console.WriteLine("-transferBuffer : " + buffer.Length);
            return true;
        }

        /// <summary>
        /// Returns false without sending anything when the image is shorter than 4 bytes, lacks the
        /// 4-byte signature, or fails section parsing or checks. Returns false partway when a
        /// section write comes up short, with earlier sections already sent. printerType chooses
        /// between the mobile layout, parsed section by section, and a fixed kernel, RootFS,
        /// default element layout.
        /// </summary>
        public bool updateLabelFirmware(byte[] pFileBuffer, string printerType)
        {
            Console.WriteLine("+updateFirmware : " + pFileBuffer.Length);
            int length = pFileBuffer.Length;
            if (length < 4) return false;
            // Bytes 0-3 must equal this exact signature. In both layouts bytes 5-8 of the image
            // then hold the first section's length.
            if ((0x1B != pFileBuffer[0]) ||
                (0x23 != pFileBuffer[1]) ||
                (0x6D != pFileBuffer[2]) ||
                (0x0 != pFileBuffer[3])) return false;

            // Pauses, in milliseconds, after a section is sent: 1 s after the kernel, 10 s after
            // RootFS and application_writeMs, 25 s, after the default element. After the
            // application section the code instead waits 5 s and then polls.
            int kernel_writeMs = 1000;
            int rootFS_writeMs = 10000;
            int application_writeMs = 25000;

            // Pause value handed to WriteWithSleep for every section write.
            int transferWriteWaitTimeout = 25;
            if (portType == 1 || portType == 4)
                transferWriteWaitTimeout = 100;

            // Each section starts with a 15-byte header: bytes 5-8 hold the payload length,
            // big-endian; bytes 11-12 the checksum and 13-14 the type, both checked by
            // isValidFirmwareData; the payload starts at byte 15. Each section buffer keeps the
            // header with the payload and is sent as is.
            int firstSectionIndex = 5;
            int firstSectionHeaderLength = 4;
            int firstSectionFooterLength = 4;
            int dataChecksumLength = 2;
            int headerLength = 15;

            Byte[] kernelBuffer = null;
            Byte[] rootFSBuffer = null;
            Byte[] defaultBuffer = null;
            Byte[] applicationBuffer = null;
            Byte[] driverBuffer = null;

            int kernel_length = 0;
            int rootFS_length = 0;
            int default_length = 0;
            int application_length = 0;
            int driver_length = 0;

            int remainedFileSize = 0;
            int dataSize = 0;
            int usedFileSize = 0;
            int offset = 0;
            // Place values 2^24, 2^16 and 2^8 for the big-endian length. Example: length bytes 00
            // 01 02 03 give 65536 + 2 * 256 + 3 = 66051.
            int shift2MemNum = 16777216;
            int shift1MemNum = 65536;
            int shift0MemNum = 256;
            // The mobile layout takes up to three sections in any order, each typed by its own
            // header; the other layout reads exactly three in a fixed order and never fills the
            // application or driver buffers.
            if (printerType == BCMConst.PRINTER_TYPE_LABEL_MOBILE)  //Mobile Type
            {
                remainedFileSize = length;
                for (int i = 0; i < 3; i++)
                {
                    // Stops once less than a full header remains, or once the header would not fit
                    // from offset; remainedFileSize counts bytes not yet claimed by recognised
                    // sections.
                    if (remainedFileSize < headerLength || offset > length - headerLength) break;

                    // offset moves from the section start to byte 5 for the length, then to byte
                    // 13 for the type, then to byte 15 for the payload; each copy starts at offset
                    // - 15, which is the section start again.
                    int sectionStart = offset;
                    offset = offset + firstSectionIndex;

                    // A first length byte of 0x80 or more overflows int to a negative value, which
                    // the next check rejects along with any length that would run past the end of
                    // the file.
                    dataSize = pFileBuffer[offset] * shift2MemNum + pFileBuffer[1 + offset] * shift1MemNum + pFileBuffer[2 + offset] * shift0MemNum + pFileBuffer[3 + offset];
                    if (dataSize < 0 || dataSize > length - sectionStart - headerLength)
                    {
                        return false;
                    }

                    offset = offset + firstSectionHeaderLength;
                    offset = offset + firstSectionFooterLength;

                    // The type bytes choose the buffer: kernel, RootFS and default element need
                    // exact pairs, while application and driver only need a first byte in the
                    // 0x40-0x4f or 0x50-0x5f range. A later section of the same kind replaces an
                    // earlier one.
                    if (pFileBuffer[offset + 0] == 0x20 && pFileBuffer[offset + 1] == 0x00)  //Kernel
                    {
                        offset = offset + dataChecksumLength;

                        kernel_length = dataSize;
                        kernelBuffer = new byte[kernel_length + headerLength];
                        Buffer.BlockCopy(pFileBuffer, offset - headerLength, kernelBuffer, 0, kernel_length + headerLength);
                        usedFileSize = usedFileSize + kernel_length + headerLength;

                        offset = offset + dataSize;
                        Console.WriteLine("Make Buffer : Kernel");
                        // Every mobile section is checked for a known type and a matching checksum
                        // before anything is sent, so one bad section refuses the whole update.
                        if (isValidFirmwareData(kernelBuffer) == false)
                        {
                            return false;
                        }
                    }
                    else if (pFileBuffer[offset + 0] == 0x30 && pFileBuffer[offset + 1] == 0x01)   //RootFS
                    {
                        offset = offset + dataChecksumLength;

                        rootFS_length = dataSize;
                        rootFSBuffer = new byte[rootFS_length + headerLength];
                        Buffer.BlockCopy(pFileBuffer, offset - headerLength, rootFSBuffer, 0, rootFS_length + headerLength);
                        usedFileSize = usedFileSize + rootFS_length + headerLength;

                        offset = offset + dataSize;
                        Console.WriteLine("Make Buffer : RootFS");
                        if (isValidFirmwareData(rootFSBuffer) == false)
                        {
                            return false;
                        }
                    }
                    else if (pFileBuffer[offset + 0] == 0x30 && pFileBuffer[offset + 1] == 0x02) //Default Element
                    {
                        offset = offset + dataChecksumLength;

                        default_length = dataSize;
                        defaultBuffer = new byte[default_length + headerLength];
                        Buffer.BlockCopy(pFileBuffer, offset - headerLength, defaultBuffer, 0, default_length + headerLength);
                        usedFileSize = usedFileSize + default_length + headerLength;

                        offset = offset + dataSize;
                        Console.WriteLine("Make Buffer : Default Element");
                        if (isValidFirmwareData(defaultBuffer) == false)
                        {
                            return false;
                        }
                    }
                    else if (pFileBuffer[offset + 0] >= 0x40 && pFileBuffer[offset + 0] <= 0x4f)   //Application
                    {
                        offset = offset + dataChecksumLength;

                        application_length = dataSize;
                        applicationBuffer = new byte[application_length + headerLength];
                        Buffer.BlockCopy(pFileBuffer, offset - headerLength, applicationBuffer, 0, application_length + headerLength);
                        usedFileSize = usedFileSize + application_length + headerLength;
                        offset = offset + dataSize;
                        Console.WriteLine("Make Buffer : Application(" + applicationBuffer.Length + headerLength + ")");
                        if (isValidFirmwareData(applicationBuffer) == false)
                        {
                            return false;
                        }
                    }
                    else if (pFileBuffer[offset + 0] >= 0x50 && pFileBuffer[offset + 0] <= 0x5f)  //Driver
                    {
                        offset = offset + dataChecksumLength;

                        driver_length = dataSize;
                        driverBuffer = new byte[driver_length + headerLength];
                        Buffer.BlockCopy(pFileBuffer, offset - headerLength, driverBuffer, 0, driver_length + headerLength);
                        usedFileSize = usedFileSize + driver_length + headerLength;
                        offset = offset + dataSize;
                        Console.WriteLine("Make Buffer : Driver(" + driverBuffer.Length + headerLength + ")");
                        if (isValidFirmwareData(driverBuffer) == false)
                        {
                            return false;
                        }
                    }
                    // Clamped at zero so the header test at the top of the loop ends it once
                    // recognised sections account for the whole file.
                    remainedFileSize = length > usedFileSize ? length - usedFileSize : 0;
                }
            }
            else
            {
                // Reading a later section's length bytes past the end of pFileBuffer throws as
                // well, and the same catch turns that into false.
                try
                {
                    // Sections sit back to back: kernel at 0, RootFS at kernel_length + 15 and the
                    // default element right after RootFS, each with its length at bytes 5-8 of its
                    // own header.
                    kernel_length = ((pFileBuffer[5] < 0 ? pFileBuffer[5] + 0x100 : pFileBuffer[5]) * 0x01000000) +
                                    ((pFileBuffer[6] < 0 ? pFileBuffer[6] + 0x100 : pFileBuffer[6]) * 0x00010000) +
                                    ((pFileBuffer[7] < 0 ? pFileBuffer[7] + 0x100 : pFileBuffer[7]) * 0x00000100) +
                                    ((pFileBuffer[8] < 0 ? pFileBuffer[8] + 0x100 : pFileBuffer[8]));
                    if (kernel_length < 0 || kernel_length > length - headerLength)
                    {
                        // An invalid length ends the parse, and the catch below refuses the whole
                        // update before anything is sent. The RootFS and default element checks
                        // below do the same.
                        kernel_length = 0;
                        throw new InvalidDataException("Invalid kernel section length");
                    }
                    // Unlike the mobile layout, these sections are not passed to
                    // isValidFirmwareData.
                    kernelBuffer = new byte[kernel_length + headerLength];
                    Buffer.BlockCopy(pFileBuffer, 0, kernelBuffer, 0, kernel_length + headerLength);

                    rootFS_length = ((pFileBuffer[5 + kernel_length + headerLength] < 0 ? pFileBuffer[5 + kernel_length + headerLength] + 0x100 : pFileBuffer[5 + kernel_length + headerLength]) * 0x01000000) +
                                    ((pFileBuffer[6 + kernel_length + headerLength] < 0 ? pFileBuffer[6 + kernel_length + headerLength] + 0x100 : pFileBuffer[6 + kernel_length + headerLength]) * 0x00010000) +
                                    ((pFileBuffer[7 + kernel_length + headerLength] < 0 ? pFileBuffer[7 + kernel_length + headerLength] + 0x100 : pFileBuffer[7 + kernel_length + headerLength]) * 0x00000100) +
                                    ((pFileBuffer[8 + kernel_length + headerLength] < 0 ? pFileBuffer[8 + kernel_length + headerLength] + 0x100 : pFileBuffer[8 + kernel_length + headerLength]));
                    // Bounds the RootFS length by the bytes left after the kernel section, so the
                    // copy into rootFSBuffer stays inside pFileBuffer.
                    if (rootFS_length < 0 || rootFS_length > length - (5 + kernel_length + headerLength) - headerLength)
                    {
                        rootFS_length = 0;
                        throw new InvalidDataException("Invalid RootFS section length");
                    }
                    rootFSBuffer = new byte[rootFS_length + headerLength];
                    Buffer.BlockCopy(pFileBuffer, (kernel_length + headerLength), rootFSBuffer, 0, rootFS_length + headerLength);

                    default_length = ((pFileBuffer[5 + kernel_length + headerLength + rootFS_length + headerLength] < 0 ? pFileBuffer[5 + kernel_length + headerLength + rootFS_length + headerLength] + 0x100 : pFileBuffer[5 + kernel_length + headerLength + rootFS_length + headerLength]) * 0x01000000) +
                                     ((pFileBuffer[6 + kernel_length + headerLength + rootFS_length + headerLength] < 0 ? pFileBuffer[6 + kernel_length + headerLength + rootFS_length + headerLength] + 0x100 : pFileBuffer[6 + kernel_length + headerLength + rootFS_length + headerLength]) * 0x00010000) +
                                     ((pFileBuffer[7 + kernel_length + headerLength + rootFS_length + headerLength] < 0 ? pFileBuffer[7 + kernel_length + headerLength + rootFS_length + headerLength] + 0x100 : pFileBuffer[7 + kernel_length + headerLength + rootFS_length + headerLength]) * 0x00000100) +
                                     ((pFileBuffer[8 + kernel_length + headerLength + rootFS_length + headerLength] < 0 ? pFileBuffer[8 + kernel_length + headerLength + rootFS_length + headerLength] + 0x100 : pFileBuffer[8 + kernel_length + headerLength + rootFS_length + headerLength]));
                    // With kernel length k and RootFS length r, the default element copy starts at
                    // k + r + 30 and ends at k + r + 45 + default_length, which this check keeps
                    // within length.
                    if (default_length < 0 || default_length > length - (5 + kernel_length + headerLength + rootFS_length + headerLength) - 10)
                    {
                        default_length = 0;
                        throw new InvalidDataException("Invalid Default Element section length");
                    }
                    defaultBuffer = new byte[default_length + headerLength];
                    Buffer.BlockCopy(pFileBuffer, (kernel_length + headerLength + rootFS_length + headerLength), defaultBuffer, 0, default_length + headerLength);
                }
                catch (Exception ee)
                {
                    Console.WriteLine("Failed firmwareDownload:" + ee);
                    return false;
                }
            }

            // From here the printer receives data: sections go out as kernel, RootFS, default
            // element, application, driver, skipping any of zero length. The write lock, 2048
            // output buffer and 500/10000 timeouts hold for the whole sequence, and finally
            // restores them on every exit path.
            try
            {
                isAgentHandling = true;
                isUpdateFirmware = true;
                port.SetWriteLock(true, portId);
                port.SetOutputBufferSize(portId, 2048);
                port.SetNetworkWriteTimeout(portId, 500, 10000);

                if (kernel_length > 0)
                {
                    Console.WriteLine("Transfer Buffer : Kernel");
                    // A short write ends the update: settings are restored here and again in
                    // finally, and false is returned with earlier sections already on the printer.
                    if (port.WriteWithSleep(kernelBuffer, kernel_length + headerLength, transferWriteWaitTimeout, portId) != kernel_length + headerLength)
                    {
                        Console.WriteLine("Failed Transfer Buffer : Kernel");
                        port.SetNetworkWriteTimeout(portId, 100, 2000);
                        port.SetOutputBufferSize(portId, 4096);
                        port.SetWriteLock(false, portId);
                        isAgentHandling = false;
                        isUpdateFirmware = false;
                        return false;
                    }
                    System.Threading.Thread.Sleep(kernel_writeMs);

                }
                if (rootFS_length > 0)
                {
                    Console.WriteLine("Transfer Buffer : RootFS");
                    if (port.WriteWithSleep(rootFSBuffer, rootFS_length + headerLength, transferWriteWaitTimeout, portId) != rootFS_length + headerLength)
                    {
                        Console.WriteLine("Failed Transfer Buffer : RootFS");
                        port.SetNetworkWriteTimeout(portId, 100, 2000);
                        port.SetOutputBufferSize(portId, 4096);
                        port.SetWriteLock(false, portId);
                        isAgentHandling = false;
                        isUpdateFirmware = false;
                        return false;
                    }
                    System.Threading.Thread.Sleep(rootFS_writeMs);
                }
                if (default_length > 0)
                {
                    Console.WriteLine(DateTime.Now.ToString() + " : Transfer Buffer : Default Element");
                    if (port.WriteWithSleep(defaultBuffer, default_length + headerLength, transferWriteWaitTimeout, portId) != default_length + headerLength)
                    {
                        Console.WriteLine("Failed Transfer Buffer : Default Element");
                        port.SetNetworkWriteTimeout(portId, 100, 2000);
                        port.SetOutputBufferSize(portId, 4096);
                        port.SetWriteLock(false, portId);
                        isAgentHandling = false;
                        isUpdateFirmware = false;
                        return false;
                    }
                    Console.WriteLine(DateTime.Now.ToString() + " : Default firmwareDownload:" + (default_length + headerLength));
                    System.Threading.Thread.Sleep(application_writeMs);
                }
                if (application_length > 0)
                {
                    Console.WriteLine(DateTime.Now.ToString() + " : Transfer Buffer : Application");
                    if (port.WriteWithSleep(applicationBuffer, application_length + headerLength, transferWriteWaitTimeout, portId) != application_length + headerLength)
                    {
                        Console.WriteLine("Failed Transfer Buffer : Application");
                        port.SetNetworkWriteTimeout(portId, 100, 2000);
                        port.SetOutputBufferSize(portId, 4096);
                        port.SetWriteLock(false, portId);
                        isAgentHandling = false;
                        isUpdateFirmware = false;
                        return false;
                    }
                    Console.WriteLine(DateTime.Now.ToString() + " : Application firmwareDownload:" + (application_length + headerLength));
                    // After the application section the printer gets 5 s, then is queried until a
                    // reply containing a comma arrives or 60 s pass; either way the method goes on
                    // to the driver section.
                    System.Threading.Thread.Sleep(5000);
                    string result = "";
                    long lastTime = Environment.TickCount;
                    // Each query waits up to 3000 ms, so with a silent printer the 60 s loop makes
                    // about twenty attempts.
                    while (Environment.TickCount - lastTime < 60000)
                    {
                        // Read directly, since readXPMInfo answers empty JSON while
                        // isUpdateFirmware is set.
                        result = ReadDeviceInfoString(0, portId, deviceId, getXPMCommand((int)PRINTER_XPM_INFO.GET_PRINTER_INFO, -1), 3000, new byte[] { 0x7b }, new byte[] { 0x7d });
                        if (result.Contains(","))
                        {
                            Console.WriteLine(DateTime.Now.ToString() + ": Application Update completed");
                            break;
                        }
                    }
                }
                // The driver section is sent last, with no wait or reply check after it.
                if (driver_length > 0)
                {
                    Console.WriteLine(DateTime.Now.ToString() + " : Transfer Buffer : Driver");
                    if (port.WriteWithSleep(driverBuffer, driver_length + headerLength, transferWriteWaitTimeout, portId) != driver_length + headerLength)
                    {
                        Console.WriteLine("Failed Transfer Buffer : Driver");
                        port.SetNetworkWriteTimeout(portId, 100, 2000);
                        port.SetOutputBufferSize(portId, 4096);
                        port.SetWriteLock(false, portId);
                        isAgentHandling = false;
                        isUpdateFirmware = false;
                        return false;
                    }
                    Console.WriteLine(DateTime.Now.ToString() + " : Driver firmwareDownload:" + (driver_length + headerLength));
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine("Failed firmwareDownload:" + ee.Message);
            }
            finally
            {
                port.SetNetworkWriteTimeout(portId, 100, 2000);
                port.SetOutputBufferSize(portId, 4096);
                port.SetWriteLock(false, portId);
                isAgentHandling = false;
                isUpdateFirmware = false;
            }
            Console.WriteLine("-updateFirmware : " + pFileBuffer.Length);
            return true;
        }

        /// <summary>
        /// Accepts a section buffer, 15-byte header plus payload, only when bytes 13-14 are one of
        /// the listed type pairs and bytes 11-12 match the payload checksum. Needs at least 15
        /// bytes, which every mobile section buffer has.
        /// </summary>
        private bool isValidFirmwareData(byte[] firmwareData)
        {
            bool isFirmwareFile = false;
            // This list is narrower than the parser's ranges: an application section must be
            // exactly 0x42 0x00 here and a driver section one of three pairs.
            if (firmwareData[13] == 0x10 && firmwareData[14] == 0x00)//Bootstrap file
            {
                Console.WriteLine("Bootstrap file");
                isFirmwareFile = true;
            }
            else if (firmwareData[13] == 0x20 && firmwareData[14] == 0x00)//Kernel file
            {
                Console.WriteLine("Kernel file");
                isFirmwareFile = true;
            }
            else if (firmwareData[13] == 0x30 && firmwareData[14] == 0x01)//Root File System file
            {
                Console.WriteLine("Root File System file");
                isFirmwareFile = true;
            }
            else if (firmwareData[13] == 0x30 && firmwareData[14] == 0x02)//Default Element file
            {
                Console.WriteLine("Default Element file");
                isFirmwareFile = true;
            }
            else if (firmwareData[13] == 0x42 && firmwareData[14] == 0x00)//Print App file
            {
                Console.WriteLine("Print App file");
                isFirmwareFile = true;
            }
            else if (firmwareData[13] == 0x52 && firmwareData[14] == 0x01)//Print Driver file
            {
                Console.WriteLine("Print Driver file");
                isFirmwareFile = true;
            }
            else if (firmwareData[13] == 0x50 && firmwareData[14] == 0x03)//ADC Driver file
            {
                Console.WriteLine("ADC Driver file");
                isFirmwareFile = true;
            }
            else if (firmwareData[13] == 0x50 && firmwareData[14] == 0x02)//Buzzer Driver file
            {
                Console.WriteLine("Buzzer Driver file");
                isFirmwareFile = true;
            }

            if (!isFirmwareFile)
                return false;

            // Unsigned sum of every payload byte after the header; byte 11 must equal bits 8-15 of
            // the sum and byte 12 bits 0-7. Example: a sum of 70000 gives 70000 / 256 = 273, cast
            // to byte 17, and 70000 % 256 = 112; sums of 70000 and 135536 therefore compare alike.
            uint sumFieldData = 0;
            for (int i = 15; i < firmwareData.Length; i++)
                sumFieldData += firmwareData[i];

            if (((byte)(sumFieldData / 256)) == firmwareData[11] && ((byte)(sumFieldData % 256)) == firmwareData[12])
                return true;
            else
                return false;
        }

        /// <summary>
        /// Builds a request: three fixed prefix bytes, infoType cast to one byte, then inquiryId as
        /// ASCII decimal digits inside braces. Example: inquiryId -1 gives the two digits '-' and
        /// '1', so the array is 6 + 2 = 8 bytes ending with '}'. Only the low 8 bits of infoType
        /// are kept.
        /// </summary>
        private byte[] getXPMCommand(int infoType, int inquiryId)
        {
            byte[] reqIdNoArray = Encoding.ASCII.GetBytes("" + inquiryId);
            byte[] result = new byte[6 + reqIdNoArray.Length];
            result[0] = 0x1F;
            result[1] = (byte)'W';
            result[2] = (byte)'X';
            result[3] = (byte)infoType;
            result[4] = (byte)'{';
            int cnt = 5;
            for (int i = 0; i < reqIdNoArray.Length; i++)
            {
                result[cnt++] = reqIdNoArray[i];
            }
            result[cnt] = (byte)'}';

            return result;
        }

        /// <summary>
        /// While a firmware update or listener handling is active, answers at once with
        /// JsonHelper's empty JSON for inquiryId without touching the port. Otherwise asks for a
        /// reply framed by '{' and '}', tries once more if the first converts to an empty string,
        /// and falls back to the empty JSON after two failures. A successful reply has a NUL
        /// character appended.
        /// </summary>
        public string readXPMInfo(PRINTER_XPM_INFO infoType, int inquiryId, int timeout)
        {
            if (isUpdateFirmware || isListenerHandling)
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }
            byte[] writeBuf = getXPMCommand((int)infoType, inquiryId);
            byte[] jsonStart = { 0x7b };
            byte[] jsonEnd = { 0x7d };
            Console.WriteLine("\r\n>>readXPMInfo(REQ-" + inquiryId + ") : " + infoType);
            string readString = ReadDeviceInfoString(0, portId, deviceId, writeBuf, timeout, jsonStart, jsonEnd);
            if (readString == "")
            {
                Console.WriteLine(">>test timeout: " + timeout);
                Console.WriteLine(">>fail read from printer.");
                readString = ReadDeviceInfoString(0, portId, deviceId, writeBuf, timeout, jsonStart, jsonEnd);
                if (readString == "")
                {
                    Console.WriteLine(">>fail read from printer 2.");
                    return JsonHelper.MakeEmptyJson(inquiryId);
                }
            }
            readString += "\0";
            Console.WriteLine("\r\n>>readXPMInfo(RECV-" + inquiryId + ")" + readString);
            return readString;
        }
        /// <summary>
        /// Same request with inquiryId -1, but a single attempt: the converted reply is returned as
        /// is, with no retry, no empty-JSON fallback and no appended NUL.
        /// </summary>
        public string readXPMInfo(PRINTER_XPM_INFO infoType, int timeout)
        {
            int inquiryId = -1;
            if (isUpdateFirmware || isListenerHandling)
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }
            byte[] writeBuf = getXPMCommand((int)infoType, inquiryId);
            byte[] jsonStart = { 0x7b };
            byte[] jsonEnd = { 0x7d };
            Console.WriteLine("\r\n>>readXPMInfo(REQ) : " + infoType);
            string readString = ReadDeviceInfoString(0, portId, deviceId, writeBuf, timeout, jsonStart, jsonEnd);
            Console.WriteLine("\r\n>>readXPMInfo(RECV)" + readString);
            return readString;
        }

        /// <summary>
        /// The ReadDeviceInfo and ReadDeviceInfoString overloads from here on all forward to the
        /// eight-argument ReadDeviceInfo, filling minRead with -1 for no minimum and start or end
        /// markers with null for none, and wrapping single marker bytes in one-byte arrays. String
        /// versions convert with Util.toString; those without start markers turn a null result into
        /// an empty string.
        /// </summary>
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, null, null);
            if (result == null)
                return "";
            else
                return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, null, null);
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, null, null);
            if (result == null)
                return "";
            else
                return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, null, null);
        }

        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte endChar)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, null, new byte[] { endChar });
            if (result == null)
                return "";
            else
                return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte endChar)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, null, new byte[] { endChar });
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte[] endChars)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, null, endChars);
            if (result == null)
                return "";
            else
                return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte[] endChars)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, null, endChars);
        }

        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte endChar)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, null, new byte[] { endChar });
            if (result == null)
                return "";
            else
                return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte endChar)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, null, new byte[] { endChar });
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte[] endChars)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, null, endChars);
            if (result == null)
                return "";
            else
                return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte[] endChars)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, null, endChars);
        }

        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte startChar, byte endChar)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, new byte[] { startChar }, new byte[] { endChar });
            return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte startChar, byte endChar)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, new byte[] { startChar }, new byte[] { endChar });
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte[] startChars, byte endChar)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, startChars, new byte[] { endChar });
            return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte[] startChars, byte endChar)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, startChars, new byte[] { endChar });
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte startChar, byte[] endChars)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, new byte[] { startChar }, endChars);
            return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte startChar, byte[] endChars)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, new byte[] { startChar }, endChars);
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte[] startChars, byte[] endChars)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, startChars, endChars);
            return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, byte[] startChars, byte[] endChars)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, -1, startChars, endChars);
        }

        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte startChar, byte endChar)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, new byte[] { startChar }, new byte[] { endChar });
            return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte startChar, byte endChar)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, new byte[] { startChar }, new byte[] { endChar });
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte[] startChars, byte endChar)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, startChars, new byte[] { endChar });
            return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte[] startChars, byte endChar)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, startChars, new byte[] { endChar });
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte startChar, byte[] endChars)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, new byte[] { startChar }, endChars);
            return Util.toString(result);
        }
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte startChar, byte[] endChars)
        {
            return ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, new byte[] { startChar }, endChars);
        }
        public string ReadDeviceInfoString(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte[] startChars, byte[] endChars)
        {
            byte[] result = ReadDeviceInfo(packetType, portId, deviceId, writeBuf, timeout, minRead, startChars, endChars);
            return Util.toString(result);
        }

        /// <summary>
        /// Sends writeBuf as a packet of packetType and collects the reply byte by byte from
        /// receiveQueue until the framing rule is met or timeout milliseconds pass; on timeout it
        /// returns what was collected, possibly partial or empty. Start markers are included in the
        /// result. portId and deviceId are parameters here, not the fields.
        /// </summary>
        public byte[] ReadDeviceInfo(int packetType, int portId, int deviceId, byte[] writeBuf, int timeout, int minRead, byte[] startChars, byte[] endChars)
        {
            // Set first so every byte from the callback goes to receiveQueue rather than
            // dataReceived for the whole exchange.
            isAgentHandling = true;
            // Old bytes are dropped from the port and the queue before writing so they cannot be
            // taken for the reply.
            port.Clear(portId, deviceId);
            lock (receiveQueue) receiveQueue.Clear();
            port.packWrite(packetType, writeBuf, writeBuf.Length, portId);
            Queue<byte> qBuf = new Queue<byte>();
            bool startFound = false;
            int curTime = Environment.TickCount;
            byte[] readOnce = new byte[1];
            int endIndex = 0;
            int startIndex = 0;
            // Without start markers every byte from the first one is kept.
            if (startChars == null)
            {
                startFound = true;
            }
            while (Environment.TickCount - curTime < timeout)
            {
                if (receiveQueue.Count > 0)
                {
                    // One byte is taken per pass; the lock covers only the dequeue.
                    lock (receiveQueue) readOnce[0] = receiveQueue.Dequeue();
                    // Bytes matching the start markers in order are kept, and a non-matching byte
                    // before the start is complete discards what was kept. Example: start '{', end
                    // '}', incoming 0x00 '{' 'a' '}' drops 0x00 and returns '{' 'a' '}'.
                    if (startChars != null && !startFound && readOnce[0] == startChars[startIndex])
                    {
                        qBuf.Enqueue(readOnce[0]);
                        startIndex++;
                        if (startIndex == startChars.Length)
                            startFound = true;
                        continue;
                    }
                    if (!startFound)
                        qBuf.Clear();
                    if (startFound)
                    {
                        qBuf.Enqueue(readOnce[0]);
                        if (endChars != null)
                        {
                            // End markers must arrive consecutively; any other byte resets the
                            // match to the first marker.
                            if (readOnce[0] == endChars[endIndex])
                                endIndex++;
                            else
                                endIndex = 0;
                            // With minRead -1 the first complete end sequence stops reading;
                            // otherwise reading stops only when at least minRead bytes, start
                            // markers included, are held as the end sequence completes.
                            if (minRead == -1)
                            {
                                if (endIndex == endChars.Length)
                                    break;
                                continue;
                            }
                            if (qBuf.Count >= minRead && endIndex == endChars.Length)
                                break;
                        }
                        else
                        {
                            // Without end markers and minRead -1, reading stops as soon as the
                            // queue is empty after a byte has been taken.
                            if (minRead == -1)
                            {
                                if (receiveQueue.Count == 0)
                                    break;
                                continue;
                            }
                            // With minRead set and no end markers, bytes are taken one at a time
                            // until minRead are held; then a snapshot of whatever else is queued
                            // is appended without dequeuing, and reading stops.
                            if (qBuf.Count < minRead)
                                continue;
                            lock (receiveQueue)
                                foreach (var rq in receiveQueue.ToArray())
                                    qBuf.Enqueue(rq);
                            break;
                        }
                    }
                }
                else
                {
                    // Idle wait between checks: 50 ms for timeouts above 800, otherwise a tenth of
                    // the timeout, e.g. 30 ms for a 300 ms timeout.
                    if (receiveQueue.Count == 0)
                    {
                        if (timeout > 800)
                            this.Sleep(50);
                        else
                            this.Sleep(timeout / 10);
                    }
                }
            }
            // Port and queue are cleared again so leftover reply bytes are not picked up by a
            // later call.
            port.Clear(portId, deviceId);
            lock (receiveQueue) receiveQueue.Clear();
            isAgentHandling = false;
            Console.WriteLine("Read Queue : {0:d}", qBuf.Count);
            return qBuf.ToArray();
        }
    }
}
