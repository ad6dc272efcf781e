/*
 * Links one printer connection to one management-server connection and answers the server on the
 * printer's behalf. RunService opens the printer through PrinterConnector. The printer's connected
 * event then starts a local PrinterListener and the ServerConnector, and its disconnected event
 * closes both again; a lost server link also closes the printer. Listener data is written to the
 * printer and printer data is sent back to the listener, with the isAgentHandling and
 * isListenerHandling flags keeping listener writes and server-driven writes apart. Server events
 * are answered with JSON from readXPMInfo, or from registry data for a test device in test mode,
 * and firmware pushes run on a background thread fed through shared fields.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using CalnoTia;

namespace BelvaTra
{
    public class DeviceManager
    {
        /// <summary>
        /// Set by connectPrinter and reset to null by disconnectPrinter, so a null value means
        /// there is no printer session.
        /// </summary>
        PrinterConnector printer = null;
        /// <summary>
        /// Exists only between the printer's connected and disconnected events; startListenerPort
        /// never creates a second one while this is set.
        /// </summary>
        PrinterListener listener = null;
        /// <summary>
        /// Created by connectServer with all its event handlers attached, and released by
        /// disconnectServer only when it is still connected.
        /// </summary>
        ServerConnector server = null;

        DeviceInfo devInfo;
        /// <summary>
        /// Coarse level (NOMAL, WARNING or ERROR) that UpdatePrinterStatus derives from the status
        /// text it stores in devInfo.PrinterStatus; until the first update it holds the enum's
        /// default value.
        /// </summary>
        public PrinterStatus PrinterStatus;
        public DeviceInfo Info
        {
            get { return devInfo; }
        }

        BCMMainService service;

        /// <summary>
        /// Base timeout in milliseconds for readXPMInfo calls; each reader uses 4000 instead when
        /// devInfo.BgtFWVersion is non-empty, and readPrinterInfo doubles whichever value applies.
        /// </summary>
        int printerReadTimeout = 3000;
        /// <summary>
        /// Handoff to the firmware thread: the event handler fills firmwareData and
        /// firmwareInquiryId before starting the thread, and the thread resets them to null and -1
        /// when it finishes, so -1 means no update is pending.
        /// </summary>
        byte[] firmwareData;
        private Thread firmwareUpdateThread;
        private int firmwareInquiryId = -1;

        public bool ServerConnected
        {
            get
            {
                // A missing connector counts as not connected.
                if (server == null) return false;

                // True only once login has reached COMPLETED, so a socket that is open but not yet
                // logged in still reports false.
                return server.loginState == LOGIN_STATE.COMPLETED;
            }
        }

        public bool PrinterConnected
        {
            get
            {
                if (printer == null) return false;

                return printer.Connected;
            }

        }

        public string SerialNumber
        {
            get
            {
                // Returns an empty string rather than null when no DeviceInfo was given, so
                // UpdateDeviceView always receives a string.
                if (devInfo == null) return "";
                return devInfo.SerialNumber;
            }

        }

        public DeviceManager(DeviceInfo devInfo)
        {
            this.devInfo = devInfo;
            // Cached so that TestMode and ServerState can be read on every call without another
            // singleton lookup.
            service = BCSingleton<BCMMainService>.Get();
        }

        public bool RunService()
        {
            // Nothing is started unless the main service reports BCM_SERVER_STATE_OK; the device
            // view is refreshed and false is returned.
            if (service.ServerState != BCConst.BCM_SERVER_STATE_OK)
            {
                BCSingleton<BCMMainService>.Get().UpdateDeviceView(SerialNumber);
                return false;
            }

            // A test device in test mode skips the printer entirely and connects the server
            // directly. The result of connectServer is not checked here, so this branch returns
            // true even when the server connection fails.
            if (service.TestMode && devInfo != null && devInfo.TestDevice)
            {
                connectServer();
                BCSingleton<BCMMainService>.Get().UpdateDeviceView(SerialNumber);

            }
            else if (connectPrinter() == false)
            {
                // connectPrinter has already discarded the failed connector, so only the view is
                // refreshed here.
                BCSingleton<BCMMainService>.Get().UpdateDeviceView(SerialNumber);
                return false;
            }

            // For a real printer the listener and server are not started here;
            // printer_printerConnected starts them once the connector raises its connected event.
            return true;
        }

        public void stopService()
        {
            // This is the only public stop call, and all teardown is done inside
            // disconnectPrinter.
            disconnectPrinter();
        }

        private bool connectPrinter()
        {
            // An open connector is reused as it is; a closed or missing one is replaced by a fresh
            // instance.
            if (printer != null && printer.Connected)
            {
                return true;
            }

            printer = new PrinterConnector(false);
            // Handlers are attached before connect so that any event the connector raises during
            // or after the call reaches this class.
            printer.dataReceived += printer_dataReceived;
            printer.printerConnected += printer_printerConnected;
            printer.printerDisconnected += printer_printerDisconnected;
            bool ret = printer.connect(devInfo.PortType, devInfo.PortName, 0, false);
            // On failure the half-open connector is discarded, so the next call starts from
            // scratch.
            if (!ret) disconnectPrinter();

            return ret;
        }

        private void disconnectPrinter()
        {
            // A test device in test mode has no printer connector and so raises no printer events,
            // which means the listener and server must be closed here directly.
            if (service.TestMode && devInfo.TestDevice)
            {
                stopListenerPort();
                disconnectServer();
            }

            // The reference is cleared after disconnect so PrinterConnected reports false and the
            // next connectPrinter builds a new connector.
            if ( printer != null )
            {
                printer.disconnect();
                printer = null;
            }
        }

        void printer_printerConnected(object sender, EventArgs e)
        {
            // Once the printer is up, the local listener port is opened and a server connection is
            // attempted; the result of connectServer is ignored here.
            startListenerPort();
            connectServer();
            service.UpdateDeviceView(SerialNumber);
        }

        void printer_printerDisconnected(object sender, EventArgs e)
        {
            // Reverses the connected handler: the listener is closed first, then the server.
            stopListenerPort();
            disconnectServer();
        }

        void printer_dataReceived(object sender, DataReceiveEventArgs e)
        {
            // Printer output is forwarded only while a listener exists; without one the data is
            // dropped.
            if (listener != null)
            {
                listener.send(e.Buffer);
            }
        }

        private void startListenerPort()
        {
            // Repeated connected events leave the existing listener running.
            if (listener != null)
            {
                return;
            }

            listener = new PrinterListener();
            listener.dataReceived += listener_dataReceived;
            // Data that arrives on devInfo.PrinterListenPort is routed to listener_dataReceived
            // and written to the printer.
            listener.start(devInfo.PrinterListenPort);
        }

        private void stopListenerPort()
        {
            if (listener != null)
            {
                // Set to null after closing so startListenerPort can open a new listener after a
                // reconnect.
                listener.close();
                listener = null;
            }
        }


        void listener_dataReceived(object sender, DataReceiveEventArgs e)
        {
            if (printer != null)
            {
                // Waits up to 5000 ms for a server-driven job to clear isAgentHandling.
                Util.WaitUntil(() => { return printer.isAgentHandling == false; }, 5000);
                // The flag is checked again after the wait. If the agent is still handling the
                // printer, the listener data is dropped, not queued.
                if ( printer.isAgentHandling == false )
                {
                    // isListenerHandling is raised around the write, and the server handlers wait
                    // on this flag for up to 3000 ms before writing their own data.
                    printer.isListenerHandling = true;
                    printer.write(e.Buffer);
                    printer.isListenerHandling = false;
                }
            }
        }

        //--Process for printer server

        public bool connectServer()
        {
            // A printer that exists but is disconnected blocks the server connection, except for a
            // test device in test mode. A null printer does not block it.
            if (printer != null && printer.Connected == false)
            {
                if (devInfo.TestDevice == false || service.TestMode == false)
                    return false;
            }
            
            // Address and port are read from the shared settings on every call, so changed
            // settings take effect on the next connect.
            string server_address = BCSingleton<BCMMainService>.Get().Settings.ServerAddress;
            int server_port = BCSingleton<BCMMainService>.Get().Settings.ServerPort;

            // An already connected server makes this return false, and no second connection is
            // made.
            if (server != null && server.Connected)
            {
                return false;
            }

            bool ret = false;
            // An empty address or a zero port skips the connection attempt and leaves ret false;
            // the view is still refreshed below.
            if ("" != server_address && 0 != server_port)
            {
                // A connector left over from an attempt that never connected is reused with its
                // handlers already attached, so they are not added twice.
                if (server == null)
                {
                    server = new ServerConnector();
                    server.connectionChanged += server_connectionChanged;
                    server.authKeyAcquired += server_authKeyAcquired;
                    server.deviceInfoReadEvent += server_deviceInfoReadEvent;
                    server.configurationDataReceived += server_configurationDataReceived;
                    server.lanDataReceived += server_lanDataReceived;
                    server.wlanDataReceived += server_wlanDataReceived;
                    server.jsonSettingReceived += server_jsonSettingReceived;
                    server.templateDataReceived += server_templateDataReceived;
                    server.pcxImageDataReceived += server_pcxImageDataReceived;
                    server.slcsFontDataReceived += server_slcsFontDataReceived;
                    server.slcsFirmwareDataReceived += server_slcsFirmwareDataReceived;
                    server.posNvImageDataReceived += server_posNvImageDataReceived;
                    server.posRxFirmwareDataReceived += server_posRxFirmwareDataReceived;
                    server.posGazaFirmwareDataReceived += server_posGazaFirmwareDataReceived;
                    server.posFontDataReceived += server_posFontDataReceived;
                }

                // devInfo is passed by ref before every connect attempt, which also lets the
                // connector replace the reference this class holds.
                server.setDeviceInfo(ref devInfo);

                ret = server.connect(server_address, server_port);
            }

            BCSingleton<BCMMainService>.Get().UpdateDeviceView(SerialNumber);

            return ret;
        }

        public void disconnectServer()
        {
            // Only a connected server is closed and released; an unconnected instance is kept, and
            // the next connectServer reuses it.
            if ( server != null && server.Connected)
            {
                server.disconnect();
                server = null;
            }
            BCSingleton<BCMMainService>.Get().UpdateDeviceView(SerialNumber);
        }

        /// <summary>
        /// Each request needs either a test device or a connected printer; otherwise BCException is
        /// thrown to the code that raised the event, and no reply is sent.
        /// </summary>
        private void server_deviceInfoReadEvent(object sender, DeviceReadEventArgs e)
        {
            if (devInfo.TestDevice || (printer != null && printer.Connected == true))
            {
                string str_data = "";
                // SLCS and POS requests for the same data share a branch. Most replies use the
                // request id plus one as their message id, so a request with MsgId m is answered
                // with m + 1.
                if (BCMConst.SLCS_REQUEST_SNFW == e.MsgId || BCMConst.POS_REQUEST_PRINTER_INFO == e.MsgId)
                {
                    str_data = readPrinterInfo(e.InquiryId);
                    // The printer information is stored in devInfo as well as sent to the server.
                    devInfo.SetInformation(str_data);
                    server.sendResponse(e.MsgId + 1, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_PSBL == e.MsgId || BCMConst.POS_REQUEST_PRINTER_STATUS == e.MsgId)
                {
                    // No reply is sent from here. UpdatePrinterStatus sends it, and because any
                    // inquiry id other than -1 counts as a change, it replies whenever the status
                    // JSON parses and the server is connected.
                    UpdatePrinterStatus(e.InquiryId);
                }
                else if (BCMConst.SLCS_REQUEST_STATISTIC == e.MsgId || BCMConst.POS_REQUEST_STATISTIC == e.MsgId)
                {
                    str_data = readStatistic(e.InquiryId);
                    server.sendResponse(e.MsgId + 1, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_BASE == e.MsgId || BCMConst.POS_REQUEST_BASE == e.MsgId)
                {
                    str_data = readBaseSettings(e.InquiryId);
                    // The base settings are handed to SetSupportInterface before the reply is
                    // sent.
                    devInfo.SetSupportInterface(str_data);
                    server.sendResponse(e.MsgId + 1, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_NETWORK == e.MsgId || BCMConst.POS_REQUEST_NETWORK == e.MsgId)
                {
                    str_data = readNetworkSetting(e.InquiryId);
                    server.sendResponse(e.MsgId + 1, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_BLUETOOTH == e.MsgId || BCMConst.POS_REQUEST_BLUETOOTH == e.MsgId)
                {
                    str_data = readBluetooth(e.InquiryId);
                    server.sendResponse(e.MsgId + 1, str_data);

                }
                else if (BCMConst.SLCS_REQUEST_SERIAL == e.MsgId || BCMConst.POS_REQUEST_SERIAL == e.MsgId)
                {
                    str_data = readSerial(e.InquiryId);
                    server.sendResponse(e.MsgId + 1, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_POWER == e.MsgId || BCMConst.POS_REQUEST_POWER == e.MsgId)
                {
                    str_data = readPower(e.InquiryId);
                    server.sendResponse(e.MsgId + 1, str_data);
                }   
                else if (BCMConst.SLCS_REQUEST_TEMPLATE == e.MsgId)
                {
                    // Template requests exist only for SLCS and use a fixed response id instead of
                    // MsgId + 1.
                    str_data = readTemplate(e.InquiryId);
                    server.sendResponse(BCMConst.SLCS_RESPONSE_TEMPLATE, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_SNMP == e.MsgId || BCMConst.POS_REQUEST_SNMP == e.MsgId )
                {
                    str_data = readSNMP(e.InquiryId);
                    server.sendResponse(e.MsgId + 1, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_BATTERY_STATUS == e.MsgId || BCMConst.POS_REQUEST_BATTERY_STATUS == e.MsgId)
                {
                    str_data = readBattery(e.InquiryId);
                    server.sendResponse(e.MsgId + 1, str_data);
                }
                else if (BCMConst.SLCS_REQUEST_PINFORMATION_ALL == e.MsgId)
                {
                    // Full dump for SLCS: twelve reads are collected in a fixed order (info,
                    // status, statistics, base, network, Bluetooth, serial, power, template, SNMP,
                    // battery, DIP switch) and sent in one sendResponseAll call, so reordering the
                    // reads reorders the array sent.
                    List<string> msg_list = new List<string>();
                    string printer_info = readPrinterInfo(e.InquiryId);
                    devInfo.SetInformation(printer_info);
                    msg_list.Add(printer_info);
                    msg_list.Add(readPrinterPSBL(e.InquiryId));
                    msg_list.Add(readStatistic(e.InquiryId));

                    // ADD : read supported interface
                    string base_info = readBaseSettings(e.InquiryId);
                    // Base settings reach SetSupportInterface before the network, Bluetooth,
                    // serial and SNMP reads below, each of which branches on bits of
                    // SupportInterface.
                    devInfo.SetSupportInterface(base_info);

                    msg_list.Add(base_info);
                    msg_list.Add(readNetworkSetting(e.InquiryId));
                    msg_list.Add(readBluetooth(e.InquiryId));
                    msg_list.Add(readSerial(e.InquiryId));
                    msg_list.Add(readPower(e.InquiryId));
                    msg_list.Add(readTemplate(e.InquiryId));
                    msg_list.Add(readSNMP(e.InquiryId));
                    msg_list.Add(readBattery(e.InquiryId));
                    msg_list.Add(readDipSwitch(e.InquiryId));
                    server.sendResponseAll(BCMConst.SLCS_RESPONSE_PINFORMATION_ALL, msg_list.ToArray());

                    // When both power-schedule keys are non-zero after the dump, a printer-restart
                    // notice is also sent; a zero in either key skips it.
                    if ( devInfo.scheduleRecordKey != 0 && devInfo.scheduleNumberKey != 0)
                    {
                        Console.WriteLine(devInfo.ModelName + " notify Power Schedule");
                        server.sendResponsePrinterRestart();
                    }
                }
                else if (BCMConst.POS_REQUEST_NVIMAGE == e.MsgId)
                {
                    // NV image and the BGT and DIP switch requests exist only for POS and use
                    // fixed response ids.
                    str_data = readNvImage(e.InquiryId);
                    server.sendResponse(BCMConst.POS_RESPONSE_NVIMAGE, str_data);
                }
                else if (BCMConst.POS_REQUEST_BGT_PERIPHERAL == e.MsgId)
                {
                    str_data = readBgtPeripheral(e.InquiryId);
                    server.sendResponse(BCMConst.POS_RESPONSE_BGT_PERIPHERAL, str_data);
                }
                else if (BCMConst.POS_REQUEST_BGT_SERIAL == e.MsgId)
                {
                    str_data = readBgtSerial(e.InquiryId);
                    server.sendResponse(BCMConst.POS_RESPONSE_BGT_SERIAL, str_data);
                }
                else if (BCMConst.POS_REQUEST_BGT_CUSTOM == e.MsgId)
                {
                    str_data = readBgtCustom(e.InquiryId);
                    server.sendResponse(BCMConst.POS_RESPONSE_BGT_CUSTOM, str_data);
                }
                else if (BCMConst.POS_REQUEST_DIP_SWITCH == e.MsgId)
                {
                    str_data = readDipSwitch(e.InquiryId);
                    server.sendResponse(BCMConst.POS_RESPONSE_DIP_SWITCH, str_data);
                }
                else if (BCMConst.POS_REQUEST_PINFORMATION_ALL == e.MsgId)
                {
                    // POS version of the full dump: fifteen reads, with NV image and the three BGT
                    // reads in place of the template read, ending with SNMP, battery and DIP
                    // switch.
                    List<string> msg_list = new List<string>();
                    string printer_info = readPrinterInfo(e.InquiryId);
                    devInfo.SetInformation(printer_info);
                    msg_list.Add(printer_info);
                    msg_list.Add(readPrinterPSBL(e.InquiryId));
                    msg_list.Add(readStatistic(e.InquiryId));

                    // ADD : read supported interface
                    string base_info = readBaseSettings(e.InquiryId);
                    devInfo.SetSupportInterface(base_info);

                    msg_list.Add(base_info);
                    msg_list.Add(readNetworkSetting(e.InquiryId));
                    msg_list.Add(readBluetooth(e.InquiryId));
                    msg_list.Add(readSerial(e.InquiryId));
                    msg_list.Add(readPower(e.InquiryId));
                    msg_list.Add(readNvImage(e.InquiryId));
                    msg_list.Add(readBgtPeripheral(e.InquiryId));
                    msg_list.Add(readBgtSerial(e.InquiryId));
                    msg_list.Add(readBgtCustom(e.InquiryId));
                    msg_list.Add(readSNMP(e.InquiryId));
                    msg_list.Add(readBattery(e.InquiryId));
                    msg_list.Add(readDipSwitch(e.InquiryId));
                    server.sendResponseAll(BCMConst.POS_RESPONSE_PINFORMATION_ALL, msg_list.ToArray());

                    if (devInfo.scheduleRecordKey != 0 && devInfo.scheduleNumberKey != 0)
                    {
                        Console.WriteLine(devInfo.ModelName + " notify Power Schedule");
                        server.sendResponsePrinterRestart();
                    }
                }   
            }
            else
            {
                // Reached for a non-test device with no connected printer.
                throw new BCException();
            }
        }

        private void server_connectionChanged(object sender, EventArgs e)
        {
            // A null server, or a change that leaves it disconnected, closes the server side and
            // also the printer if it is still connected. A change to connected only refreshes the
            // view.
            if ( server == null || server.Connected == false)
            {
                disconnectServer();
                if( printer != null && printer.Connected == true)
                {
                    disconnectPrinter();
                }
            }
            BCSingleton<BCMMainService>.Get().UpdateDeviceView(SerialNumber);
        }


        /// <summary>
        /// Pushed configuration: for a test device in test mode it is converted to JSON and saved;
        /// otherwise the raw buffer is written to the printer. A short write or a missing printer
        /// throws BCException. The push handlers below follow this same pattern unless noted.
        /// </summary>
        void server_configurationDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_configurationDataReceived : " + e.Buffer.Length);

            if ( service.TestMode && devInfo.TestDevice)
            {
                string jsonStr = devInfo.makeJsonConfiguration(e.Buffer);
                devInfo.saveConfigurationToRegistry(jsonStr);
            }
            else if (printer != null)
            {
                // Waits up to 3000 ms for a listener write to finish; the write below runs after
                // the wait either way.
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                // write returns the number of bytes written, and anything less than the full
                // buffer length is treated as failure.
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }
            Console.WriteLine("-server_configurationDataReceived : " + e.Buffer.Length);

        }

        /// <summary>
        /// LAN settings follow the configuration pattern.
        /// </summary>
        void server_lanDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_lanDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                // The first four bytes are skipped before the JSON is built, and -1 is passed as
                // the second argument. The printer path below sends the whole buffer, including
                // those four bytes.
                string jsonStr = devInfo.makeJsonLanSettings(e.Buffer.Skip(4).ToArray(), -1);
                devInfo.saveLanSettingToRegistry(jsonStr);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }
            Console.WriteLine("-server_lanDataReceived : " + e.Buffer.Length);

        }

        void server_wlanDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_lanDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                // The WLAN version skips the same four bytes as the LAN handler before building
                // JSON.
                string jsonStr = devInfo.makeJsonWlanSettings(e.Buffer.Skip(4).ToArray(), -1);
                devInfo.saveWLanSettingToRegistry(jsonStr);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_lanDataReceived : " + e.Buffer.Length);

        }

        /// <summary>
        /// A test device stores the data as a template under e.TemplateName, while a real printer
        /// simply receives the buffer.
        /// </summary>
        void server_templateDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_lanDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                devInfo.writeTestTemplate(e.Buffer, e.TemplateName);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_lanDataReceived : " + e.Buffer.Length);
        }

	    /// <summary>
	    /// SLCS fonts follow the configuration pattern, and a test device writes them to a file.
	    /// </summary>
	    void server_slcsFontDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_lanDataReceived : " + e.Buffer.Length);

            if ( service.TestMode && devInfo.TestDevice ) 
            {
                devInfo.writeSlcsFontToFile(e.Buffer);
            }
            else if ( printer != null )
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_lanDataReceived : " + e.Buffer.Length);
        }

        /// <summary>
        /// PCX images follow the configuration pattern, and a test device writes them to a file.
        /// </summary>
        void server_pcxImageDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_lanDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                devInfo.writePcxImageToFile(e.Buffer);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_lanDataReceived : " + e.Buffer.Length);            
        }


        /// <summary>
        /// SLCS firmware differs from the other pushes: the printer update runs on a background
        /// thread, and failure is reported with sendReceiveSLCSFirmware instead of an exception.
        /// </summary>
        void server_slcsFirmwareDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_firmwareDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                devInfo.writeFirmwareToFile(e.Buffer);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);

                // Both fields must be set before the thread starts, because slcsFirmwareUpdate
                // reads them on that thread.
                firmwareData = e.Buffer;
                firmwareInquiryId = e.InquiryId;
                runSlcsFirmwareUpdateThread();
            }
            else
            {
                // With no printer, the server is told "fail" for this inquiry immediately.
                server.sendReceiveSLCSFirmware(e.InquiryId, "fail");
            }

            Console.WriteLine("-server_firmwareDataReceived : " + e.Buffer.Length);
        }

        /// <summary>
        /// POS NV images follow the configuration pattern.
        /// </summary>
        void server_posNvImageDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_posNvImageDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                devInfo.writePosNvImageToFile(e.Buffer);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_posNvImageDataReceived : " + e.Buffer.Length);
        }

        /// <summary>
        /// Rx firmware is written in the handler like the plain pushes, not on a thread.
        /// </summary>
        void server_posRxFirmwareDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_posRxFirmwareDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                devInfo.writeRxFirmwareToFile(e.Buffer);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_posRxFirmwareDataReceived : " + e.Buffer.Length);
        }

        /// <summary>
        /// Gaza firmware uses the threaded flow, like the SLCS firmware handler, with its own
        /// sendReceiveGazaFirmware reports.
        /// </summary>
        void server_posGazaFirmwareDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_posGazaFirmwareDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                devInfo.writeGazaFirmwareToFile(e.Buffer);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);

                firmwareData = e.Buffer;
                firmwareInquiryId = e.InquiryId;
                runGazaFirmwareUpdateThread();
            }
            else
            {
                server.sendReceiveGazaFirmware(e.InquiryId, "fail");
            }

            Console.WriteLine("-server_posGazaFirmwareDataReceived : " + e.Buffer.Length);
        }

        /// <summary>
        /// POS fonts follow the configuration pattern.
        /// </summary>
        void server_posFontDataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_posFontDataReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                devInfo.writePosFontToFile(e.Buffer);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                int result = printer.write(e.Buffer);
                if (result != e.Buffer.Length)
                {
                    throw new BCException("fail");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_posFontDataReceived : " + e.Buffer.Length);
        }

        /// <summary>
        /// JSON settings are the only push that expects data back: a test device builds the reply
        /// itself, and a real printer is written to and read from.
        /// </summary>
        void server_jsonSettingReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("+server_jsonSettingReceived : " + e.Buffer.Length);

            if (service.TestMode && devInfo.TestDevice)
            {
                string jsonString = devInfo.writeJsonSettingToFile(e.Buffer);
                // The reply frame has three fixed bytes, then byte 3 copied from the request, then
                // the JSON string's bytes from offset 4. For "{}", with one byte per character,
                // the array is six bytes long.
                byte[] ret = new byte[jsonString.Length + 4];
                ret[0] = 0x1F;
                ret[1] = (byte)'W';
                ret[2] = (byte)'X';
                ret[3] = e.Buffer[3];
                byte[] len = Util.toByteArray(jsonString);
                for (int i = 0; i < len.Length; i++)
                    ret[4 + i] = len[i];
                server.sendResponseJsonSetting(ret);
            }
            else if (printer != null)
            {
                Util.WaitUntil(() => { return printer.isListenerHandling == false; }, 3000);
                // Sends the request and waits up to 2000 ms for an answer. Only a reply longer
                // than six bytes is forwarded; a null or shorter reply is logged and the server
                // gets nothing.
                byte[] readBytes = printer.writeAndRead(e.Buffer, 2000);
                if (readBytes != null && readBytes.Length > 6)
                {
                    server.sendResponseJsonSetting(readBytes);
                }
                else
                {
                    Console.WriteLine("failed read from printer.");
                }
            }
            else
            {
                throw new BCException("fail");
            }

            Console.WriteLine("-server_jsonSettingReceived : " + e.Buffer.Length);
        }

        private void server_authKeyAcquired(object sender, BCEventArgs e)
        {
            // save auth key to settings file
            devInfo.AuthKey = e.Data;
            // The key is saved under the device's serial number.
            BCSingleton<BCMMainService>.Get().Settings.SaveAuthKey(devInfo.SerialNumber, devInfo.AuthKey);
        }

        private void runSlcsFirmwareUpdateThread()
        {
            // Runs slcsFirmwareUpdate away from the event thread and keeps its reference in
            // firmwareUpdateThread.
            firmwareUpdateThread = new Thread(new ThreadStart(slcsFirmwareUpdate));
            firmwareUpdateThread.Start();
        }

        private void slcsFirmwareUpdate()
        {
            // Uses the bytes and inquiry id left by server_slcsFirmwareDataReceived. On success
            // the server is told "completed" and then disconnected; on failure only "fail" is
            // sent.
            bool ret = printer.updateLabelFirmware(firmwareData, devInfo.PrinterType);
            if (ret == false)
            {
                server.sendReceiveSLCSFirmware(firmwareInquiryId, "fail");
            }
            else
            {
                server.sendReceiveSLCSFirmware(firmwareInquiryId, "completed");
                server.disconnect();
            }

            // Cleared after either outcome, so the buffer is released and the id returns to -1.
            firmwareData = null;
            firmwareInquiryId = -1;
        }

        private void runGazaFirmwareUpdateThread()
        {
            firmwareUpdateThread = new Thread(new ThreadStart(gazaFirmwareUpdate));
            firmwareUpdateThread.Start();
        }

        private void gazaFirmwareUpdate()
        {
            // Same flow as slcsFirmwareUpdate, but the bytes go through transferBuffer with no
            // printer type.
            bool ret = printer.transferBuffer(firmwareData);
            if (ret == false)
            {
                server.sendReceiveGazaFirmware(firmwareInquiryId, "fail");
            }
            else
            {
                server.sendReceiveGazaFirmware(firmwareInquiryId, "completed");
                server.disconnect();
            }

            firmwareData = null;
            firmwareInquiryId = -1;
        }

        /// <summary>
        /// Reads the status JSON, stores its printer_status text in devInfo and maps it to a
        /// PrinterStatus level. If anything counts as changed, it refreshes the view and forwards
        /// the same JSON to the server. Polling passes -1, so only real changes are reported; any
        /// other id forces a reply.
        /// </summary>
        public void UpdatePrinterStatus(int inquiryId)
        {
            string oldStatus = "";
            string returnString = "";

            returnString = readPrinterPSBL(inquiryId);
            // An empty reply ends the update with nothing stored, mapped or sent.
            if (returnString == "")
            {
                // status command is not supported.
                return;
            }

            JsonHelper jsonHelper = new JsonHelper();
            if (!jsonHelper.parse(returnString))
            {
                // json string is wrong.
                return;
            }

            oldStatus = devInfo.PrinterStatus;
            devInfo.PrinterStatus = jsonHelper.getValue("printer_status");
            bool isChanged = false;
            // Example: a poll with id -1 that reads "normal" twice while PrinterStatus is already
            // NOMAL leaves isChanged false and sends nothing. A request with id 7 and the same
            // reading still sends.
            if (inquiryId != -1)
            {
                isChanged = true;
            }

            if (oldStatus != devInfo.PrinterStatus)
            {
                isChanged = true;
            }

            // Status texts fall into three levels. The list includes the empty string, so an empty
            // printer_status counts as NOMAL, and any text not listed here, such as "paper empty",
            // counts as ERROR.
            if ((devInfo.PrinterStatus == "normal")
                || (devInfo.PrinterStatus == "making")
                || (devInfo.PrinterStatus == "printing")
                || (devInfo.PrinterStatus == "blackMark position")
                || (devInfo.PrinterStatus == "media taken")
                || (devInfo.PrinterStatus == "feed key")
                || (devInfo.PrinterStatus == "cashdrawer")
                || (devInfo.PrinterStatus == ""))
            {
                // A change of level also sets isChanged, even when the text is unchanged.
                if (PrinterStatus != PrinterStatus.NOMAL)
                {
                    isChanged = true;
                }
                PrinterStatus = PrinterStatus.NOMAL;
            }
            else if ((devInfo.PrinterStatus == "standby")
                || (devInfo.PrinterStatus == "battery low")
                || (devInfo.PrinterStatus == "near end"))
            {
                if (PrinterStatus != PrinterStatus.WARNING)
                {
                    isChanged = true;
                }
                PrinterStatus = PrinterStatus.WARNING;
            }
            else
            {
                if (PrinterStatus != PrinterStatus.ERROR)
                {
                    isChanged = true;
                }
                PrinterStatus = PrinterStatus.ERROR;
            }

            if (isChanged)
            {
                BCSingleton<BCMMainService>.Get().UpdateDeviceView(SerialNumber);

                int responseMsgId = 0;
                // SLCS-emulation devices get SLCS_RESPONSE_PSBL; every other emulation gets the
                // POS status id.
                if (devInfo.Emulation == BCMConst.EMULATION_SLCS)
                {
                    responseMsgId = BCMConst.SLCS_RESPONSE_PSBL;
                }
                else
                {
                    responseMsgId = BCMConst.POS_RESPONSE_PRINTER_STATUS;
                }

                // The view is refreshed even with no server connected; only the send is skipped.
                if (server != null && server.Connected)
                {
                    server.sendResponse(responseMsgId, returnString);
                }
            }
        }

        /// <summary>
        /// Test devices return JSON built from the registry. For a real printer the timeout is
        /// doubled: 3000 * 2 = 6000 ms by default, or 4000 * 2 = 8000 ms when BgtFWVersion is set.
        /// </summary>
        public string readPrinterInfo(int inquiryId)
        {
            if (devInfo.TestDevice)
            {
                return devInfo.makePrinterInfoJsonFromRegistry(inquiryId);
            }

            int extends_time = 2;
            int timeout = (printerReadTimeout * extends_time);
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000 * extends_time;
            }
            string ret = printer.readXPMInfo(PRINTER_XPM_INFO.GET_PRINTER_INFO, inquiryId, timeout);
            return ret;
        }

        public string readPrinterPSBL(int inquiryId)
        {
            if (devInfo.TestDevice)
            {
                return devInfo.makePrinterStatusJsonFromRegistry(inquiryId);
            }

            // During a firmware update or a server file transfer the printer is not queried, and
            // an empty JSON with the inquiry id is returned instead.
            if (printer.isUpdateFirmware)
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }

            if ( server != null && server.isTransferringFile )
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            string returnString = "";
            // A poll with id -1 uses the readXPMInfo overload that takes no inquiry id.
            if ( inquiryId == -1 )
            {
                returnString = printer.readXPMInfo(PRINTER_XPM_INFO.GET_STATUS_BATTERY, timeout);
            }
            else
            {
                returnString = printer.readXPMInfo(PRINTER_XPM_INFO.GET_STATUS_BATTERY, inquiryId, timeout);
            }
            return returnString;
        }

        /// <summary>
        /// Standard reader shape, shared by the readers below unless noted: registry JSON for a
        /// test device, otherwise one readXPMInfo call with a 3000 ms timeout, or 4000 ms when
        /// BgtFWVersion is set.
        /// </summary>
        public String readStatistic(int inquiryId)
        {
            if (devInfo.TestDevice)
            {
                return devInfo.makeStatisticJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            string ret = printer.readXPMInfo(PRINTER_XPM_INFO.GET_STATISTICS, inquiryId, timeout);
            return ret;
        }

        public string readBaseSettings(int inquiryId)
        {
            if (devInfo.TestDevice)
            {
                return devInfo.makeBaseSettingsJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            string ret = printer.readXPMInfo(PRINTER_XPM_INFO.GET_BASE_SETTING, inquiryId, timeout);
            return ret;
        }

        /// <summary>
        /// Tries WLAN (bit 2 of SupportInterface) first, then Ethernet (bit 1), returning the first
        /// reply that parses, with network_type set to "none" if it was empty. With
        /// SupportInterface 3 and an unparsable WLAN reply, the Ethernet read is used.
        /// </summary>
        public string readNetworkSetting(int inquiryId)
        {
            if (devInfo.TestDevice)
            {
                return devInfo.makeNetworkJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            if ((devInfo.SupportInterface & 2) == 2)
            {
                string jsonText = printer.readXPMInfo(PRINTER_XPM_INFO.GET_WLAN_SETTING, inquiryId, timeout);
                Console.WriteLine("devInfo.WLAN_SETTING :" + jsonText);
                JsonHelper jsonhelper = new JsonHelper();
                if (jsonhelper.parse(jsonText))
                {
                    if (jsonhelper.getValue("network_type") == "")
                    {
                        jsonhelper.addKeyValue("network_type", "none");
                    }
                    return jsonhelper.makeJsonString();
                }
            }

            if ((devInfo.SupportInterface & 1) == 1)
            {
                string jsonText = printer.readXPMInfo(PRINTER_XPM_INFO.GET_ETHERNET_SETTING, inquiryId, timeout);
                Console.WriteLine("devInfo.ETHERNET_SETTING :" + jsonText);
                JsonHelper jsonhelper = new JsonHelper();
                if (jsonhelper.parse(jsonText))
                {
                    if (jsonhelper.getValue("network_type") == "")
                    {
                        jsonhelper.addKeyValue("network_type", "none");
                    }
                    return jsonhelper.makeJsonString();
                }
            }

            // Fallback when neither read gave parsable JSON, including SupportInterface 0:
            // network_type "none" plus the inquiry id.
            JsonHelper json = new JsonHelper();
            json.addKeyValue("network_type", "none");
            json.addKeyValue("bes_inquiry_id", inquiryId);
            return json.makeJsonString();
        }

        public string readBluetooth(int inquiryId)
        {
            // The interface check comes before the test-device check, so a test device without bit
            // 4 also gets bt_usage "n".
            if ((devInfo.SupportInterface & 4) != 4)
            {
                JsonHelper json = new JsonHelper();
                json.addKeyValue("bt_usage", "n");
                json.addKeyValue("bes_inquiry_id", inquiryId);
                return json.makeJsonString();
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makeBluetoothJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_BLUETOOTH_SETTING, inquiryId, timeout);
        }

        public string readSerial(int inquiryId)
        {
            // Without bit 8, the reply holds only the inquiry id, for test devices as well.
            if ((devInfo.SupportInterface & 8) != 8)
            {
                JsonHelper json = new JsonHelper();
                json.addKeyValue("bes_inquiry_id", inquiryId);
                return json.makeJsonString();
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makeSerialJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }
            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_SERIAL_SETTING, inquiryId, timeout);
        }

        public string readPower(int inquiryId)
        {
            // A BatteryType of "none" yields empty JSON before the test-device check.
            if (devInfo.BatteryType == "none")
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makePowerJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_POWER_SETTING, inquiryId, timeout);
        }

        /// <summary>
        /// NV image uses the standard reader shape.
        /// </summary>
        public string readNvImage(int inquiryId)
        {
            if (devInfo.TestDevice)
            {
                return devInfo.makeNvImageJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            string ret = printer.readXPMInfo(PRINTER_XPM_INFO.GET_NVIMAGE, inquiryId, timeout);
            return ret;
        }

        /// <summary>
        /// The template list uses the standard reader shape.
        /// </summary>
        public string readTemplate(int inquiryId)
        {
            if (devInfo.TestDevice)
            {
                return devInfo.makeTemplateJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }
            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_TEMPLATE_LIST, inquiryId, timeout);
        }

        public string readBgtPeripheral(int inquiryId)
        {
            // Devices without a BgtFWVersion get empty JSON. Past this check BgtFWVersion is
            // non-empty, so the timeout below is always 4000 ms; the same holds for the two BGT
            // readers that follow.
            if ( devInfo.BgtFWVersion == "")
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makeBgtPeripheralJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_BGT_PERIPHERAL, inquiryId, timeout);
        }

        public string readBgtSerial(int inquiryId)
        {
            // BGT serial is gated on BgtFWVersion, like the peripheral reader.
            if (devInfo.BgtFWVersion == "")
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makeBgtSerialJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_BGT_SERIAL, inquiryId, timeout);
        }

        public string readBgtCustom(int inquiryId)
        {
           // BGT custom is gated on BgtFWVersion, like the peripheral reader.
           if (devInfo.BgtFWVersion == "")
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makeBgtCustomJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_BGT_CUSTOM, inquiryId, timeout);
        }

        public string readSNMP(int inquiryId)
        {
            // Without bit 64, the reply is snmp "n", for test devices as well.
            if ((devInfo.SupportInterface & 64) != 64)
            {
                JsonHelper json = new JsonHelper();
                json.addKeyValue("snmp", "n");
                json.addKeyValue("bes_inquiry_id", inquiryId);
                return json.makeJsonString();
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makeSNMPJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_SNMP, inquiryId, timeout);
        }

        public string readBattery(int inquiryId)
        {
            // Only a "smart" battery is read; any other BatteryType, including "none", yields
            // empty JSON.
            if (devInfo.BatteryType != "smart")
            {
                return JsonHelper.MakeEmptyJson(inquiryId);
            }

            if (devInfo.TestDevice)
            {
                return devInfo.makeBatteryJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_SMART_BATTERY, inquiryId, timeout);
        }

        public string readDipSwitch(int inquiryId)
        {
            // The DIP switch reader has no capability gate, so every device, test or real, is
            // queried.
            if (devInfo.TestDevice)
            {
                return devInfo.makeDipSwitchJsonFromRegistry(inquiryId);
            }

            int timeout = printerReadTimeout;
            if (devInfo.BgtFWVersion != "")
            {
                timeout = 4000;
            }

            return printer.readXPMInfo(PRINTER_XPM_INFO.GET_DIP_SWITCH, inquiryId, timeout);
        }
    }
}
