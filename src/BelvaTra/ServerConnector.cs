/*
 * Keeps one device's connection to the management server. It opens a TCP session, runs a login
 * handshake, then decodes framed packets from the server, hands their data to subscribers through
 * events and sends back encrypted JSON result packets. Incoming bytes go from DataReceived to the
 * buffer-level processPacket. Until loginState reaches COMPLETED each packet goes to
 * checkIntegrity, which parses the reply expected in the current state and sends the next request;
 * after that, packets go to the dispatching processPacket overload. The handshake swaps RSA keys
 * and a nonce, then either registers the device to get an auth key or connects with one to agree
 * on cryptoName and cryptoKey, which every later encrypt and decrypt call uses. setDeviceInfo must
 * come before connect, and every session close funnels into disconnect, which either reconnects or
 * reports the change through connectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalnoTia;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;


namespace BelvaTra
{
    /// <summary>
    /// One instance serves one DeviceInfo; its session, receive buffer, login state and keys
    /// describe only the connection currently open.
    /// </summary>
    class ServerConnector
    {

        /// <summary>
        /// Raised once a register reply has been decrypted, with the auth key as its argument; the
        /// connector itself never writes devInfo.AuthKey, which SessionConnected reads to choose
        /// between the register path and the connection path.
        /// </summary>
        public event EventHandler<BCEventArgs> authKeyAcquired;
        /// <summary>
        /// The data events are raised synchronously on the receive path with the payload minus its
        /// checksum byte; a handler that throws BCException makes the reply report fail, and for
        /// most of them the reply reads completed only when a handler is attached.
        /// </summary>
        public event EventHandler<DataReceiveEventArgs> configurationDataReceived;
        public event EventHandler<DataReceiveEventArgs> lanDataReceived;
        public event EventHandler<DataReceiveEventArgs> wlanDataReceived;
        public event EventHandler<DataReceiveEventArgs> templateDataReceived;
        public event EventHandler<DataReceiveEventArgs> slcsFontDataReceived;
        public event EventHandler<DataReceiveEventArgs> pcxImageDataReceived;
        public event EventHandler<DataReceiveEventArgs> slcsFirmwareDataReceived;
        public event EventHandler<DataReceiveEventArgs> posNvImageDataReceived;
        public event EventHandler<DataReceiveEventArgs> posRxFirmwareDataReceived;
        public event EventHandler<DataReceiveEventArgs> posGazaFirmwareDataReceived;
        public event EventHandler<DataReceiveEventArgs> posFontDataReceived;
        /// <summary>
        /// Raised for every JSON setting message with a tagged copy of the decrypted JSON;
        /// receiveSendJsonSetting builds that copy and the public sendResponseJsonSetting overload
        /// reads it back.
        /// </summary>
        public event EventHandler<DataReceiveEventArgs> jsonSettingReceived;
        public event EventHandler<DataReceiveEventArgs> jsonConfigurationReceived;
        public event EventHandler<DataReceiveEventArgs> jsonLanReceived;
        public event EventHandler<DataReceiveEventArgs> jsonWlanReceived;
        public event EventHandler<DataReceiveEventArgs> jsonBluetoothReceived;
        public event EventHandler<DataReceiveEventArgs> jsonSerialReceived;
        public event EventHandler<DataReceiveEventArgs> jsonSNMPReceived;
        public event EventHandler<DataReceiveEventArgs> jsonBgtSerialReceived;
        public event EventHandler<DataReceiveEventArgs> jsonBgtCustomReceived;
        public event EventHandler<DataReceiveEventArgs> jsonBgtCustomInitReceived;
        /// <summary>
        /// Raised with null arguments both when the login completes and when disconnect ends
        /// without reconnecting; subscribers read Connected and loginState to tell the two apart.
        /// </summary>
        public event EventHandler connectionChanged;
        /// <summary>
        /// Raised for the SLCS and POS device query ranges; the arguments carry only the inquiry id
        /// and message id, not the packet payload.
        /// </summary>
        public event EventHandler<DeviceReadEventArgs> deviceInfoReadEvent;

        /// <summary>
        /// Window in milliseconds within which a repeated Bluetooth or serial SessionConnected is
        /// ignored; a second call 2.5 s after the first falls inside it, one 5 s after does not.
        /// </summary>
        private const Int32 reConnectCheckLatency = 4000;
        /// <summary>
        /// Holds the bytes of an unfinished packet between receive calls; empty means the next
        /// received buffer starts on a packet boundary.
        /// </summary>
        private List<byte> recvTempQ = new List<byte>();
        /// <summary>
        /// Address and port are kept so reConnect can dial the same endpoint without arguments.
        /// </summary>
        private string ServerAddr;
        private int TcpPort;

        /// <summary>
        /// Created lazily by connect or reConnect and set to null by disconnect, so every reconnect
        /// builds a fresh helper.
        /// </summary>
        private TcpHelper tcpConn;
        /// <summary>
        /// Created in SessionConnected and read directly by every send method, so all sends need a
        /// session that is currently open.
        /// </summary>
        private TcpSession session;
        /// <summary>
        /// When true, disconnect reconnects instead of reporting the link as down.
        /// </summary>
        public bool forceDisconnect;
        /// <summary>
        /// Set true when a session with a serial number connects and false in disconnect; it does
        /// not say whether the login finished.
        /// </summary>
        public bool Connected;
        /// <summary>
        /// Handshake position. RECEIVING_RESPONSE_REGISTER survives connect, reConnect and
        /// disconnect, so after registering the device reconnects and resumes; only COMPLETED sends
        /// packets to the dispatcher.
        /// </summary>
        public LOGIN_STATE loginState;
        /// <summary>
        /// A fresh 1024-bit pair made on each connected session; the public half goes out in the
        /// ready requests and the private half decrypts every RSA field the server returns.
        /// </summary>
        private string rsaPrivateKey;
        private string rsaPublicKey;
        /// <summary>
        /// Taken from the ready reply and used to RSA-encrypt every later handshake field; connect
        /// clears it so a new login cannot reuse an old one.
        /// </summary>
        private string serverPublicKey;
        /// <summary>
        /// Decrypted from the ready reply and combined with the serial through
        /// devInfo.getSerialNonce for the register and connection requests.
        /// </summary>
        private string nonce;

        /// <summary>
        /// Symmetric algorithm name and key agreed in the last handshake step; every JSON result,
        /// response and setting payload is encrypted or decrypted with them.
        /// </summary>
        private string cryptoName;
        private string cryptoKey;
        DeviceInfo devInfo;
        /// <summary>
        /// True only while a firmware handler runs synchronously inside the dispatcher, so other
        /// code can poll whether a transfer is under way.
        /// </summary>
        public bool isTransferringFile = false;
        /// <summary>
        /// Payload size of the unfinished packet; processPacket buffers further bytes until the
        /// buffered count reaches it before parsing again.
        /// </summary>
        private long requireSize;

        /// <summary>
        /// Leaves the connector unconnected; loginState keeps its enum default until connect sets
        /// it.
        /// </summary>
        public ServerConnector()
        {
            this.tcpConn = null;
            this.session = null;
            this.ServerAddr = "";
            this.TcpPort = 0;

            this.serverPublicKey = "";
            this.nonce = "";
            this.Connected = false;
        }
        /// <summary>
        /// Must be called before connect: connect attaches session handlers only for a device with
        /// a non-empty serial number, and nearly every method reads devInfo.
        /// </summary>
        public void setDeviceInfo(ref DeviceInfo devInfo)
        {
            this.devInfo = devInfo;
        }
        /// <summary>
        /// Returns the result of tcpConn.connect; the handshake itself starts in SessionConnected
        /// once the helper reports the session.
        /// </summary>
        public bool connect(string serverAddr, int port)
        {
            this.ServerAddr = serverAddr;
            this.TcpPort = port;
            // Old handshake values are cleared so a new login starts without a previous server key
            // or nonce.
            this.serverPublicKey = "";
            this.nonce = "";
            if (this.tcpConn == null)
            {
                this.tcpConn = new TcpHelper();
            }
            // Without a device serial no handlers are attached, so SessionConnected never runs and
            // no handshake starts.
            if (devInfo != null && devInfo.SerialNumber != "")
            {
                this.tcpConn.SessionConnected += new EventHandler<SessionEventArgs>(SessionConnected);
                this.tcpConn.SessionClosed += new EventHandler<SessionEventArgs>(SessionClosed);
            }
            this.tcpConn.init();
            // A pending registration state is kept so the connection after registering can
            // continue; every other state restarts at SESSION_READY.
            if (loginState != LOGIN_STATE.RECEIVING_RESPONSE_REGISTER)
            {
                loginState = LOGIN_STATE.SESSION_READY;
            }
            bool ret = this.tcpConn.connect(this.ServerAddr, this.TcpPort);
            return ret;
        }

        /// <summary>
        /// Same steps as connect but with the stored address and port and no result; disconnect
        /// calls it while its reentry guard is still held.
        /// </summary>
        private void reConnect()
        {
            Console.WriteLine("reConnect");
            if (this.tcpConn == null)
            {
                this.tcpConn = new TcpHelper();
            }
            if (devInfo != null && devInfo.SerialNumber != "")
            {
                this.tcpConn.SessionConnected += new EventHandler<SessionEventArgs>(SessionConnected);
                this.tcpConn.SessionClosed += new EventHandler<SessionEventArgs>(SessionClosed);
            }
            this.tcpConn.init();
            if (loginState != LOGIN_STATE.RECEIVING_RESPONSE_REGISTER)
            {
                Console.WriteLine("reConnect. but invalid loginState=" + loginState);
                loginState = LOGIN_STATE.SESSION_READY;
            }
            this.tcpConn.connect(this.ServerAddr, this.TcpPort);
        }

        /// <summary>
        /// Flag values for _disconnecting, swapped atomically so only one thread at a time runs the
        /// cleanup in disconnect.
        /// </summary>
        private const Int32 DISCONNECTING_FALSE = 0;
        private const Int32 DISCONNECTING_TRUE = 1;
        private Int32 _disconnecting = DISCONNECTING_FALSE;

        /// <summary>
        /// Tears down the session and helper, then either reconnects, when a registration is
        /// pending or forceDisconnect is set, or resets to SESSION_READY and raises
        /// connectionChanged. It is reached from SessionClosed on a pool thread and from
        /// DataReceived on a bad packet.
        /// </summary>
        public void disconnect()
        {
            // Allow only one thread to execute the cleanup code in this function
            if (Interlocked.Exchange(ref this._disconnecting, DISCONNECTING_TRUE) == DISCONNECTING_TRUE)
            {
                // no process is required because another thread has already been processd.
                return;
            }

            try
            {
                if (this.session != null)
                {
                    // The session is closed before the helper so its own events stop first; both
                    // references are dropped so the next connect creates new objects.
                    this.session.close();
                    this.session = null;
                }
                if (this.tcpConn != null)
                {
                    // Removing with new delegates works because delegate equality compares target
                    // and method; detaching here keeps later events from the old helper away from
                    // this instance.
                    this.tcpConn.SessionConnected -= new EventHandler<SessionEventArgs>(SessionConnected);
                    this.tcpConn.SessionClosed -= new EventHandler<SessionEventArgs>(SessionClosed);
                    this.tcpConn.disconnect();
                    this.tcpConn = null;
                }
                this.Connected = false;
                // A pending registration or a forced disconnect turns the close into a reconnect,
                // and connectionChanged is not raised on that path.
                if (this.loginState == LOGIN_STATE.RECEIVING_RESPONSE_REGISTER || forceDisconnect == true)
                {
                    this.reConnect();
                }
                else
                {
                    loginState = LOGIN_STATE.SESSION_READY;
                    if (connectionChanged != null)
                    {
                        this.connectionChanged(this, null);
                    }
                }
            }
            finally
            {
                // This ensures that the cleanup code will execute again if disconnect is invoked later again
                Interlocked.Exchange(ref this._disconnecting, DISCONNECTING_FALSE);
            }

        }

        /// <summary>
        /// Time of the last Bluetooth or serial SessionConnected; it starts at the DateTime
        /// default, so the first call is never treated as a repeat.
        /// </summary>
        DateTime bluetoothDuplicatePrevention;        
        /// <summary>
        /// Starts the handshake for a new session: makes the RSA pair, wraps the session, wires its
        /// close and data events, starts receiving, then sends register ready when there is no auth
        /// key or connection ready when there is one.
        /// </summary>
        private void SessionConnected(object sender, SessionEventArgs e)
        {
            if (this.devInfo.ConnectionType == BCMConst.CONN_TYPE_XCM_BT ||
                this.devInfo.ConnectionType == BCMConst.CONN_TYPE_XCM_SERIAL )
            {
                // BluetoothLE인 경우 SessionConnected와 SessionClosed 이벤트가 반복적으로 호출 된다.
                // 최초 연결 후 2초가 경과한 후 에러가 발생하는 경우가 있다. 최초 발생 연결 시간을 확인하여 4초 이전 Connect이면 연결 시도 방지
                TimeSpan sinceLastConnect = DateTime.Now - bluetoothDuplicatePrevention;
                // The timestamp is updated before the test, so calls arriving one second apart
                // keep extending the window and only the first of the burst is handled.
                bluetoothDuplicatePrevention = DateTime.Now;
                // A call is dropped only when a key pair from an earlier session exists and the
                // device already has an auth key, so a device still registering is never skipped.
                // With calls at 0 s and 2.5 s, 2500 < 4000 and the second returns here.
                if (sinceLastConnect.TotalMilliseconds < reConnectCheckLatency && this.rsaPrivateKey != null &&
                    devInfo.AuthKey != null && !devInfo.AuthKey.Equals(""))
                {
                    Console.WriteLine("BT 재연결 시도 방지, 재연결 간격(초): " + (sinceLastConnect.TotalMilliseconds / 1000.0));
                    return;
                }
            }

            // A failed connect is only logged; nothing here schedules another attempt.
            if (e.Connected)
            {
                Console.WriteLine(this.devInfo.ModelName + " SessionConnected");
                if (this.devInfo.SerialNumber == "")
                {
                    return;
                }
                this.Connected = true;
                // A new pair per session, so the public key sent in the first request always
                // matches the private key used for the replies.
                CryptorHelper.RSA_Init(1024, out this.rsaPrivateKey, out this.rsaPublicKey);
                Console.WriteLine("private key generated");
                this.session = new TcpSession(e.Session);
                // Both the helper and the session report closes to SessionClosed, and both lead to
                // disconnect.
                this.session.SessionClosed += new EventHandler<SessionEventArgs>(SessionClosed);
                this.session.DataReceived += new EventHandler<DataReceiveEventArgs>(DataReceived);
                // Receiving starts before the first request goes out, and each send method sets
                // loginState before sending, so a reply that comes at once is matched against the
                // right state.
                this.session.runReceive();
                if (this.devInfo.AuthKey == null || this.devInfo.AuthKey.Equals(""))
                {
                    // on no register
                    Console.WriteLine(this.devInfo.ModelName + " no has Authkey");
                    this.sendRegisterReady();
                }
                else
                {
                    // alreay register
                    this.sendConnectionReady();
                }
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " Server connect fail");
            }
        }

        /// <summary>
        /// Can be raised by either the helper or the session. disconnect is queued to the thread
        /// pool so the raiser returns at once, and overlapping calls meet the guard inside
        /// disconnect.
        /// </summary>
        private void SessionClosed(object sender, SessionEventArgs e)
        {
            Console.WriteLine(this.devInfo.ModelName + " SessionClosed");
                                    
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // Failures of disconnect, or of the reconnect it may start, are caught here
                // because an unhandled exception on a thread pool thread ends the process;
                // interrupt and disposed exceptions are dropped, others are logged.
                try
                {
                    this.disconnect();
                }
                catch (ThreadInterruptedException)
                {
                    // ignore
                }
                catch (ObjectDisposedException)
                {
                    // ignore
                }
                catch (Exception exception)
                {
                    Console.WriteLine("[disconnect] Exception {0}: {1}\n{2}", exception.GetType().FullName, exception.Message, exception.StackTrace);
                }
            });
        }

        /// <summary>
        /// server로부터 데이타가 오면 프린터로 전송한다.
        /// packet을 parse해서 받은 데이타가 프린트 데이타이면 프린터로 전송하고
        /// 그렇지 않은 경우 프린터에 요청된 query문이므로 해당 수행한다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataReceived(object sender, DataReceiveEventArgs e)
        {
            Console.WriteLine("-----------------------------From Server--------------------------\r\n");
            Console.WriteLine("\t" + this.devInfo.ModelName + " DataReceived size:" + e.Buffer.Length);
            // A false result means a malformed packet or a failed handshake step; the partial
            // buffer is discarded so the next connection starts clean, and the session is closed.
            if (!processPacket(e.Buffer))
            {
                Console.WriteLine("\t" + this.devInfo.ModelName + " Invalid packet. session close");
                this.recvTempQ.Clear();
                this.requireSize = 0;
                this.disconnect();
            }
        }

        /// <summary>
        /// Returns true to keep the session and false to close it. It reassembles packets split
        /// across receives in recvTempQ, parses each complete packet in the buffer in turn, and
        /// sends each one to the dispatcher after login or to checkIntegrity during login.
        /// </summary>
        private bool processPacket(byte[] recvData)
        {
            try
            {
                PacketHelper packet = new PacketHelper();
                // With a partial packet pending, new bytes are appended. For example, with
                // requireSize 1000 and 600 bytes buffered the call returns true and waits; at 1000
                // or more the whole buffer is parsed again from the unfinished packet's header.
                if (this.recvTempQ.Count > 0)
                {
                    this.recvTempQ.AddRange(recvData);
                    if (this.requireSize > this.recvTempQ.Count)
                    {
                        return true;
                    }
                    packet.init(this.recvTempQ.ToArray());
                }
                else
                {
                    packet.init(recvData);
                }
                while (!packet.empty())
                {
                    // 시리얼 DTR 신호 요청 및 SNTP 서버 및 Time Zone 설정시 
                    // 중복 데이타로 인한 command 중복 수신 처리
                    Console.WriteLine("\t****************** continouse packet process : " + packet.MsgId + ", loginstate : "+this.loginState);
                    // parse returns 0 for a malformed packet, which closes the session, and 2 when
                    // the packet's bytes have not all arrived; any other value means a complete
                    // packet whose MsgId and payload are ready.
                    int result = packet.parse();
                    if (result == 0)
                    {
                        return false;
                    }
                    else if (result == 2)
                    {
                        // Records the incomplete packet's payload size for the wait check on the
                        // next call.
                        this.requireSize = packet.PayloadSize;
                        if(this.recvTempQ.Count == 0)
                        {
                            // On the first split the whole received buffer is copied in; on later
                            // splits the new bytes were already appended above.
                            this.recvTempQ.AddRange(recvData);
                        }
                        // Only the unfinished packet, its 8 header bytes and the part of its
                        // payload that came, waits for the rest; packets handled before it go.
                        this.recvTempQ.RemoveRange(0, this.recvTempQ.Count - packet.streamSize() - 8);
                        return true;
                    }

                    if (this.loginState == LOGIN_STATE.COMPLETED)
                    {
                        // Alive checks are answered directly and never reach the dispatcher.
                        if (BCMConst.MDM_REQUEST_ALIVE_CHECK == packet.MsgId)
                        {
                            this.sendAlive();
                        }
                        else
                        {
                            this.processPacket(packet);
                        }
                    }
                    else
                    {
                        // During login only one packet is handled per call: the buffer is cleared
                        // and the result of checkIntegrity decides whether the session stays open.
                        this.recvTempQ.Clear();
                        return this.checkIntegrity(packet);
                    }
                }
                // Every packet in the buffer was complete, so nothing is left pending.
                this.recvTempQ.Clear();
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException or BCException while parsing or handling also closes
                // the session after the buffer is dropped; other exception types propagate to the
                // caller.
                Trace.WriteLine(ex.StackTrace);
                this.recvTempQ.Clear();
                return false;
            }
            catch (BCException ex)
            {
                Trace.WriteLine(ex.StackTrace);
                this.recvTempQ.Clear();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Routes one complete packet received after login to its handler by MsgId. Schedule and
        /// JSON setting messages are taken first, before the inquiry id is read, and unknown ids
        /// are only logged.
        /// </summary>
        private void processPacket(PacketHelper packet)
        {
            // Xcm Directive Messages
            if (BCMConst.XPM_SCHEDULE_REGISTER == packet.MsgId)
            {
                Console.WriteLine("\t" + this.devInfo.ModelName + " receive " + BCMConst.GetConstNameByValue(packet.MsgId) + " size:" + packet.PayloadSize);
                receiveXPMScheduleRegister(packet.getPayload());
                return;
            }

            // Xcm Directive Messages
            if (BCMConst.XPM_SCHEDULE_START == packet.MsgId)
            {
                Console.WriteLine("\t" + this.devInfo.ModelName + " receive " + BCMConst.GetConstNameByValue(packet.MsgId) + " size:" + packet.PayloadSize);
                receiveXPMScheduleStart(packet.getPayload());
                return;
            }

            // Xcm json setting Messages
            if (BCMConst.XPM_SEND_JSON_CONFIGURATION <= packet.MsgId && 
                BCMConst.XPM_SEND_JSON_BGT_CUSTOM_INIT >= packet.MsgId)
            {
                Console.WriteLine("\t" + this.devInfo.ModelName + " receive " + BCMConst.GetConstNameByValue(packet.MsgId) + " size:" + packet.PayloadSize);
                receiveSendJsonSetting(packet.MsgId, packet.getPayload());
                return;
            }

            // The inquiry id is echoed back as bes_inquiry_id in each result reply.
            int inquiryId = (int)(packet.InquiryId);
            Console.WriteLine("\t" + this.devInfo.ModelName + " receive MsgId=" +
                BCMConst.GetConstNameByValue(packet.MsgId) + ", inquiryId=" + inquiryId +
                ", PayloadSize=" + packet.PayloadSize);

            // SLCS Readdevice Messages
            if ((BCMConst.SLCS_REQUEST_SNFW <= packet.MsgId && BCMConst.SLCS_RESPONSE_PINFORMATION_ALL >= packet.MsgId) || (BCMConst.POS_REQUEST_PRINTER_INFO <= packet.MsgId && BCMConst.POS_RESPONSE_PINFORMATION_ALL >= packet.MsgId))
            {
                if (this.deviceInfoReadEvent != null)
                {
                    this.deviceInfoReadEvent(this, new DeviceReadEventArgs(inquiryId, packet.MsgId));
                }
            }
            // Xcm line messages   
            else if (BCMConst.XPM_SEND_LAN == packet.MsgId)
            {
                this.receiveSendLanSettings(inquiryId, packet.getPayload());
            }
            // Xcm line messages
            else if (BCMConst.XPM_SEND_WIRELESS_LAN == packet.MsgId)
            {
                this.receiveSendWlanSettings(inquiryId, packet.getPayload());
            }
            // Slcs print data messages
            else if (BCMConst.SLCS_SEND_TEMPLATE == packet.MsgId)
            {
                this.receiveSendTemplate(inquiryId, packet.getPayload());
            }
            // Slcs print image messages
            else if (BCMConst.SLCS_SEND_IMAGE == packet.MsgId)
            {
                this.receiveSendPcxImage(inquiryId, packet.getPayload());
            }
            // Slcs font messages
            else if (BCMConst.SLCS_SEND_FONT == packet.MsgId)
            {
                this.receiveSendSLCSFont(inquiryId, packet.getPayload());
            }
            // Slcs firmware messages       
            else if (BCMConst.SLCS_SEND_FIRMWARE == packet.MsgId)
            {
                // The flag is set around the synchronous firmware handler so other code can see a
                // transfer is running while it works.
                this.isTransferringFile = true;
                this.receiveSendSLCSFirmware(inquiryId, packet.getPayload());
                this.isTransferringFile = false;
            }
            // POS nvimage messages
            else if (BCMConst.POS_SEND_NVIMAGE == packet.MsgId)
            {
                this.receivePosNvImage(inquiryId, packet.getPayload());
            }
            // POS GAZA FIRMWARE messages  
            else if (BCMConst.POS_SEND_FIRMWARE_GAZA == packet.MsgId)
            {
                this.isTransferringFile = true;
                this.receiveSendGazaFirmware(inquiryId, packet.getPayload());
                this.isTransferringFile = false;
            }
            // POS RX FIRMWARE messages         
            else if (BCMConst.POS_SEND_FIRMWARE_RX == packet.MsgId)
            {
                this.isTransferringFile = true;
                this.receiveSendRXFirmware(inquiryId, packet.getPayload());
                this.isTransferringFile = false;
            }
            // POS Font messages
            else if (BCMConst.POS_SEND_FONT == packet.MsgId)
            {
                this.receiveSendPOSFont(inquiryId, packet.getPayload());
            }
            // Xcm line messages
            else if (BCMConst.XPM_SEND_CONFIGURATION == packet.MsgId)
            {
                this.receiveSendConfiguration(inquiryId, packet.getPayload());
            }
            else
            {
                Console.WriteLine("\t" + this.devInfo.ModelName + " receive Unknown msg.id = " + BCMConst.GetConstNameByValue(packet.MsgId));
            }
        }

        /// <summary>
        /// Encrypts responseMsg with the agreed cipher and sends it under responseId; null or empty
        /// text is only logged and nothing is sent. It needs a completed login and an open session.
        /// </summary>
        public void sendResponse(int responseId, string responseMsg)
        {
            if (responseMsg == null || responseMsg.Equals(""))
            {
                Console.WriteLine(devInfo.ModelName + " sendResponse(" + responseId + ") message is empty");
                return;
            }
            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, responseMsg, ref encMsg);
            byte[] packet = PacketHelper.make(responseId, encMsg);
            if (packet.Length == this.session.send(packet))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponse(" + responseId + ") packet completed");
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponse(" + responseId + ") packet failed");
            }
        }

        /// <summary>
        /// Packs several answers into one packet: each string is encrypted separately and written
        /// as a size field from makePayloadSize followed by its bytes. Strings that encrypt to 40
        /// and 12 bytes give size(40), 40 bytes, size(12), 12 bytes. An empty array sends an empty
        /// payload; a null array sends nothing.
        /// </summary>
        public void sendResponseAll(int responseId, string[] responseMsg)
        {
            if (responseMsg == null)
            {
                Console.WriteLine(devInfo.ModelName + " sendResponse(" + responseId + ") message is empty");
                return;
            }
            List<byte> totalEncryptData = new List<byte>();

            for (int i = 0; i < responseMsg.Length; i++)
            {
                byte[] encMsg = null;
                CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, responseMsg[i], ref encMsg);

                totalEncryptData.AddRange(PacketHelper.makePayloadSize(encMsg.Length));
                totalEncryptData.AddRange(encMsg);
            }            

            byte[] packet = PacketHelper.make(responseId, totalEncryptData.ToArray());
            if (packet.Length != this.session.send(packet))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendAllInfo packet failed");
            }
        }


        /// <summary>
        /// Checks the trailing checksum byte, passes the data to configurationDataReceived and
        /// replies in every case; the result is completed only if a subscriber ran without
        /// throwing.
        /// </summary>
        private void receiveSendConfiguration(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    // The final byte, which verifyChecksum covers, is dropped before the data goes
                    // on.
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    if (this.configurationDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call server_printerDataReceived. caller MDM_SEND_CONFIGURATION");
                        this.configurationDataReceived(this, new DataReceiveEventArgs(recvData));
                        resultString = "completed";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
                resultString = "fail";
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit, including the generic catch above, which swallows any other
                // exception, so the reply always goes out with the result that was set before the
                // failure.
                sendReceiveConfiguration(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Unlike the other handlers, the result starts as completed, so a valid 29-byte block is
        /// reported completed even when lanDataReceived has no subscriber.
        /// </summary>
        private void receiveSendLanSettings(int inquiryId, byte[] payload)
        {
            string resultString = "completed";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    // The settings block must be exactly 29 bytes after the checksum byte is
                    // removed, which means a 30-byte payload; any other size is answered with
                    // invalid data length.
                    if (recvData != null && recvData.Length == 29)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " success to receive lan setting data.");
                        List<byte> queryString = new List<byte>();

                        // A fixed four-byte prefix goes in front of the settings, so subscribers
                        // get 33 bytes; the wlan handler uses the same first three bytes with a
                        // different fourth.
                        queryString.AddRange(new byte[] {
                        (byte)0x1B,
                        (byte)0x1C,
                        (byte)0x71,
                        (byte)0x02 });
                        queryString.AddRange(recvData);
                        byte[] data = queryString.ToArray();
                        if (this.lanDataReceived != null)
                        {
                            Console.WriteLine(this.devInfo.ModelName + " call lanDataReceived. caller MDM_SEND_LAN");
                            this.lanDataReceived(this, new DataReceiveEventArgs(data));                            
                        }
                    }
                    else
                    {
                        resultString = "invalid data length";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
                resultString = "fail";
            }
            finally
            {
                this.sendReceiveLan(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Same flow as the LAN handler but with no length check, and completed only when a
        /// subscriber is attached.
        /// </summary>
        private void receiveSendWlanSettings(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive wlan setting data.");
                    List<byte> queryString = new List<byte>();
                    queryString.AddRange(new byte[] {
                            (byte)0x1B,
                            (byte)0x1C,
                            (byte)0x71,
                            (byte)0x03 });
                    queryString.AddRange(recvData);
                    byte[] data = queryString.ToArray();
                    if (this.wlanDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call server_printerDataReceived. caller MDM_SEND_WIRELESS_LAN");
                        this.wlanDataReceived(this, new DataReceiveEventArgs(data));
                        resultString = "completed";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
                resultString = "fail";
            }
            finally
            {
                sendReceiveWlan(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Takes the template name from the text between TS' and the next quote, so data containing
        /// TS'label1' yields label1. Without the marker the default name stays and the data is
        /// still passed on. A marker with no closing quote gives an empty name and the reply
        /// invalid template name.
        /// </summary>
        private void receiveSendTemplate(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            string templateName = "test_tem1";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    string rexCommand = CalnoTia.Util.toString(recvData);
                    int templatePos = rexCommand.IndexOf("TS'");
                    if (rexCommand.IndexOf("TS'") >= 0)
                    {
                        // Skips the three marker characters so the position lands on the first
                        // character of the name.
                        templatePos += 3;
                        int templateEnd = rexCommand.IndexOf("'", templatePos);
                        templateName = templateEnd >= 0 ? rexCommand.Substring(templatePos, templateEnd - templatePos) : "";
                    }
                    if (templateName != null && templateName != "")
                    {
                        Console.WriteLine(this.devInfo.ModelName + " success to receive template data.");
                        if (this.templateDataReceived != null)
                        {
                            Console.WriteLine(this.devInfo.ModelName + " call templateDataReceived. caller MDM_SEND_TEMPLATE");
                            this.templateDataReceived(this, new DataReceiveEventArgs(recvData, templateName));
                            resultString = "completed";
                        }
                    }
                    else
                    {
                        resultString = "invalid template name";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
                resultString = "fail";
            }
            finally
            {
                // The reply key is always template, not the parsed name.
                sendReceiveTemplate(inquiryId, "template", resultString);
            }
        }

        /// <summary>
        /// Replies in every case; completed only if pcxImageDataReceived has a subscriber, and a
        /// BCException leaves fail.
        /// </summary>
        private void receiveSendPcxImage(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive image data.");
                    if (this.pcxImageDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call server_printerDataReceived. caller MDM_SEND_IMAGE");
                        this.pcxImageDataReceived(this, new DataReceiveEventArgs(recvData));
                        resultString = "completed";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
            }
            finally
            {
                sendReceivePcxImage(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Same shape as the image handler, for SLCS font data.
        /// </summary>
        private void receiveSendSLCSFont(int inquiryId, byte[] payload)
        {
            string resultString = "fail";

            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive font data.");
                    if (this.slcsFontDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call fontDataReceived. caller MDM_SEND_FONT");
                        this.slcsFontDataReceived(this, new DataReceiveEventArgs(recvData));
                        resultString = "completed";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
            }
            finally
            {
                sendReceiveSLCSFont(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Only failures are answered here, with invalid crc or fail. On success no reply is sent
        /// here; the event arguments carry the inquiry id, which the public sendReceiveSLCSFirmware
        /// takes to send the result.
        /// </summary>
        private void receiveSendSLCSFirmware(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive firmware data.");
                    if (this.slcsFirmwareDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call slcsFirmwareDataReceived. caller MDM_SEND_FIRMWARE");
                        this.slcsFirmwareDataReceived(this, new DataReceiveEventArgs(recvData, inquiryId));
                    }
                }
                else
                {
                    resultString = "invalid crc";
                    sendReceiveSLCSFirmware(inquiryId, resultString);
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
                resultString = "fail";
                sendReceiveSLCSFirmware(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Reads two 8-byte keys, record then schedule, in the machine's byte order through
        /// BitConverter, and echoes them back; a null payload or one under 16 bytes is logged and
        /// dropped without a reply.
        /// </summary>
        private void receiveXPMScheduleRegister(byte[] payload)
        {            
            if (payload == null || payload.Length < 16)
            {
                Console.WriteLine(this.devInfo.ModelName + " invalid schedule register payload");
                return;
            }
            // Take(8) copies the first eight bytes, so this gives the same value as reading offset
            // 0 of the whole payload.
            ulong recordKey = BitConverter.ToUInt64((payload.Take(8)).ToArray(), 0);
            ulong scheduleKey = BitConverter.ToUInt64(payload, 8);
            this.sendResponseScheduleRegister(recordKey, scheduleKey);
        }

        /// <summary>
        /// Payload layout: a 4-byte length, an 8-byte record key at offset 4, an 8-byte schedule
        /// key at offset 12, a 4-byte length at 20, and encrypted JSON from offset 24. Anything
        /// shorter than 24 bytes is dropped, and the reply is sent only when the decrypted data
        /// parses as JSON.
        /// </summary>
        private void receiveXPMScheduleStart(byte[] payload)
        {
            if (payload == null || payload.Length < 24)
            {
                Console.WriteLine(this.devInfo.ModelName + " invalid schedule start payload");
                return;
            }
            UInt32 recordKeyLength = BitConverter.ToUInt32(payload, 0);
            ulong recordKey = BitConverter.ToUInt64(payload, 4);

            ulong scheduleKey = BitConverter.ToUInt64(payload, 12);
            Console.WriteLine(this.devInfo.ModelName + " receive recordKey:" + recordKey);
            UInt32 encDataLen = BitConverter.ToUInt32(payload, 20);
            byte[] enData = null;
            // Everything from offset 24 to the end is decrypted with the agreed cipher.
            CryptorHelper.MakeDecryptData(cryptoName, cryptoKey, payload.Skip(24).ToArray(), ref enData);
            Console.WriteLine(Encoding.Default.GetString(enData));
            JsonHelper jsonList = new JsonHelper();
            if (jsonList.parse(enData))
            {
                Console.WriteLine("schedule_list:" + jsonList.getValue("schedule_list"));
                this.sendResponseScheduleStart(recordKey, scheduleKey);
            }
        }

        /// <summary>
        /// Decrypts a JSON setting message, builds a tagged copy and raises jsonSettingReceived.
        /// The copy holds three fixed header bytes, a tag byte chosen by message id (0xF0 for
        /// configuration up to 0xF8 for bgt custom init), then the decrypted JSON. The reply id is
        /// the request id plus one, but it is used here only when a handler throws BCException;
        /// otherwise the answer returns through the public sendResponseJsonSetting(byte[]).
        /// </summary>
        private void receiveSendJsonSetting(int messageId, byte[] payload)
        {
            byte[] dataDecrypt = null;
            CryptorHelper.MakeDecryptData(cryptoName, cryptoKey, payload, ref dataDecrypt);

            string strDataDecrypt = "";

            foreach(byte dataDecrypt1Byte in dataDecrypt)
            {
                try
                {
                    string hexMessage = string.Format("{0:X} ", dataDecrypt1Byte);
                    strDataDecrypt = strDataDecrypt + hexMessage + " ";
                }
                catch (Exception)
                { }
            }
            JsonHelper jsonList = new JsonHelper();
            // A payload that does not parse as JSON is dropped without a reply.
            if (jsonList.parse(dataDecrypt))
            {
                string inquiryId = jsonList.getValue("bes_inquiry_id");
                int responseMessageId = messageId;

                // Four bytes are reserved in front of the JSON for the header and tag, so 120
                // bytes of JSON give a 124-byte array.
                byte[] bytePacket = new byte[4 + dataDecrypt.Length];
                bytePacket[0] = 0x1F;
                bytePacket[1] = 0x57;
                bytePacket[2] = 0x58;
    
                if (messageId == BCMConst.XPM_SEND_JSON_CONFIGURATION)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF0;
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_LAN)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF1; 
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_WIRELESS_LAN)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF2;
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_BLUETOOTH)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF3;
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_SERIALPORT)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF4;
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_SNMP)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF5;
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_BGT_SERIAL)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF6;
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_BGT_CUSTOM)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF7;
                }
                else if (messageId == BCMConst.XPM_SEND_JSON_BGT_CUSTOM_INIT)
                {
                    responseMessageId += 1;
                    bytePacket[3] = 0xF8;
                }
                else
                {
                    // Ids inside the dispatcher's range but without a tag end here with no reply.
                    return;
                }

                JsonHelper jsonResultValue = new JsonHelper();
                jsonResultValue.addKeyValue("bes_inquiry_id", inquiryId);

                string resultString = "fail";

                try
                {
                    if (this.jsonSettingReceived != null)
                    {
                        // The JSON is copied in only when a subscriber exists, since the array is
                        // used only for the event.
                        Array.Copy(dataDecrypt, 0, bytePacket, 4, dataDecrypt.Length);
                        Console.WriteLine(this.devInfo.ModelName + " call jsonSettingReceived : " + Encoding.Default.GetString(bytePacket));
                        this.jsonSettingReceived(this, new DataReceiveEventArgs(bytePacket));
                    }
                }
                catch (BCException ex)
                {
                    Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
                    resultString = "fail";
                    jsonResultValue.addKeyValue("setting", resultString);
                    sendResponseJsonSetting(responseMessageId, jsonResultValue.makeJsonString());
                }
            }
        }
        
        /// <summary>
        /// Same shape as the font handlers, for POS NV image data, with the reply sent in every
        /// case.
        /// </summary>
        private void receivePosNvImage(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive font data.");
                    if (this.posNvImageDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call posNvImageDataReceived. caller POS_SEND_NVIMAGE");
                        this.posNvImageDataReceived(this, new DataReceiveEventArgs(recvData));
                        resultString = "completed";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
            }
            finally
            {
                sendReceiveNvImage(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Same reply rules as the SLCS firmware handler: only failures are answered here, and the
        /// inquiry id goes to the subscriber for the public sendReceiveGazaFirmware.
        /// </summary>
        private void receiveSendGazaFirmware(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive gaza firmware data.");
                    if (this.posGazaFirmwareDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call posGazaFirmwareDataReceived. caller POS_SEND_FIRMWARE_GAZA");
                        this.posGazaFirmwareDataReceived(this, new DataReceiveEventArgs(recvData, inquiryId));
                    }
                }
                else
                {
                    resultString = "invalid crc";
                    this.sendReceiveGazaFirmware(inquiryId, resultString);
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
                resultString = "fail";
                this.sendReceiveGazaFirmware(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Unlike the other firmware handlers, this one always replies through finally and does not
        /// pass the inquiry id to its subscriber.
        /// </summary>
        private void receiveSendRXFirmware(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive rx firmware data.");
                    if (this.posRxFirmwareDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call posRxFirmwareDataReceived. caller POS_SEND_FIRMWARE_RX");
                        this.posRxFirmwareDataReceived(this, new DataReceiveEventArgs(recvData));
                        resultString = "completed";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
            }
            finally
            {
                sendReceiveRxFirmware(inquiryId, resultString);
            }
        }

        /// <summary>
        /// Replies in every case; completed only if posFontDataReceived has a subscriber, and a
        /// BCException leaves fail.
        /// </summary>
        private void receiveSendPOSFont(int inquiryId, byte[] payload)
        {
            string resultString = "fail";
            try
            {
                if (PacketHelper.verifyChecksum(payload))
                {
                    byte[] recvData = payload.Take(payload.Length - 1).ToArray();
                    Console.WriteLine(this.devInfo.ModelName + " success to receive font data.");
                    if (this.posFontDataReceived != null)
                    {
                        Console.WriteLine(this.devInfo.ModelName + " call posFontDataReceived. caller POS_SEND_FONT");
                        this.posFontDataReceived(this, new DataReceiveEventArgs(recvData));
                        resultString = "completed";
                    }
                }
                else
                {
                    resultString = "invalid crc";
                }
            }
            catch (BCException ex)
            {
                Console.WriteLine(this.devInfo.ModelName + " failed send to printer");
            }
            finally
            {
                sendReceivePosFont(inquiryId, resultString);
            }
        }

        /// <summary>
        /// The result senders share one shape: a JSON object with bes_inquiry_id and one result
        /// key, encrypted with the agreed cipher, framed under the matching reply id and sent. A
        /// short send is only logged, and all of them need cryptoName, cryptoKey and a session from
        /// a completed login.
        /// </summary>
        private void sendReceivePcxImage(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("image", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.SLCS_RECEIVE_IMAGE, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveImage packet failed");
            }
        }

        /// <summary>
        /// Reply key font, sent under SLCS_RECEIVE_FONT.
        /// </summary>
        private void sendReceiveSLCSFont(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("font", result);
            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.SLCS_RECEIVE_FONT, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveFont packet failed");
            }
        }

        /// <summary>
        /// Reply key configuration, sent under XPM_RECEIVE_CONFIGURATION.
        /// </summary>
        private void sendReceiveConfiguration(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("configuration", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.XPM_RECEIVE_CONFIGURATION, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveConfiguration packet failed");
            }
        }

        /// <summary>
        /// Reply key lan_setting, sent under XPM_RECEIVE_LAN.
        /// </summary>
        private void sendReceiveLan(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("lan_setting", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.XPM_RECEIVE_LAN, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveLan packet failed");
            }
        }

        /// <summary>
        /// Reply key wlan_setting, sent under XPM_RECEIVE_WIRELESS_LAN.
        /// </summary>
        private void sendReceiveWlan(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("wlan_setting", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.XPM_RECEIVE_WIRELESS_LAN, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveWlan packet failed");
            }
        }

        /// <summary>
        /// templateName becomes the JSON key, and the caller always passes template.
        /// </summary>
        private void sendReceiveTemplate(int inquiryId, string templateName, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue(templateName, result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.SLCS_RECEIVE_TEMPLATE, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveTemplate packet failed");
            }
        }

        /// <summary>
        /// Public, and taking the inquiry id from the event arguments, this sends the SLCS firmware
        /// result; its success log mentions disconnect, but the method closes nothing itself.
        /// </summary>
        public void sendReceiveSLCSFirmware(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("firmware", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.SLCS_RECEIVE_FIRMWARE, encMsg);
            if (resultPacket.Length == this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveSLCSFirmware packet completed. disconnect.");
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveSLCSFirmware packet failed");
            }
        }

        /// <summary>
        /// Echoes both keys as 16 bytes. Only when the whole packet was sent are they stored on
        /// devInfo and saved through the main service settings under the device serial, so a failed
        /// send leaves the saved keys unchanged.
        /// </summary>
        private void sendResponseScheduleRegister(ulong recordKey, ulong scheduleKey)
        {            
            List<byte> responseMsg = new List<byte>();
            responseMsg.AddRange(BitConverter.GetBytes(recordKey));
            responseMsg.AddRange(BitConverter.GetBytes(scheduleKey));
            byte[] packet = PacketHelper.make(BCMConst.XPM_RESPONSE_SCHEDULE_REGISTER, responseMsg.ToArray());
            if (this.session.send(packet) != packet.Length)
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponseScheduleRegister packet failed");
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponseScheduleRegister packet completed");
                this.devInfo.scheduleRecordKey = recordKey;
                this.devInfo.scheduleNumberKey = scheduleKey;
                BCSingleton<BCMMainService>.Get().Settings.SaveScheduleData(this.devInfo.SerialNumber, this.devInfo.scheduleRecordKey, this.devInfo.scheduleNumberKey);
            }
        }

        /// <summary>
        /// Reports the saved schedule keys, then, after a full send, sets them to 0 on devInfo and
        /// in the saved settings, so a later call would send zeros.
        /// </summary>
        public void sendResponsePrinterRestart()
        {            
            List<byte> responseMsg = new List<byte>();
            responseMsg.AddRange(BitConverter.GetBytes(this.devInfo.scheduleRecordKey));
            responseMsg.AddRange(BitConverter.GetBytes(this.devInfo.scheduleNumberKey));
            byte[] packet = PacketHelper.make(BCMConst.XPM_RESPONSE_PRINTER_RESTART, responseMsg.ToArray());
            if (this.session.send(packet) != packet.Length)
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponsePrinterRestart packet failed");
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponsePrinterRestart packet completed");
                this.devInfo.scheduleRecordKey = 0;
                this.devInfo.scheduleNumberKey = 0;
                BCSingleton<BCMMainService>.Get().Settings.SaveScheduleData(this.devInfo.SerialNumber, this.devInfo.scheduleRecordKey, this.devInfo.scheduleNumberKey);
            }
        }

        /// <summary>
        /// Payload: a size field holding 16, the two keys, a size field for the encrypted JSON,
        /// then the JSON {"schedule":"execute"} encrypted with the agreed cipher.
        /// </summary>
        private void sendResponseScheduleStart(ulong recordKey, ulong scheduleKey)
        {
            List<byte> responseMsg = new List<byte>();
            responseMsg.AddRange(PacketHelper.makePayloadSize(16));
            responseMsg.AddRange(BitConverter.GetBytes(recordKey));
            responseMsg.AddRange(BitConverter.GetBytes(scheduleKey));

            JsonHelper jsonList = new JsonHelper();
            jsonList.addKeyValue("schedule", "execute");

            byte[] jsonData = null;
            CryptorHelper.MakeEncryptString(cryptoName, cryptoKey, jsonList.makeJsonString(), ref jsonData);
            responseMsg.AddRange(PacketHelper.makePayloadSize(jsonData.Length));  
            responseMsg.AddRange(jsonData);

            byte[] packet = PacketHelper.make(BCMConst.XPM_RESPONSE_SCHEDULE_START, responseMsg.ToArray());
            if (this.session.send(packet) != packet.Length)
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponseScheduleStart packet failed");
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponseScheduleStart packet completed");
            }
        }

        /// <summary>
        /// Reply key image, sent under POS_RECEIVE_NVIMAGE.
        /// </summary>
        private void sendReceiveNvImage(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("image", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.POS_RECEIVE_NVIMAGE, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveNvImage packet failed");
            }
        }

        /// <summary>
        /// Public counterpart of the SLCS firmware sender for Gaza firmware, with reply key
        /// firmware.
        /// </summary>
        public void sendReceiveGazaFirmware(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("firmware", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.POS_RECEIVE_FIRMWARE_GAZA, encMsg);
            if (resultPacket.Length == this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveGazaFirmware packet completed. disconnect.");
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveGazaFirmware packet failed");
            }
        }

        /// <summary>
        /// Reply key firmware, sent under POS_RECEIVE_FIRMWARE_RX, called from the finally block of
        /// the RX handler.
        /// </summary>
        private void sendReceiveRxFirmware(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("firmware", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.POS_RECEIVE_FIRMWARE_RX, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceiveRxFirmware packet failed");
            }
        }

        /// <summary>
        /// Reply key font, sent under POS_RECEIVE_FONT.
        /// </summary>
        private void sendReceivePosFont(int inquiryId, string result)
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("bes_inquiry_id", inquiryId);
            jsonValue.addKeyValue("font", result);

            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, jsonValue.makeJsonString(), ref encMsg);
            byte[] resultPacket = PacketHelper.make(BCMConst.POS_RECEIVE_FONT, encMsg);
            if (resultPacket.Length != this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendReceivePosFont packet failed");
            }
        }
        /// <summary>
        /// Encrypts result JSON that is already built and sends it under messageId; used on the
        /// BCException path of receiveSendJsonSetting.
        /// </summary>
        private void sendResponseJsonSetting(int messageId, string resultJson)
        {
            byte[] encMsg = null;
            CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, resultJson, ref encMsg);
            byte[] resultPacket = PacketHelper.make(messageId, encMsg);
            if (resultPacket.Length == this.session.send(resultPacket))
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponseJsonSetting packet completed.");
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " sendResponseJsonSetting packet failed");
            }
        }
        /// <summary>
        /// Takes a tagged buffer of at least four bytes with the same three header bytes that
        /// receiveSendJsonSetting wrote; the tag in byte 3 picks the reply id, so 0xF1 gives
        /// XPM_RECEIVE_JSON_LAN. The bytes from index 4 are encrypted and sent, and a buffer with a
        /// different header is only logged.
        /// </summary>
        public void sendResponseJsonSetting(byte[] resultJson)
        {
            if (resultJson[0] == 0x1F && resultJson[1] == 0x57 && resultJson[2] == 0x58)
            {
                int messageId = 0;
                if (resultJson[3] == 0xF0)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_CONFIGURATION;
                }
                else if (resultJson[3] == 0xF1)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_LAN;
                }
                else if (resultJson[3] == 0xF2)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_WIRELESS_LAN;
                }
                else if (resultJson[3] == 0xF3)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_BLUETOOTH;
                }
                else if (resultJson[3] == 0xF4)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_SERIALPORT;
                }
                else if (resultJson[3] == 0xF5)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_SNMP;
                }
                else if (resultJson[3] == 0xF6)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_BGT_SERIAL;
                }
                else if (resultJson[3] == 0xF7)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_BGT_CUSTOM;
                }
                else if (resultJson[3] == 0xF8)
                {
                    messageId = BCMConst.XPM_RECEIVE_JSON_BGT_CUSTOM_INIT;
                }
                byte[] encMsg = null;

                // ASCII decoding turns any byte above 0x7F into '?', so the JSON passes through
                // unchanged only if it is plain ASCII.
                string strResultJson = Encoding.ASCII.GetString(resultJson.Skip(4).ToArray());

                CryptorHelper.MakeEncryptString(this.cryptoName, this.cryptoKey, strResultJson, ref encMsg);
                byte[] resultPacket = PacketHelper.make(messageId, encMsg);
                if (resultPacket.Length == this.session.send(resultPacket))
                {
                    Console.WriteLine(this.devInfo.ModelName + " sendResponseJsonSetting packet completed.");
                }
                else
                {
                    Console.WriteLine(this.devInfo.ModelName + " sendResponseJsonSetting packet failed");
                }
            }
            else
            {
                Console.WriteLine(this.devInfo.ModelName + " invalid packet from printer" + Encoding.ASCII.GetString(resultJson.Skip(4).ToArray()));
            }
        }

        /// <summary>
        /// Answers the alive check with an empty payload; the send result is not checked.
        /// </summary>
        private void sendAlive()
        {
            Console.WriteLine("\t" + this.devInfo.ModelName + " Alive packet received and send\r\n");
            byte[] packet = PacketHelper.make(BCMConst.MDM_RESPONSE_ALIVE_CHECK, "");
            this.session.send(packet);

        }

        /// <summary>
        /// First step for a device without an auth key: sends our RSA public key in plain JSON and
        /// waits for the register ready reply. Returns true only if every byte was sent.
        /// </summary>
        private bool sendRegisterReady()
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("public_key", this.rsaPublicKey);

            byte[] jsonbuffer = jsonValue.makeJsonBuffer();
            byte[] packet = PacketHelper.make(BCMConst.XPM_REQUEST_REGISTER_READY, jsonbuffer);

            // The SENDING value is replaced at once and both are set before sending, so any reply
            // meets the RECEIVING state.
            loginState = LOGIN_STATE.SENDING_REQUEST_REGISTER_READY;
            loginState = LOGIN_STATE.RECEIVING_RESPONSE_REGISTER_READY;

            return this.session.send(packet) == packet.Length;
        }

        /// <summary>
        /// Used for udpDevice devices: sends the serial combined with the nonce, RSA-encrypted with
        /// the server key, and moves to RECEIVING_RESPONSE_REGISTER.
        /// </summary>
        private bool sendRegister()
        {
            JsonHelper jsonValue = new JsonHelper();

            StringBuilder encString = new StringBuilder(4096);
            CryptorHelper.RSA_Encrypt(serverPublicKey, this.devInfo.getSerialNonce(nonce), encString);

            jsonValue.addKeyValue("serial_number", encString.ToString());

            byte[] jsonbuffer = jsonValue.makeJsonBuffer();
            byte[] packet = PacketHelper.make(BCMConst.XPM_REQUEST_REGISTER, jsonbuffer);

            loginState = LOGIN_STATE.SENDING_REQUEST_REGISTER;
            loginState = LOGIN_STATE.RECEIVING_RESPONSE_REGISTER;
            Console.WriteLine("sendRegister");
            return this.session.send(packet) == packet.Length;
        }

        /// <summary>
        /// For other devices: the same serial field plus register_wait, which holds the
        /// RSA-encrypted devInfo.ToString(); it ends in the same state as sendRegister.
        /// </summary>
        private bool sendRegisterWait()
        {
            JsonHelper jsonValue = new JsonHelper();

            StringBuilder encString = new StringBuilder(4096);
            CryptorHelper.RSA_Encrypt(serverPublicKey, this.devInfo.getSerialNonce(nonce), encString);
            jsonValue.addKeyValue("serial_number", encString.ToString());

            StringBuilder encBuffer = new StringBuilder(4096);
            CryptorHelper.RSA_Encrypt(serverPublicKey, this.devInfo.ToString(), encBuffer);
            jsonValue.addKeyValue("register_wait", encBuffer.ToString());

            byte[] jsonbuffer = jsonValue.makeJsonBuffer();
            byte[] packet = PacketHelper.make(BCMConst.XPM_REQUEST_REGISTER_WAIT, jsonbuffer);

            loginState = LOGIN_STATE.SENDING_REQUEST_REGISTER;
            loginState = LOGIN_STATE.RECEIVING_RESPONSE_REGISTER;
            Console.WriteLine("sendRegisterWait");
            return this.session.send(packet) == packet.Length;
        }

        /// <summary>
        /// First step for a device with an auth key: sends the public key and waits for the
        /// connection ready reply; a short send is logged and returns false.
        /// </summary>
        private bool sendConnectionReady()
        {
            JsonHelper jsonValue = new JsonHelper();
            jsonValue.addKeyValue("public_key", this.rsaPublicKey);

            byte[] jsonbuffer = jsonValue.makeJsonBuffer();
            byte[] packet = PacketHelper.make(BCMConst.XPM_REQUEST_CONNECTION_READY, jsonbuffer);

            this.loginState = LOGIN_STATE.SENDING_REQUEST_CONNECTION_READY;
            this.loginState = LOGIN_STATE.RECEIVING_RESPONSE_CONNECTION_READY;

            if (this.session.send(packet) != packet.Length)
            {
                Console.WriteLine(this.devInfo.ModelName + " send ConnectionReady packet fail");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the serial combined with the nonce, RSA-encrypted with the server key as
        /// connect_key, then expects the server's algorithm list.
        /// </summary>
        private bool sendConnection()
        {
            JsonHelper jsonValue = new JsonHelper();

            StringBuilder encString = new StringBuilder(4096);
            CryptorHelper.RSA_Encrypt(serverPublicKey, this.devInfo.getSerialNonce(nonce), encString);

            jsonValue.addKeyValue("connect_key", encString.ToString());


            byte[] jsonbuffer = jsonValue.makeJsonBuffer();
            byte[] packet = PacketHelper.make(BCMConst.MDM_REQUEST_CONNECTION, jsonbuffer);


            loginState = LOGIN_STATE.SENDING_REQUEST_CONNECTION;
            loginState = LOGIN_STATE.RECEIVING_RESPONSE_CONNECTION_CRYPTO_LIST;
            return this.session.send(packet) == packet.Length;
        }

        /// <summary>
        /// Answers the algorithm list with the single cipher name this side accepts, CHACHA12 from
        /// the wrapper, RSA-encrypted, then waits for the name and key.
        /// </summary>
        private bool sendConnectionCryptoKey()
        {
            JsonHelper jsonValue = new JsonHelper();
            StringBuilder encString = new StringBuilder(4096);
            CryptorHelper.RSA_Encrypt(serverPublicKey, CYROVIACryptorWrapper.CHACHA12, encString);
            jsonValue.addKeyValue("algorithm_list", encString.ToString());


            byte[] jsonbuffer = jsonValue.makeJsonBuffer();
            byte[] packet = PacketHelper.make(BCMConst.MDM_REQUEST_CONNECTION_CRYPTO_KEY, jsonbuffer);


            loginState = LOGIN_STATE.SENDING_REQUEST_CONNECTION_CRYPTO_KEY;
            loginState = LOGIN_STATE.RECEIVEING_RESPONSE_CONNECTION_CRYPTO_KEY;
            return this.session.send(packet) == packet.Length;
        }

        /// <summary>
        /// Login과정을 parsing해서 login_state에 기록한다.
        /// 무결성 체크를 한다.(packet의 login_state와 현재의 login_state이식
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private bool checkIntegrity(PacketHelper packet)
        {
            if (this.loginState == LOGIN_STATE.RECEIVING_RESPONSE_REGISTER_READY)
            {
                if (!this.parseRegisterReadyResponse(packet))
                {
                    return false;
                }
                // The device kind picks the request, and both requests leave the same waiting
                // state.
                if (this.devInfo.udpDevice)
                {
                    return this.sendRegister();
                }
                else
                {
                    return this.sendRegisterWait();
                }
            }

            // The state stays RECEIVING_RESPONSE_REGISTER after the auth key arrives, so when the
            // session then closes, disconnect reconnects instead of reporting a drop.
            if (this.loginState == LOGIN_STATE.RECEIVING_RESPONSE_REGISTER)
            {
                return this.parseRegisterResponse(packet);
            }

            if (this.loginState == LOGIN_STATE.RECEIVING_RESPONSE_CONNECTION_READY)
            {
                if (!this.parseConnectionReadyResponse(packet))
                {
                    return false;
                }
                return this.sendConnection();
            }

            if (this.loginState == LOGIN_STATE.RECEIVING_RESPONSE_CONNECTION_CRYPTO_LIST)
            {
                if (!this.parseConnectionCryptoList(packet))
                {
                    return false;
                }
                return this.sendConnectionCryptoKey();
            }

            if (this.loginState == LOGIN_STATE.RECEIVEING_RESPONSE_CONNECTION_CRYPTO_KEY)
            {
                if (!this.parseConnectionCryptoKey(packet))
                {
                    return false;
                }
                Console.WriteLine("\t" + this.devInfo.ModelName + " LOGIN_STATE.COMPLETED. acquire crypto info:" + this.cryptoName);
                this.loginState = LOGIN_STATE.COMPLETED;
                // Login ends here; from the next packet on, processPacket sends packets to the
                // dispatcher.
                if (connectionChanged != null)
                {
                    this.connectionChanged(this, null);                    
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///  XPM_RESPONSE_REGISTER_READY msgid패킷의 nonce,public_key를 파싱해서 저장하는 메서드 
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private bool parseRegisterReadyResponse(PacketHelper packet)
        {
            if (packet.MsgId == BCMConst.XPM_RESPONSE_REGISTER_READY)
            {
                JsonHelper jsonValue = new JsonHelper();
                if (jsonValue.parse(packet.Payload))
                {
                    this.serverPublicKey = jsonValue.getValue("public_key");

                    string encNonce = jsonValue.getValue("nonce");
                    StringBuilder decryptNonce = new StringBuilder(4096);
                    Console.WriteLine("decrypting nonce with private key");
                    CryptorHelper.RSA_Decrypt(this.rsaPrivateKey, encNonce, decryptNonce);
                    this.nonce = decryptNonce.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// XPM_RESPONSE_REGISTER msgid packet으로 부터 auth key를 추출
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private bool parseRegisterResponse(PacketHelper packet)
        {
            if (packet.MsgId == BCMConst.XPM_RESPONSE_REGISTER)
            {
                JsonHelper jsonValue = new JsonHelper();
                if (jsonValue.parse(packet.Payload))
                {
                    string enc_Authkey = jsonValue.getValue("auth_key");
                    StringBuilder decryptAuthKey = new StringBuilder(4096);
                    CryptorHelper.RSA_Decrypt(this.rsaPrivateKey, enc_Authkey, decryptAuthKey);
                    string authKey = decryptAuthKey.ToString();
                    if (this.authKeyAcquired != null)
                    {
                        this.authKeyAcquired(this, new BCEventArgs(authKey));
                       
                    }
                    Console.WriteLine(this.devInfo.ModelName + " ********* Register completed. get a auth key");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// XPM_RESPONSE_CONNECTION_READY msgid packet으로 부터 nonce,public_key를 추출함
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private bool parseConnectionReadyResponse(PacketHelper packet)
        {
            if (packet.MsgId == BCMConst.XPM_RESPONSE_CONNECTION_READY)
            {
                JsonHelper jsonValue = new JsonHelper();
                if (jsonValue.parse(packet.Payload))
                {
                    this.serverPublicKey = jsonValue.getValue("public_key");
                    string encNonce = jsonValue.getValue("nonce");
                    StringBuilder decryptNonce = new StringBuilder(4096);
                    CryptorHelper.RSA_Decrypt(this.rsaPrivateKey, encNonce, decryptNonce);
                    this.nonce = decryptNonce.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// MDM_RESPONSE_CONNECTION_CRYPTO_LIST으로 부터 algorithm_list를 추출
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private bool parseConnectionCryptoList(PacketHelper packet)
        {
            if (packet.MsgId == BCMConst.MDM_RESPONSE_CONNECTION_CRYPTO_LIST)
            {
                JsonHelper jsonValue = new JsonHelper();
                if (jsonValue.parse(packet.Payload))
                {
                    string encAlgoList = jsonValue.getValue("algorithm_list");
                    StringBuilder decryptAlgoList = new StringBuilder(4096);
                    CryptorHelper.RSA_Decrypt(this.rsaPrivateKey, encAlgoList, decryptAlgoList);
                    string algorithmlist = decryptAlgoList.ToString();
                    if (algorithmlist.IndexOf(CYROVIACryptorWrapper.CHACHA12) >= 0)
                    {
                        this.cryptoName = algorithmlist.Substring(algorithmlist.IndexOf(CYROVIACryptorWrapper.CHACHA12), CYROVIACryptorWrapper.CHACHA12.Length);
                        return true;
                    }
                }
            }
            else if (packet.MsgId == BCMConst.XPM_SEND_PAUSE)
            {
                BCSingleton<BCMMainService>.Get().RemoveDeviceList(this.devInfo.SerialNumber, false);
            }
            return false;
        }

        /// <summary>
        /// MDM_RESPONSE_CONNECTION_CRYPTO_KEY packet으로 부터 암호화 key를 추출
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private bool parseConnectionCryptoKey(PacketHelper packet)
        {

            if (packet.MsgId == BCMConst.MDM_RESPONSE_CONNECTION_CRYPTO_KEY)
            {
                JsonHelper jsonValue = new JsonHelper();
                if (jsonValue.parse(packet.Payload))
                {
                    string encName = jsonValue.getValue("name");
                    StringBuilder decryptName = new StringBuilder(4096);
                    CryptorHelper.RSA_Decrypt(this.rsaPrivateKey, encName, decryptName);
                    this.cryptoName = decryptName.ToString();
                    string encKey = jsonValue.getValue("key");
                    StringBuilder decryptKey = new StringBuilder(4096);
                    CryptorHelper.RSA_Decrypt(this.rsaPrivateKey, encKey, decryptKey);
                    this.cryptoKey = decryptKey.ToString();
                    return true;
                }
            }
            return false;
        }
    }
}
