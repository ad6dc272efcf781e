/*
 * Gathers local network details: the host's IPv4 addresses from its DNS entry, whether a string
 * parses as an IP address, and a MAC address from an up Ethernet interface, else an up Wi-Fi one.
 * GetMacAddressFast keeps the found MAC in a static field behind a lock, and ResetMacCache clears
 * it so the next call searches again.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CalnoTia
{
    public class NetHelper
    {

        // network IP address search
        public static string[] GetLocalIPAddress()
        {
            // Sized to every address, IPv6 included, then cut to the IPv4 ones found.
            var host = Dns.GetHostEntry(Dns.GetHostName());

            string[] info = new string[host.AddressList.Length];
            // Counts the IPv4 addresses found and is also the next free slot in info.
            int count = 0;

            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    info[count++] = ip.ToString();
                }
            }

            // With no IPv4 address the method throws rather than return an empty array.
            if (count > 0)
            {
                Array.Resize(ref info, count);
                return info; 
            }

            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        public static bool TryIpParse(string ipString)
        {
            // Only success matters, so the parsed value is discarded; an unparsable string yields
            // false.
            return IPAddress.TryParse(ipString, out IPAddress _);
        }

        public static string GetMacAddress() // fallback (ethernet)
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet &&
                    nic.OperationalStatus == OperationalStatus.Up)
                {
                    return nic.GetPhysicalAddress().ToString();
                }
            }

            // Reached only when no Ethernet interface is up; null means neither type was found.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 &&
                    nic.OperationalStatus == OperationalStatus.Up)
                {
                    return nic.GetPhysicalAddress().ToString();
                }
            }

            return null;
        }

        private static string _cachedMac = null;
        private static object _lock = new object();

        public static string GetMacAddressFast()
        {
            // Fast path without the lock; a null from an earlier search fails this test, so it is
            // searched for again on each call.
            if (!string.IsNullOrEmpty(_cachedMac))
                return _cachedMac;

            lock (_lock)
            {
                // Checked again under the lock so a thread that waited does not repeat a search
                // another thread just finished.
                if (!string.IsNullOrEmpty(_cachedMac))
                    return _cachedMac;

                // Enumerated once and shared by the Ethernet and Wi-Fi searches.
                var nics = NetworkInterface.GetAllNetworkInterfaces();

                var mac = FindMac(nics, NetworkInterfaceType.Ethernet);
                if (!string.IsNullOrEmpty(mac))
                {
                    _cachedMac = mac;
                    return _cachedMac;
                }

                mac = FindMac(nics, NetworkInterfaceType.Wireless80211);
                _cachedMac = mac; // null이면 null로 캐시 (원하면 null도 저장)
                return _cachedMac;
            }
        }

        private static string FindMac(NetworkInterface[] nics, NetworkInterfaceType type)
        {
            foreach (var nic in nics)
            {
                if (nic.NetworkInterfaceType != type) continue;
                if (nic.OperationalStatus != OperationalStatus.Up) continue;

                // Skips interfaces with no address and returns the first non-empty one in
                // enumeration order.
                var pa = nic.GetPhysicalAddress();
                if (pa == null) continue;

                var mac = pa.ToString();
                if (!string.IsNullOrEmpty(mac))
                    return mac;
            }
            return null;
        }

        // 필요하면 재시작/갱신 이벤트에서 호출
        public static void ResetMacCache()
        {
            // Cleared without the lock; the next GetMacAddressFast call enumerates interfaces
            // again.
            _cachedMac = null;
        }


    }
}
