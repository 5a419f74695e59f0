/*
 * A minimal SMTP server for tests. It listens on a loopback port chosen by the system and serves
 * one connection at a time on a background thread. Every command is answered "250 OK", except
 * DATA, which collects lines up to a lone "." into Messages, and QUIT, which ends the connection.
 * Dispose stops the listener, which makes the blocked accept throw and ends the thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// An SMTP server on this machine's loopback that accepts every message and keeps its text.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reports once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Messages = new List<string>();

        public SmtpSink()
        {
            listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // The next client is accepted only after this one sends QUIT or disconnects.
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        writer.WriteLine("220 localhost SMTP sink");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // EHLO, MAIL FROM and RCPT TO all fall through to the plain "250 OK"
                            // branch.
                            string verb = line.Split(' ')[0].ToUpperInvariant();
                            if (verb == "DATA")
                            {
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                StringBuilder body = new StringBuilder();
                                while ((line = reader.ReadLine()) != null && line != ".")
                                {
                                    // AppendLine uses the environment's newline, which is why
                                    // Mime.Text normalizes CRLF before splitting.
                                    body.AppendLine(line);
                                }
                                // The lock guards against the test thread reading Messages while
                                // this thread adds to it.
                                lock (Messages)
                                {
                                    Messages.Add(body.ToString());
                                }
                                writer.WriteLine("250 OK");
                            }
                            else if (verb == "QUIT")
                            {
                                writer.WriteLine("221 Bye");
                                break;
                            }
                            else
                            {
                                writer.WriteLine("250 OK");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
