// Stands in for an SMTP server (none can be had here): a plain-text SMTP receiver on 127.0.0.1
// that accepts what MailKit sends and keeps every message it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peltafen.Compliance.Stubs.Smtp
{
    /// <summary>
    /// Listens on 127.0.0.1 at the given port (0 lets the system choose; see Port). Speaks EHLO/HELO,
    /// AUTH PLAIN/LOGIN (any credentials are accepted and kept), MAIL FROM, RCPT TO, DATA, RSET,
    /// NOOP and QUIT, without TLS.
    /// </summary>
    public class SmtpReceiver : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stopping = new CancellationTokenSource();
        private readonly List<SmtpReceivedMessage> _messages = new List<SmtpReceivedMessage>();

        public SmtpReceiver(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoopAsync);
        }

        public string Host => "127.0.0.1";

        public int Port { get; }

        /// <summary>
        /// A snapshot of the messages received so far, in the order they arrived.
        /// </summary>
        public IReadOnlyList<SmtpReceivedMessage> Messages
        {
            get
            {
                lock (_messages)
                {
                    return _messages.ToArray();
                }
            }
        }

        public void Clear()
        {
            lock (_messages)
            {
                _messages.Clear();
            }
        }

        public void Dispose()
        {
            _stopping.Cancel();
            _listener.Stop();
        }

        private async Task AcceptLoopAsync()
        {
            while (!_stopping.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(_stopping.Token);
                }
                catch (Exception) when (_stopping.IsCancellationRequested)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var session = new Session(stream);
                    await session.WriteAsync("220 127.0.0.1 SMTP stand-in ready");

                    while (!_stopping.IsCancellationRequested)
                    {
                        var line = await session.ReadLineAsync();
                        if (line == null)
                        {
                            return;
                        }

                        if (!await HandleCommandAsync(session, Encoding.UTF8.GetString(line)))
                        {
                            return;
                        }
                    }
                }
                catch (IOException)
                {
                    // The client dropped the connection.
                }
            }
        }

        /// <summary>
        /// Returns false when the session ends.
        /// </summary>
        private async Task<bool> HandleCommandAsync(Session session, string line)
        {
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();

            switch (verb)
            {
                case "EHLO":
                    await session.WriteAsync("250-127.0.0.1\r\n250-AUTH PLAIN LOGIN\r\n250-8BITMIME\r\n250 HELP");
                    return true;
                case "HELO":
                    await session.WriteAsync("250 127.0.0.1");
                    return true;
                case "AUTH":
                    await AuthenticateAsync(session, argument);
                    return true;
                case "MAIL":
                    session.Reset();
                    session.From = ReadAddress(argument);
                    await session.WriteAsync("250 2.1.0 OK");
                    return true;
                case "RCPT":
                    if (session.From == null)
                    {
                        await session.WriteAsync("503 5.5.1 MAIL FROM first");
                        return true;
                    }
                    // Any address is added as a recipient. A real SMTP server may refuse an
                    // unknown or non-relayable mailbox with a 550 reply, which this stub never
                    // sends.
                    session.Recipients.Add(ReadAddress(argument));
                    await session.WriteAsync("250 2.1.5 OK");
                    return true;
                case "DATA":
                    if (session.Recipients.Count == 0)
                    {
                        await session.WriteAsync("503 5.5.1 RCPT TO first");
                        return true;
                    }
                    await ReceiveDataAsync(session);
                    return true;
                case "RSET":
                    session.Reset();
                    await session.WriteAsync("250 2.0.0 OK");
                    return true;
                case "NOOP":
                    await session.WriteAsync("250 2.0.0 OK");
                    return true;
                case "QUIT":
                    await session.WriteAsync("221 2.0.0 Bye");
                    return false;
                default:
                    await session.WriteAsync("502 5.5.2 Command not implemented");
                    return true;
            }
        }

        private static async Task AuthenticateAsync(Session session, string argument)
        {
            var parts = argument.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var mechanism = parts.Length > 0 ? parts[0].ToUpperInvariant() : "";
            var initial = parts.Length > 1 ? parts[1] : null;

            if (mechanism == "PLAIN")
            {
                if (initial == null)
                {
                    await session.WriteAsync("334 ");
                    initial = await session.ReadStringAsync();
                }

                // authzid NUL authcid NUL passwd
                var fields = FromBase64(initial).Split('\0');
                session.UserName = fields.Length > 1 ? fields[1] : null;
                session.Password = fields.Length > 2 ? fields[2] : null;
            }
            else if (mechanism == "LOGIN")
            {
                if (initial == null)
                {
                    await session.WriteAsync("334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Username:")));
                    initial = await session.ReadStringAsync();
                }
                session.UserName = FromBase64(initial);

                await session.WriteAsync("334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Password:")));
                session.Password = FromBase64(await session.ReadStringAsync());
            }
            else
            {
                await session.WriteAsync("504 5.5.4 Unrecognized authentication type");
                return;
            }

            // Any credentials reach this 235 reply. A real SMTP server checks the user name and
            // password and answers 535 when they are wrong, so a login never fails here.
            await session.WriteAsync("235 2.7.0 Authentication successful");
        }

        private async Task ReceiveDataAsync(Session session)
        {
            await session.WriteAsync("354 End data with <CR><LF>.<CR><LF>");

            var data = new MemoryStream();
            while (true)
            {
                var line = await session.ReadLineAsync();
                if (line == null)
                {
                    throw new IOException("The connection ended inside DATA.");
                }

                if (line.Length == 1 && line[0] == (byte)'.')
                {
                    break;
                }

                // Dot-stuffing: a leading dot was doubled by the client.
                var offset = line.Length > 1 && line[0] == (byte)'.' ? 1 : 0;
                data.Write(line, offset, line.Length - offset);
                data.Write(new[] { (byte)'\r', (byte)'\n' }, 0, 2);
            }

            var message = new SmtpReceivedMessage(session.From, session.Recipients.ToArray(), data.ToArray(), session.UserName, session.Password);
            lock (_messages)
            {
                _messages.Add(message);
            }

            session.Reset();
            // The 250 reply only means the message was added to Messages. Nothing is relayed or
            // delivered onward, as a real server would do with an accepted message.
            await session.WriteAsync("250 2.0.0 OK queued");
        }

        private static string ReadAddress(string argument)
        {
            // "FROM:<a@b.c> BODY=8BITMIME" or "TO:<a@b.c>"
            var start = argument.IndexOf('<');
            var end = argument.IndexOf('>', start + 1);
            if (start >= 0 && end > start)
            {
                return argument.Substring(start + 1, end - start - 1);
            }

            var colon = argument.IndexOf(':');
            return argument.Substring(colon + 1).Trim().Split(' ')[0];
        }

        private static string FromBase64(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value.Trim()));
        }

        private class Session
        {
            private readonly Stream _stream;
            private readonly byte[] _buffer = new byte[4096];
            private int _bufferOffset;
            private int _bufferCount;

            public Session(Stream stream)
            {
                _stream = stream;
            }

            public string From { get; set; }

            public List<string> Recipients { get; } = new List<string>();

            public string UserName { get; set; }

            public string Password { get; set; }

            public void Reset()
            {
                From = null;
                Recipients.Clear();
            }

            public async Task WriteAsync(string reply)
            {
                var bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
                await _stream.WriteAsync(bytes, 0, bytes.Length);
                await _stream.FlushAsync();
            }

            public async Task<string> ReadStringAsync()
            {
                var line = await ReadLineAsync();
                if (line == null)
                {
                    throw new IOException("The connection ended.");
                }

                return Encoding.UTF8.GetString(line);
            }

            /// <summary>
            /// One line without its CRLF, or null when the client closed the connection.
            /// </summary>
            public async Task<byte[]> ReadLineAsync()
            {
                var line = new MemoryStream();
                while (true)
                {
                    if (_bufferOffset == _bufferCount)
                    {
                        _bufferCount = await _stream.ReadAsync(_buffer, 0, _buffer.Length);
                        _bufferOffset = 0;
                        if (_bufferCount == 0)
                        {
                            return line.Length > 0 ? line.ToArray() : null;
                        }
                    }

                    var b = _buffer[_bufferOffset++];
                    if (b == (byte)'\n')
                    {
                        var bytes = line.ToArray();
                        var length = bytes.Length > 0 && bytes[bytes.Length - 1] == (byte)'\r' ? bytes.Length - 1 : bytes.Length;
                        Array.Resize(ref bytes, length);
                        return bytes;
                    }

                    line.WriteByte(b);
                }
            }
        }
    }
}
