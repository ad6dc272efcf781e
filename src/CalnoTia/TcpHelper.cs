/*
 * Wraps one outbound TCP client connection. init creates the TcpClient, optionally bound to a
 * local address. A connect overload then opens it with a one-second limit, stores the socket and
 * stream, and raises SessionConnected. send and receive work directly on the stored socket, and
 * disconnect closes it. init must run before connect, and connect must succeed before send or
 * receive, because socket is only set there.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace CalnoTia {
    public class TcpHelper {
        private EventHandler<SessionEventArgs> connectedHandlers;
        public event EventHandler<SessionEventArgs> SessionConnected {
            add {
                lock (this) {
                    connectedHandlers += value;
                }
            }
            remove {
                lock (this) {
                    connectedHandlers -= value;
                }
            }
        }

        private EventHandler<SessionEventArgs> closedHandlers;
        public event EventHandler<SessionEventArgs> SessionClosed {
            add {
                lock (this) {
                    closedHandlers += value;
                }
            }
            remove {
                lock (this) {
                    closedHandlers -= value;
                }
            }
        }

        private Socket socket;
        private NetworkStream stream;
        private TcpClient session;

        public TcpHelper () {
        }

        public void init() {
            session = new TcpClient();
            session.ExclusiveAddressUse = false;
        }

        public void init(string localIP, int port) {
            IPEndPoint localEP = new IPEndPoint(IPAddress.Parse(localIP), port);
            // The TcpClient is bound to localEP here, before any connect. An invalid localIP makes
            // IPAddress.Parse throw out of init.
            session = new TcpClient(localEP);
            session.ExclusiveAddressUse = false;
        }

        public bool connect(string host, int port) {
            if (host == "")
                return false;
            try {
                session.SendTimeout = 1000;
                session.ReceiveTimeout = 1000;
                try {
                    IAsyncResult ar = session.BeginConnect(host, port, null, null);
                    // WaitOne limits the connect attempt to 1000 ms. On timeout the session is
                    // closed and false is returned. A closed TcpClient cannot be reused, so init
                    // must run again before the next connect.
                    bool success = ar.AsyncWaitHandle.WaitOne(1000, true);
                    if (success) {
                        session.EndConnect(ar);
                        socket = session.Client;
                        stream = session.GetStream();
                        if(connectedHandlers != null) connectedHandlers(this, new SessionEventArgs(session, session.Connected));
                    }
                    else {
                        session.Close();
                        return false;
                    }
                } catch (ThreadInterruptedException) {
                    // If the wait is interrupted, a session whose socket does not look alive is
                    // disconnected with reuse allowed. One that is still connected is set up as if
                    // the wait had succeeded, and the result is session.Connected in either case.
                    if (!checkAliveSession()) session.Client.Disconnect(true);
                    if (session.Connected) {
                        socket = session.Client;
                        stream = session.GetStream();
                        if(connectedHandlers != null) connectedHandlers(this, new SessionEventArgs(session, session.Connected));
                    }
                }
                return session.Connected;
            } catch (SocketException) {
                return false;
            } catch (InvalidOperationException ex) {
                Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
                return false;
            } catch (ThreadAbortException) {
                return false;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Unlike the host overload, a timeout here is raised as SocketException(10060), the
        /// SocketError.TimedOut code, and caught below as false. Only SocketException and
        /// InvalidOperationException are caught, so others, such as the ArgumentNullException for a
        /// null remoteIP, propagate.
        /// </summary>
        public bool connect(IPAddress remoteIP, int port) {
            try {
                session.SendTimeout = 1000;
                session.ReceiveTimeout = 1000;

                try {
                    IAsyncResult ar = session.BeginConnect(remoteIP, port, null, null);

                    bool success = ar.AsyncWaitHandle.WaitOne(1000, true);
                    if (success) {
                        session.EndConnect(ar);
                        socket = session.Client;
                        stream = session.GetStream();
                        if (connectedHandlers != null) connectedHandlers(this, new SessionEventArgs(session, session.Connected));
                    }
                    else {
                        session.Close();
                        throw new SocketException(10060);
                    }

                } catch (ThreadInterruptedException) {
                    if (!checkAliveSession()) session.Client.Disconnect(true);
                    // After an interrupted wait, a session that is not connected is retried with a
                    // blocking Connect. That call throws SocketException on failure instead of
                    // returning.
                    if (!session.Connected) {
                        session.Connect(remoteIP, port);
                        if (session.Connected) {
                            socket = session.Client;
                            stream = session.GetStream();
                            if (connectedHandlers != null) connectedHandlers(this, new SessionEventArgs(session, session.Connected));
                        }
                    }
                    else {
                        socket = session.Client;
                        stream = session.GetStream();
                        if (connectedHandlers != null) connectedHandlers(this, new SessionEventArgs(session, session.Connected));
                    }
                }
                return true;
            } catch (System.Net.Sockets.SocketException) {
                return false;
            } catch (InvalidOperationException) {
                return false;
            }
        }

        /// <summary>
        /// The socket is closed first when connect has set it. session must already exist, so init
        /// has to have run.
        /// </summary>
        public void disconnect() {
            if (socket != null)
                socket.Close();
            session.Close();
        }

        /// <summary>
        /// Returns the byte count Socket.Send reports, or 0 when Send throws SocketException or
        /// ArgumentException.
        /// </summary>
        public int send(byte[] buffer) {
            int retval = 0;
            try {
                retval = socket.Send(buffer);
            } catch (System.Net.Sockets.SocketException) {
            } catch (ArgumentException) {
            }

            return retval;
        }

        /// <summary>
        /// Returns null, not an empty array, when no bytes are waiting or a SocketException occurs.
        /// Otherwise the array is sized from Available and filled without waiting for more: 10
        /// waiting bytes give a 10-byte array.
        /// </summary>
        public byte[] receive() {
            byte[] retval = null;

            try {
                if (socket.Available > 0) {
                    retval = new byte[socket.Available];
                    socket.Receive(retval);
                }
            } catch (System.Net.Sockets.SocketException) {
            }

            return retval;
        }

        private bool checkAliveSession() {
            try {
                if (socket == null) return false;
                
                // Poll with SelectRead is true when data is waiting or the peer has closed. A peek
                // that returns 0 bytes means the peer closed, and the peek leaves any real data
                // queued for receive.
                if (socket.Poll(0, SelectMode.SelectRead)) {
                    byte[] buff = new byte[1];
                    if (socket.Receive(buff, SocketFlags.Peek) == 0) {
                        return false;
                    }
                }
            } catch (System.ObjectDisposedException) {
                return false;
            } catch (Exception) {
                return false;
            }

            return true;
        }
    }
}
