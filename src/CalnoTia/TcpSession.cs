/*
 * Wraps a connected TcpClient for use from several threads. A background thread blocks on reads
 * and hands each chunk to subscribers, send can be called from any thread, and close stops the
 * loop. The closed flag is volatile because close runs on a caller's thread while the receive
 * thread reads it.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace CalnoTia {
    /// <summary>
    /// One connected TCP session. runReceive starts a thread that raises DataReceived for every
    /// read, and SessionClosed when the peer closes or the socket fails, but not after close().
    /// </summary>
    public class TcpSession {
        public event EventHandler<SessionEventArgs> SessionClosed;
        public event EventHandler<DataReceiveEventArgs> DataReceived;

        private TcpClient session;
        private Socket socket;
        private Thread receiveThread;
        private volatile bool closed = false;

        public TcpSession(TcpClient session) {
            this.session = session;
            this.socket = session.Client;
        }

        /// <summary>
        /// Call this after subscribing to the events. Each call starts another thread reading the
        /// same socket.
        /// </summary>
        public void runReceive() {
            receiveThread = new Thread(new ThreadStart(receive));
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }

        private void receive() {
            byte[] buffer = new byte[8192];
            while (!closed) {
                int read;
                try {
                    read = socket.Receive(buffer);
                } catch (SocketException e) {
                    // A receive timeout set on the client only means no data yet.
                    if (e.SocketErrorCode == SocketError.TimedOut || e.SocketErrorCode == SocketError.WouldBlock)
                        continue;
                    // Any other socket error ends the loop.
                    break;
                } catch (ObjectDisposedException) {
                    break;
                }
                // Receive returns 0 when the peer has shut down its side, and that also ends the
                // loop.
                if (read <= 0)
                    break;
                // The copy is needed because buffer is reused by the next read. Handlers run on
                // this thread, so a slow handler delays reading.
                byte[] data = new byte[read];
                Array.Copy(buffer, data, read);
                if (DataReceived != null)
                    DataReceived(this, new DataReceiveEventArgs(data));
            }
            if (!closed && SessionClosed != null)
                SessionClosed(this, new SessionEventArgs(session, false));
        }

        public int send(byte[] buffer) {
            try {
                // The lock makes concurrent callers send one after another. A failed or closed
                // socket gives 0 instead of an exception.
                lock (this) {
                    return socket.Send(buffer);
                }
            } catch (SocketException) {
                return 0;
            } catch (ObjectDisposedException) {
                return 0;
            }
        }

        public void close() {
            // The flag is set before the socket is torn down, so the receive thread's failing
            // Receive skips SessionClosed. Errors from Shutdown, such as on a socket that is no
            // longer connected, are ignored.
            closed = true;
            try {
                socket.Shutdown(SocketShutdown.Both);
            } catch (Exception) {
            }
            session.Close();
        }
    }
}
