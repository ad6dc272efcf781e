/*
 * init must be called first. It binds one UdpClient to the local port on all interfaces and starts
 * a background thread that raises DataReceived with each datagram and its sender's address.
 * sendBroadcast sends on the same client to the configured broadcast address. close ends the
 * thread: closing the client aborts the pending Receive, and the loop then sees closed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CalnoTia {
    /// <summary>
    /// Receives datagrams on a local port and broadcasts replies. The broadcast address is read
    /// from the environment variable BELVATRA_BROADCAST, 255.255.255.255 when it is not set.
    /// </summary>
    public class UDPSocket {
        public event EventHandler<DataReceiveEventArgs> DataReceived;

        private UdpClient client;
        private Thread receiveThread;
        private volatile bool closed = false;
        private IPAddress broadcastAddress = IPAddress.Broadcast;

        public void init(int localPort, int remotePort) {
            string address = Environment.GetEnvironmentVariable("BELVATRA_BROADCAST");
            if (!string.IsNullOrEmpty(address))
                broadcastAddress = IPAddress.Parse(address);
            client = new UdpClient();
            // ReuseAddress is set before Bind so that other sockets on the machine can bind the
            // same port.
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(IPAddress.Any, localPort));
            client.EnableBroadcast = true;
            receiveThread = new Thread(new ThreadStart(receive));
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }

        private void receive() {
            while (!closed) {
                // A SocketException on one receive is swallowed and the loop waits for the next
                // datagram. Only disposal, or closed being set, ends the thread.
                try {
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = client.Receive(ref remote);
                    DataReceiveEventArgs e = new DataReceiveEventArgs(data);
                    e.remoteAddress = remote.Address.ToString();
                    if (DataReceived != null)
                        DataReceived(this, e);
                } catch (SocketException) {
                } catch (ObjectDisposedException) {
                    break;
                }
            }
        }

        public int sendBroadcast(byte[] buffer, int port) {
            return client.Send(buffer, buffer.Length, new IPEndPoint(broadcastAddress, port));
        }

        public void close() {
            closed = true;
            if (client != null)
                client.Close();
        }
    }
}
