// Stand-in for the device-management back-end server (a server that commands other machines,
// which can't be had here). It plays the server's side of ServerConnector's login and then sends
// the commands typed on standard input, one a line, to the agent that logged in last, printing
// every packet the agent sends. Usage: ServerStandIn.exe [port, default 10090]
// Commands:
//   <id>                         3000-3099 / 5000-5099 request with a fresh inquiry id
//   2100                         alive check
//   <id> <file> [badcrc]         3100, 3102, 3104 and 4000-4014: the file's bytes (inquiry id + data + checksum)
//   <id> <json>                  3300-3316: enciphered JSON, bes_inquiry_id added
//   3200 <record> <schedule>     schedule register
//   3203 <record> <schedule> <json>  schedule start
//   pause                        answer the next 2010 with 2020
//   find                         UDP SVR_FND to the agent's port 43337 (replies on 49000 are printed)
//   set <serial>                 UDP SVR_SET for that serial
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelvaTra;

class Agent
{
    public TcpClient Client;
    public NetworkStream Stream;
    public string AgentKey, Nonce, Serial, CryptoKey;
    public bool LoggedIn;

    public void Send(int msgId, byte[] payload)
    {
        byte[] packet = PacketHelper.make(msgId, payload);
        lock (this) Stream.Write(packet, 0, packet.Length);
    }

    public void SendJson(int msgId, JsonHelper json)
    {
        Send(msgId, json.makeJsonBuffer());
    }
}

static class ServerStandIn
{
    const string CHACHA12 = "ChaCha12";
    static string privateKey, publicKey;
    static readonly Dictionary<string, string> authKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    static readonly Random random = new Random();
    static volatile Agent current;
    static volatile bool pause;
    static int nextInquiryId = 1;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : BCMConst.MDM_BACK_END_SERVER_PORT;
        CryptorHelper.RSA_Init(1024, out privateKey, out publicKey);
        // This listens on loopback only, so agents on other machines cannot connect, unlike a
        // back-end server that other machines reach over the network.
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("server listening on 127.0.0.1:" + port);
        new Thread(AcceptLoop) { IsBackground = true }.Start(listener);
        new Thread(UdpListen) { IsBackground = true }.Start();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Command(line.Trim());
            }
            catch (Exception ex)
            {
                Console.WriteLine("command failed: " + ex.Message);
            }
        }
    }

    static void AcceptLoop(object listener)
    {
        while (true)
        {
            TcpClient client = ((TcpListener)listener).AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        Agent agent = new Agent { Client = client, Stream = client.GetStream() };
        List<byte> buffer = new List<byte>();
        byte[] chunk = new byte[65536];
        try
        {
            int read;
            while ((read = agent.Stream.Read(chunk, 0, chunk.Length)) > 0)
            {
                buffer.AddRange(chunk.Take(read));
                while (buffer.Count >= 8)
                {
                    int msgId = buffer[2] + buffer[3] * 256;
                    int size = BitConverter.ToInt32(buffer.ToArray(), 4);
                    if (buffer.Count < 8 + size) break;
                    byte[] payload = buffer.Skip(8).Take(size).ToArray();
                    buffer.RemoveRange(0, 8 + size);
                    if (!Handle(agent, msgId, payload))
                    {
                        client.Close();
                        return;
                    }
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
        {
        }
        if (current == agent) current = null;
        client.Close();
    }

    static string Encrypt(string key, string text)
    {
        StringBuilder result = new StringBuilder(4096);
        CryptorHelper.RSA_Encrypt(key, text, result);
        return result.ToString();
    }

    static string Decrypt(string hex)
    {
        StringBuilder result = new StringBuilder(4096);
        CryptorHelper.RSA_Decrypt(privateKey, hex, result);
        return result.ToString();
    }

    static string Decipher(Agent agent, byte[] data)
    {
        if (agent.CryptoKey == null || data.Length == 0) return Encoding.UTF8.GetString(data);
        byte[] plain = null;
        CryptorHelper.MakeDecryptData(CHACHA12, agent.CryptoKey, data, ref plain);
        return Encoding.UTF8.GetString(plain);
    }

    static byte[] Encipher(Agent agent, string text)
    {
        byte[] data = null;
        CryptorHelper.MakeEncryptString(CHACHA12, agent.CryptoKey, text, ref data);
        return data;
    }

    static string RandomHex(int bytes)
    {
        byte[] data = new byte[bytes];
        random.NextBytes(data);
        return BitConverter.ToString(data).Replace("-", "");
    }

    /// <summary>Returns false when the connection is to be closed.</summary>
    static bool Handle(Agent agent, int msgId, byte[] payload)
    {
        string name = BCMConst.GetConstNameByValue(msgId);
        JsonHelper json = new JsonHelper();
        if (msgId == BCMConst.XPM_REQUEST_REGISTER_READY || msgId == BCMConst.XPM_REQUEST_CONNECTION_READY)
        {
            json.parse(payload);
            agent.AgentKey = json.getValue("public_key");
            agent.Nonce = random.Next(100000, 999999).ToString();
            Console.WriteLine("<< " + name);
            JsonHelper reply = new JsonHelper();
            reply.addKeyValue("public_key", publicKey);
            reply.addKeyValue("nonce", Encrypt(agent.AgentKey, agent.Nonce));
            agent.SendJson(msgId + 1, reply);
            return true;
        }
        if (msgId == BCMConst.XPM_REQUEST_REGISTER || msgId == BCMConst.XPM_REQUEST_REGISTER_WAIT)
        {
            json.parse(payload);
            string[] serialNonce = Decrypt(json.getValue("serial_number")).Split(':');
            Console.WriteLine("<< " + name + " " + string.Join(":", serialNonce));
            if (msgId == BCMConst.XPM_REQUEST_REGISTER_WAIT)
                Console.WriteLine("   register_wait: " + Decrypt(json.getValue("register_wait")));
            if (serialNonce.Length < 3 || serialNonce[1] != agent.Nonce)
            {
                Console.WriteLine("   wrong serial:nonce:vendor, closing");
                return false;
            }
            string authKey = RandomHex(16);
            lock (authKeys) authKeys[serialNonce[0]] = authKey;
            JsonHelper reply = new JsonHelper();
            reply.addKeyValue("auth_key", Encrypt(agent.AgentKey, authKey));
            agent.SendJson(BCMConst.XPM_RESPONSE_REGISTER, reply);
            Console.WriteLine("   auth key " + authKey + " issued to " + serialNonce[0] + ", closing");
            return false;
        }
        if (msgId == BCMConst.MDM_REQUEST_CONNECTION)
        {
            json.parse(payload);
            string[] connectKey = Decrypt(json.getValue("connect_key")).Split(':');
            Console.WriteLine("<< " + name + " " + string.Join(":", connectKey));
            string issued = null;
            lock (authKeys) if (connectKey.Length >= 4) authKeys.TryGetValue(connectKey[1], out issued);
            if (issued == null || issued != connectKey[0] || connectKey[2] != agent.Nonce)
            {
                Console.WriteLine("   unknown auth key or wrong nonce, closing");
                return false;
            }
            agent.Serial = connectKey[1];
            if (pause)
            {
                pause = false;
                Console.WriteLine(">> XPM_SEND_PAUSE");
                agent.Send(BCMConst.XPM_SEND_PAUSE, new byte[0]);
                return true;
            }
            JsonHelper reply = new JsonHelper();
            reply.addKeyValue("algorithm_list", Encrypt(agent.AgentKey, CHACHA12));
            agent.SendJson(BCMConst.MDM_RESPONSE_CONNECTION_CRYPTO_LIST, reply);
            return true;
        }
        if (msgId == BCMConst.MDM_REQUEST_CONNECTION_CRYPTO_KEY)
        {
            json.parse(payload);
            Console.WriteLine("<< " + name + " " + Decrypt(json.getValue("algorithm_list")));
            string key = RandomHex(32);
            JsonHelper reply = new JsonHelper();
            reply.addKeyValue("name", Encrypt(agent.AgentKey, CHACHA12));
            reply.addKeyValue("key", Encrypt(agent.AgentKey, key));
            agent.SendJson(BCMConst.MDM_RESPONSE_CONNECTION_CRYPTO_KEY, reply);
            agent.CryptoKey = key;
            agent.LoggedIn = true;
            current = agent;
            Console.WriteLine("   " + agent.Serial + " logged in");
            return true;
        }
        PrintReply(agent, msgId, name, payload);
        return true;
    }

    static void PrintReply(Agent agent, int msgId, string name, byte[] payload)
    {
        if (msgId == BCMConst.SLCS_RESPONSE_PINFORMATION_ALL || msgId == BCMConst.POS_RESPONSE_PINFORMATION_ALL)
        {
            Console.WriteLine("<< " + name);
            for (int pos = 0; pos + 4 <= payload.Length;)
            {
                int size = BitConverter.ToInt32(payload, pos);
                Console.WriteLine("   " + Decipher(agent, payload.Skip(pos + 4).Take(size).ToArray()));
                pos += 4 + size;
            }
        }
        else if (msgId == BCMConst.XPM_RESPONSE_SCHEDULE_REGISTER || msgId == BCMConst.XPM_RESPONSE_PRINTER_RESTART)
        {
            Console.WriteLine("<< " + name + " record " + BitConverter.ToUInt64(payload, 0) + " schedule " + BitConverter.ToUInt64(payload, 8));
        }
        else if (msgId == BCMConst.XPM_RESPONSE_SCHEDULE_START)
        {
            Console.WriteLine("<< " + name + " record " + BitConverter.ToUInt64(payload, 4) + " schedule " + BitConverter.ToUInt64(payload, 12)
                + " " + Decipher(agent, payload.Skip(24).ToArray()));
        }
        else
        {
            Console.WriteLine("<< " + name + " " + Decipher(agent, payload));
        }
    }

    static byte[] WithInquiryId(int inquiryId, byte[] data)
    {
        return BitConverter.GetBytes(inquiryId).Concat(data).ToArray();
    }

    static void Command(string line)
    {
        if (line == "") return;
        string[] parts = line.Split(new[] { ' ' }, 2);
        if (parts[0] == "pause") { pause = true; Console.WriteLine("the next 2010 is answered with 2020"); return; }
        if (parts[0] == "find") { SendUdp(Encoding.ASCII.GetBytes("__[BMM]__[SVR_FND]")); return; }
        if (parts[0] == "set") { SendUdp(SetRequest(parts[1].Trim())); return; }

        int msgId = int.Parse(parts[0]);
        string argument = parts.Length > 1 ? parts[1] : "";
        Agent agent = current;
        if (agent == null) { Console.WriteLine("no agent logged in"); return; }
        int inquiryId = Interlocked.Increment(ref nextInquiryId);
        string name = BCMConst.GetConstNameByValue(msgId);

        if (msgId == BCMConst.MDM_REQUEST_ALIVE_CHECK)
        {
            agent.Send(msgId, new byte[0]);
        }
        else if ((msgId >= 3000 && msgId <= 3099) || (msgId >= 5000 && msgId <= 5099))
        {
            agent.Send(msgId, BitConverter.GetBytes(inquiryId));
        }
        else if (msgId == BCMConst.XPM_SEND_CONFIGURATION || msgId == BCMConst.XPM_SEND_LAN || msgId == BCMConst.XPM_SEND_WIRELESS_LAN
            || (msgId >= 4000 && msgId <= 4014))
        {
            string[] args = argument.Trim().Split(' ');
            byte[] data = File.ReadAllBytes(args[0]);
            int sum = data.Sum(b => (int)b) % 256;
            // "badcrc" after the file name sends a wrong checksum byte.
            byte checksum = (byte)(256 - sum + (args.Length > 1 && args[1] == "badcrc" ? 1 : 0));
            agent.Send(msgId, WithInquiryId(inquiryId, data.Concat(new[] { checksum }).ToArray()));
        }
        else if (msgId >= BCMConst.XPM_SEND_JSON_CONFIGURATION && msgId <= BCMConst.XPM_SEND_JSON_BGT_CUSTOM_INIT)
        {
            JsonHelper json = new JsonHelper();
            json.parse(argument == "" ? "{}" : argument);
            json.addKeyValue("bes_inquiry_id", inquiryId);
            agent.Send(msgId, Encipher(agent, json.makeJsonString()));
        }
        else if (msgId == BCMConst.XPM_SCHEDULE_REGISTER || msgId == BCMConst.XPM_SCHEDULE_START)
        {
            string[] args = argument.Split(new[] { ' ' }, 3);
            byte[] keys = BitConverter.GetBytes(ulong.Parse(args[0])).Concat(BitConverter.GetBytes(ulong.Parse(args[1]))).ToArray();
            if (msgId == BCMConst.XPM_SCHEDULE_REGISTER)
            {
                agent.Send(msgId, keys);
            }
            else
            {
                byte[] list = Encipher(agent, args.Length > 2 ? args[2] : "{\"schedule_list\":[]}");
                agent.Send(msgId, BitConverter.GetBytes(8).Concat(keys).Concat(BitConverter.GetBytes(list.Length)).Concat(list).ToArray());
            }
        }
        else
        {
            Console.WriteLine("unknown command");
            return;
        }
        Console.WriteLine(">> " + name + " inquiry " + inquiryId);
    }

    /// <summary>
    /// SVR_SET as UdpEmulator reads it: the tag, one byte, then 6 MAC, 4 server IP, 2 port (big
    /// endian), 4 more and 1 more, the serial and a 0 byte.
    /// </summary>
    static byte[] SetRequest(string serial)
    {
        List<byte> data = new List<byte>(Encoding.ASCII.GetBytes("__[BMM]__[SVR_SET]"));
        data.Add(0x00);
        data.AddRange(new byte[] { 0, 0x11, 0x22, 0x33, 0x44, 0x55 });
        data.AddRange(new byte[] { 127, 0, 0, 1 });
        data.AddRange(new byte[] { 0x27, 0x6A });
        data.AddRange(new byte[5]);
        data.AddRange(Encoding.ASCII.GetBytes(serial));
        data.Add(0x00);
        return data.ToArray();
    }

    static void SendUdp(byte[] data)
    {
        using (UdpClient udp = new UdpClient())
        {
            udp.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 43337));
        }
        Console.WriteLine(">> " + Encoding.ASCII.GetString(data, 0, 18));
    }

    static void UdpListen()
    {
        UdpClient udp = new UdpClient();
        udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        udp.Client.Bind(new IPEndPoint(IPAddress.Any, 49000));
        while (true)
        {
            IPEndPoint from = null;
            byte[] data = udp.Receive(ref from);
            if (data.Length < 18) continue;
            string tag = Encoding.ASCII.GetString(data, 0, 18);
            if (tag == "__[BMM]__[PRT_RSP]")
            {
                // Text fields each start with 0x5F and end with 0: model, serial, firmware, vendor.
                List<string> fields = new List<string>();
                for (int i = 34; i < data.Length; i++)
                {
                    if (data[i] != 0x5F) continue;
                    int end = Array.IndexOf(data, (byte)0, i + 1);
                    if (end < 0) break;
                    fields.Add(Encoding.ASCII.GetString(data, i + 1, end - i - 1));
                    i = end;
                }
                Console.WriteLine("<< PRT_RSP model " + fields.ElementAtOrDefault(0) + " serial " + fields.ElementAtOrDefault(1) + " firmware " + fields.ElementAtOrDefault(2));
            }
            else
            {
                Console.WriteLine("<< " + tag);
            }
        }
    }
}
