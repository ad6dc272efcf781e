/*
 * Listens for TCP connections on a port and hands each accepted client to SessionAccepted
 * subscribers. A start overload builds the endpoint and the listener and passes listen to the
 * inherited runThread. listen starts the listener and checks for pending connections between short
 * sleeps until the inherited terminated flag is set, then stops the listener. stop calls the
 * inherited stopThread to end that loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CalnoTia
{
    public class ServerSocket : BCThread {

        private EventHandler<SessionEventArgs> acceptedHandlers;

        /// <summary>
        /// Adding and removing handlers under lock(this) keeps concurrent subscriptions from losing
        /// a handler. listen copies the field into a local before calling it.
        /// </summary>
        public event EventHandler<SessionEventArgs> SessionAccepted {
            add {
                lock (this) {
                    acceptedHandlers += value;
                }
            }
            remove {
                lock (this) {
                    acceptedHandlers -= value;
                }
            }
        }

        private int portNumber;
        private IPEndPoint localAddr;
        private TcpListener listener;

        public ServerSocket () { }

        //for listner mode
        public bool start(int port) {
            try {
                portNumber = port;
                localAddr = new IPEndPoint(IPAddress.Any, portNumber);
                listener = new TcpListener(localAddr);
                // Binding happens only when listen calls listener.Start, so true here means the
                // endpoint and listener were built, not that the port is free.
                runThread(new ThreadStart(listen));

                return true;
            } catch (Exception) {
                return false;
            }
        }

        public bool start(string ipAddr, int port) {
            try {
                portNumber = port;
                // A malformed or null ipAddr makes IPAddress.Parse throw, and the catch returns
                // false.
                localAddr = new IPEndPoint(IPAddress.Parse(ipAddr), portNumber);
                listener = new TcpListener(localAddr);
                runThread(new ThreadStart(listen));

                return true;
            } catch (Exception) {
                return false;
            }
        }

        public void stop() {
            stopThread();
        }

        private void listen() {
            listener.Start();
            while (!terminated) {
                // Polling Pending instead of blocking in AcceptTcpClient lets the loop check
                // terminated between accepts.
                if (listener.Pending()) {
                    TcpClient client = listener.AcceptTcpClient();
                    // Subscribers run on this listener thread, so a slow handler delays the next
                    // accept. With none, the client is closed.
                    EventHandler<SessionEventArgs> handler = acceptedHandlers;
                    if (handler != null)
                        handler(this, new SessionEventArgs(client));
                    else
                        client.Close();
                }
                Sleep(5);
            }

            listener.Stop();
        }
    }
}
