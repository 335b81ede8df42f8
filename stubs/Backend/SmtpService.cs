// Part of the backend stand-in: the mail server that the app's SMTP settings point at (Debian
// and NuGet serve no SMTP server that runs on this machine). It speaks enough SMTP for a client
// to sign in (any name and password), hand over a message and quit; each message is kept as an
// .eml file in the data folder's "mail" folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Backend
{
    public class SmtpService
    {
        private readonly string _folder;
        private readonly TcpListener _listener;

        public SmtpService(string folder, int port)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _ = Accept();
        }

        public void Stop() => _listener.Stop();

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { return; }
                _ = Task.Run(() => Session(client));
            }
        }

        private async Task Session(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                await writer.WriteLineAsync("220 localhost ESMTP");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    switch (verb)
                    {
                        case "EHLO":
                            await writer.WriteLineAsync("250-localhost");
                            await writer.WriteLineAsync("250 AUTH PLAIN LOGIN");
                            break;
                        case "AUTH":
                            // LOGIN asks for the name and the password in turn; PLAIN may send them at once.
                            var parts = line.Split(' ');
                            if (parts[1].ToUpperInvariant() == "LOGIN")
                            {
                                await writer.WriteLineAsync("334 VXNlcm5hbWU6");
                                await reader.ReadLineAsync();
                                await writer.WriteLineAsync("334 UGFzc3dvcmQ6");
                                await reader.ReadLineAsync();
                            }
                            else if (parts.Length < 3)
                            {
                                await writer.WriteLineAsync("334 ");
                                await reader.ReadLineAsync();
                            }
                            await writer.WriteLineAsync("235 Authentication successful");
                            break;
                        case "DATA":
                            await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                            var message = new StringBuilder();
                            while ((line = await reader.ReadLineAsync()) != null && line != ".")
                                message.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            // Only the message text is written to the file: the sender and
                            // recipients given with MAIL and RCPT are not recorded, and the
                            // message is not delivered anywhere.
                            File.WriteAllText(Path.Combine(_folder, DateTime.Now.Ticks + ".eml"), message.ToString());
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "QUIT":
                            await writer.WriteLineAsync("221 Bye");
                            return;
                        // These commands are answered 250 whatever their arguments and in any
                        // order, where an SMTP server would reject bad addresses or, say, DATA
                        // sent before any RCPT.
                        case "HELO": case "MAIL": case "RCPT": case "RSET": case "NOOP":
                            await writer.WriteLineAsync("250 OK");
                            break;
                        default:
                            await writer.WriteLineAsync("502 Command not implemented");
                            break;
                    }
                }
            }
        }
    }
}
