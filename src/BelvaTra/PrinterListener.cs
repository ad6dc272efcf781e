/*
 * Accepts TCP clients on a local port and forwards every buffer any client sends as one
 * dataReceived event. It also broadcasts replies to all connected clients. Each accepted session
 * stays in a locked list until it reports closing or close is called.
 */
using System;
using System.Collections.Generic;
using CalnoTia;

namespace BelvaTra
{
    /// <summary>
    /// The local port print jobs arrive on. Every buffer a client sends is raised as dataReceived,
    /// and send writes the printer's answer back to the connected clients.
    /// </summary>
    public class PrinterListener
    {
        public event EventHandler<DataReceiveEventArgs> dataReceived;

        private ServerSocket server;
        private List<TcpSession> sessions = new List<TcpSession>();

        public bool start(int port)
        {
            server = new ServerSocket();
            // Subscribed before start, so a session accepted right away is still handled.
            server.SessionAccepted += server_SessionAccepted;
            return server.start(port);
        }

        void server_SessionAccepted(object sender, SessionEventArgs e)
        {
            TcpSession session = new TcpSession(e.Session);
            session.DataReceived += (s, args) =>
            {
                if (dataReceived != null)
                    dataReceived(this, args);
            };
            session.SessionClosed += (s, args) =>
            {
                lock (sessions) { sessions.Remove(session); }
            };
            // Listed before receiving begins, so a close raised by the receive loop finds it in
            // the list.
            lock (sessions) { sessions.Add(session); }
            session.runReceive();
        }

        public void send(byte[] buffer)
        {
            lock (sessions)
            {
                // Every listed client gets the same buffer; with no clients nothing is sent.
                foreach (TcpSession session in sessions)
                {
                    session.send(buffer);
                }
            }
        }

        public void close()
        {
            // server is null if start was never called.
            if (server != null)
            {
                server.stop();
            }
            lock (sessions)
            {
                foreach (TcpSession session in sessions)
                {
                    session.close();
                }
                sessions.Clear();
            }
        }
    }
}
