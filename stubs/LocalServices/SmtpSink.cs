// Stand-in for the SMTP server EMailService sends feedback to: an SMTP sink on 127.0.0.1 that keeps what it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LocalServices
{
    /// <summary>
    /// Accepts mail from System.Net.Mail.SmtpClient (EHLO/HELO, MAIL, RCPT, DATA, RSET, NOOP,
    /// QUIT) and keeps each message. It offers neither STARTTLS nor AUTH, so the sender must
    /// not ask for SSL (EMailService.SmtpSsl = false); credentials are then not sent.
    /// </summary>
    public class SmtpSink : LoopbackServer
    {
        public class Message
        {
            public string From;
            public List<string> To = new List<string>();
            /// <summary>The DATA section as received (dot-unstuffed).</summary>
            public string Raw;
            public string Subject;
            /// <summary>The body with its transfer encoding (quoted-printable or base64) undone.</summary>
            public string Body;
        }

        private readonly List<Message> messages = new List<Message>();
        private readonly List<TcpClient> open = new List<TcpClient>();

        /// <summary>The messages received so far, in order.</summary>
        public List<Message> Messages
        {
            get { lock (messages) return new List<Message>(messages); }
        }

        public override void Stop()
        {
            base.Stop();
            lock (open)
            {
                foreach (TcpClient client in open)
                    client.Close();
                open.Clear();
            }
        }

        protected override void Answer(TcpClient client)
        {
            // Each connection has its own thread: SmtpClient keeps its connection open after a
            // send, so the next sender must not wait behind it.
            new Thread(() => Session(client)) { IsBackground = true, Name = "SmtpSink session" }.Start();
        }

        private void Session(TcpClient client)
        {
            lock (open)
                open.Add(client);
            using (client)
            {
                try
                {
                    Converse(client.GetStream());
                }
                catch (IOException)
                {
                    // The client hung up.
                }
                catch (ObjectDisposedException)
                {
                    // The client hung up.
                }
                finally
                {
                    lock (open)
                        open.Remove(client);
                }
            }
        }

        private void Converse(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 127.0.0.1 SMTP sink ready");

            Message current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Commands are matched by their first four characters only, so a line such as
                // "MAILX" counts as MAIL and arguments go unchecked, where a real SMTP server
                // parses the command word and rejects bad syntax.
                string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                switch (verb)
                {
                    case "EHLO":
                    case "HELO":
                        current = null;
                        writer.WriteLine("250 127.0.0.1");
                        break;
                    case "MAIL":
                        current = new Message { From = Address(line) };
                        writer.WriteLine("250 OK");
                        break;
                    case "RCPT":
                        if (current == null)
                        {
                            writer.WriteLine("503 MAIL first");
                            break;
                        }
                        current.To.Add(Address(line));
                        writer.WriteLine("250 OK");
                        break;
                    case "DATA":
                        if (current == null || current.To.Count == 0)
                        {
                            writer.WriteLine("503 RCPT first");
                            break;
                        }
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        ReadData(reader, current);
                        lock (messages)
                            messages.Add(current);
                        current = null;
                        writer.WriteLine("250 OK queued");
                        break;
                    case "RSET":
                        current = null;
                        writer.WriteLine("250 OK");
                        break;
                    case "NOOP":
                        writer.WriteLine("250 OK");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 Bye");
                        return;
                    default:
                        writer.WriteLine("502 Command not implemented");
                        break;
                }
            }
        }

        private static string Address(string line)
        {
            int start = line.IndexOf('<');
            int end = line.IndexOf('>');
            if (start >= 0 && end > start)
                return line.Substring(start + 1, end - start - 1);
            int colon = line.IndexOf(':');
            return colon >= 0 ? line.Substring(colon + 1).Trim() : string.Empty;
        }

        private static void ReadData(StreamReader reader, Message message)
        {
            var raw = new StringBuilder();
            string line;
            while ((line = reader.ReadLine()) != null && line != ".")
                raw.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
            message.Raw = raw.ToString();

            int split = message.Raw.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string headers = split >= 0 ? message.Raw.Substring(0, split) : message.Raw;
            string body = split >= 0 ? message.Raw.Substring(split + 4) : string.Empty;
            string encoding = string.Empty;
            foreach (string header in headers.Replace("\r\n ", " ").Replace("\r\n\t", " ").Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                int colon = header.IndexOf(':');
                if (colon <= 0)
                    continue;
                string name = header.Substring(0, colon).Trim();
                string value = header.Substring(colon + 1).Trim();
                if (name.Equals("Subject", StringComparison.OrdinalIgnoreCase))
                    message.Subject = value;
                else if (name.Equals("Content-Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                    encoding = value.ToLowerInvariant();
            }

            if (body.EndsWith("\r\n"))
                body = body.Substring(0, body.Length - 2);
            if (encoding == "base64")
                body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r\n", string.Empty)));
            else if (encoding == "quoted-printable")
                body = DecodeQuotedPrintable(body);
            message.Body = body.TrimEnd('\r', '\n');
        }

        private static string DecodeQuotedPrintable(string text)
        {
            text = text.Replace("=\r\n", string.Empty);
            var bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '=' && i + 2 < text.Length
                    && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
                {
                    bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.Add((byte)text[i]);
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
