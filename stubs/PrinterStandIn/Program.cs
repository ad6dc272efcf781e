// Stand-in for a network printer (a device that can't be had here). It listens on a loopback
// TCP port and answers the printer commands that BelvaTra sends through the port library:
//   1F 'W' 'X' <info type> '{' <inquiry id> '}'  -> one flat JSON object for that info type
//   1F 'W' 'X' F0..F8 <json>                       -> 1F 'W' 'X' <same byte> {"bes_inquiry_id":..,"setting":"completed"}
//   10 04 n                                        -> one real-time status byte
// Everything else (print jobs, settings, files, firmware) is taken and reported on stdout.
// Usage: PrinterStandIn.exe <port> <model> <serial> <emulation 30|50> [--status "<status>"]
// A line "status <text>" on stdin changes the status it reports (e.g. "status cover open").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelvaTra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

static class PrinterStandIn
{
    static string model, serial, emulation;
    static volatile string status = "normal";

    static void Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("usage: PrinterStandIn.exe <port> <model> <serial> <emulation 30|50> [--status <status>]");
            return;
        }
        int port = int.Parse(args[0]);
        model = args[1];
        serial = args[2];
        emulation = args[3];
        if (args.Length > 5 && args[4] == "--status") status = args[5];

        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("printer " + model + " " + serial + " listening on 127.0.0.1:" + port);
        new Thread(ReadCommands) { IsBackground = true }.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void ReadCommands()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.StartsWith("status "))
            {
                status = line.Substring(7).Trim();
                Console.WriteLine("status is now '" + status + "'");
            }
        }
    }

    static void Serve(TcpClient client)
    {
        Console.WriteLine("connected");
        NetworkStream stream = client.GetStream();
        byte[] buffer = new byte[65536];
        try
        {
            int read;
            // Each Read is taken as one whole command. TCP keeps no message boundaries, so a
            // command split over two reads, or two commands arriving in one read, is not matched
            // the way a printer parsing its byte stream would match it.
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                byte[] reply = Answer(buffer.Take(read).ToArray());
                if (reply == null) continue;
                // A printer takes a moment to answer; the agent's write marks its port busy until
                // the write call returns.
                Thread.Sleep(20);
                stream.Write(reply, 0, reply.Length);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("connection error: " + ex.Message);
        }
        client.Close();
        Console.WriteLine("disconnected");
    }

    static byte[] Answer(byte[] data)
    {
        bool xpm = data.Length > 4 && data[0] == 0x1F && data[1] == 'W' && data[2] == 'X';
        if (xpm && data[3] >= 0xF0 && data[3] <= 0xF8)
        {
            string json = Encoding.UTF8.GetString(data, 4, data.Length - 4).TrimEnd('\0');
            Console.WriteLine(string.Format("json setting {0:X2}: {1}", data[3], json));
            JObject request = JObject.Parse(json);
            JObject result = new JObject { ["bes_inquiry_id"] = request["bes_inquiry_id"], ["setting"] = "completed" };
            return new byte[] { 0x1F, (byte)'W', (byte)'X', data[3] }.Concat(Bytes(result)).ToArray();
        }
        if (xpm && data[4] == '{' && Enum.IsDefined(typeof(PRINTER_XPM_INFO), (int)data[3]))
        {
            PRINTER_XPM_INFO infoType = (PRINTER_XPM_INFO)data[3];
            int end = Array.IndexOf(data, (byte)'}', 5);
            string id = Encoding.ASCII.GetString(data, 5, end - 5);
            Console.WriteLine("inquiry " + infoType + " id " + id);
            return Bytes(Info(infoType, int.Parse(id)));
        }
        // The byte n is only logged, and the reply depends on the status text alone. A printer
        // that implements this real-time status command uses n to choose which status byte it
        // returns.
        if (data.Length == 3 && data[0] == 0x10 && data[1] == 0x04)
        {
            Console.WriteLine("real-time status " + data[2]);
            return new byte[] { (byte)(status == "normal" ? 0x12 : 0x16) };
        }
        Console.WriteLine(string.Format("received {0} bytes: {1}", data.Length,
            BitConverter.ToString(data.Take(16).ToArray()).Replace("-", " ")));
        return null;
    }

    static byte[] Bytes(JObject json)
    {
        return Encoding.UTF8.GetBytes(json.ToString(Formatting.None) + "\0");
    }

    /// <summary>One flat JSON object with the keys the agent reads for each info type.</summary>
    static JObject Info(PRINTER_XPM_INFO infoType, int inquiryId)
    {
        JObject json = new JObject { ["bes_inquiry_id"] = inquiryId };
        switch (infoType)
        {
            case PRINTER_XPM_INFO.GET_PRINTER_INFO:
                json["model_name"] = model;
                json["serial_number"] = serial;
                json["product_number"] = "PN-" + serial;
                json["fw_version"] = "V" + emulation + ".01 STANDIN";
                json["emulation"] = emulation;
                json["printer_type"] = emulation;
                json["battery_type"] = "0";
                break;
            case PRINTER_XPM_INFO.GET_STATUS_BATTERY:
                json["printer_status"] = status;
                json["battery_level"] = "100";
                break;
            case PRINTER_XPM_INFO.GET_STATISTICS:
                Fill(json, "memory_used", "motor_usage", "tph_usage", "cutter_usage", "tph_percentage", "cutter_percentage");
                break;
            case PRINTER_XPM_INFO.GET_BASE_SETTING:
                Fill(json, "darkness", "speed", "cutting", "buzzer_after_cut", "buzzer_count");
                json["support_interface"] = "127";
                break;
            case PRINTER_XPM_INFO.GET_ETHERNET_SETTING:
            case PRINTER_XPM_INFO.GET_WLAN_SETTING:
                json["network_type"] = infoType == PRINTER_XPM_INFO.GET_WLAN_SETTING ? "wlan" : "ethernet";
                json["mac"] = "00:11:22:33:44:55";
                json["dhcp"] = "off";
                json["ip"] = "127.0.0.1";
                json["subnet"] = "255.0.0.0";
                json["gateway"] = "127.0.0.1";
                json["port_number"] = "9100";
                break;
            case PRINTER_XPM_INFO.GET_BLUETOOTH_SETTING:
                Fill(json, "bt_usage", "bt_fw_version", "bt_mac", "bt_enable", "bt_name");
                break;
            case PRINTER_XPM_INFO.GET_SERIAL_SETTING:
                Fill(json, "ser_set_mode", "ser_baudrate", "ser_databits", "ser_stopbits", "ser_parity", "ser_flowcontrol");
                break;
            case PRINTER_XPM_INFO.GET_POWER_SETTING:
                Fill(json, "power_save", "power_save_time", "power_off", "power_off_time");
                break;
            case PRINTER_XPM_INFO.GET_TEMPLATE_LIST:
                json["template0"] = "SAMPLE";
                break;
            case PRINTER_XPM_INFO.GET_SNMP:
                Fill(json, "snmp", "snmp_read_key", "snmp_trap_enable", "snmp_v3_support");
                break;
            case PRINTER_XPM_INFO.GET_SMART_BATTERY:
                Fill(json, "battery_sn", "battery_temp", "battery_level", "battery_voltage", "battery_status");
                break;
            case PRINTER_XPM_INFO.GET_NVIMAGE:
                Fill(json, "nv_list", "nv_memory");
                break;
            case PRINTER_XPM_INFO.GET_DIP_SWITCH:
                json["1-1"] = "on";
                json["1-2"] = "off";
                break;
            default:
                Fill(json, "value");
                break;
        }
        return json;
    }

    static void Fill(JObject json, params string[] keys)
    {
        foreach (string key in keys) json[key] = "0";
    }
}
