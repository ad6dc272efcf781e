using System;
using System.Net.Sockets;

namespace CalnoTia {
    /// <summary>
    /// Carries the TcpClient of a session that was connected, accepted or closed.
    /// </summary>
    public class SessionEventArgs : EventArgs {
        public TcpClient Session;
        public bool Connected;

        public SessionEventArgs(TcpClient session) {
            Session = session;
            Connected = session != null && session.Connected;
        }

        public SessionEventArgs(TcpClient session, bool connected) {
            Session = session;
            Connected = connected;
        }
    }
}
