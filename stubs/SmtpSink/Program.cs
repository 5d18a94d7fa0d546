// STAND-IN: the mail sink. It replaces, for runs and tests on 127.0.0.1, the SMTP server the code sends its mail to
// (Report.SendEmail uses SmtpClient with network delivery to the server named by the SMTPServer app setting). It
// speaks plain SMTP (no authentication, no TLS) and writes each message it takes, as sent, to a file
// <folder>/<time>-<n>.eml headed by X-Sender and X-Receiver lines with the envelope. Started by site/services.sh:
//     mono SmtpSink.exe --port 2525 --folder /tmp/talbenor-services/mail
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.SmtpSink
{
    /// <summary>
    /// The program: takes SMTP connections on 127.0.0.1 and writes each message to the folder.
    /// </summary>
    public static class Program
    {
        private static string m_folder;
        private static int m_count;

        /// <summary>
        /// Runs the sink until it is killed. Arguments: --port N (default 2525), --folder path (default ./mail).
        /// </summary>
        public static int Main(string[] args)
        {
            var port = 2525;
            m_folder = Path.Combine(Environment.CurrentDirectory, "mail");
            for(var i = 0; i + 1 < args.Length; i += 2)
            {
                if(args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if(args[i] == "--folder")
                {
                    m_folder = args[i + 1];
                }
            }
            Directory.CreateDirectory(m_folder);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"mail sink on 127.0.0.1:{port}, writing to {m_folder}");
            while(true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Converse(client)) { IsBackground = true }.Start();
            }
        }

        private static void Converse(TcpClient client)
        {
            using(client)
            using(var stream = client.GetStream())
            using(var reader = new StreamReader(stream, new UTF8Encoding(false)))
            using(var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                string sender = null;
                var receivers = new List<string>();
                writer.WriteLine("220 127.0.0.1 mail sink ready");
                string line;
                while((line = reader.ReadLine()) != null)
                {
                    var command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch(command)
                    {
                        case "EHLO":
                            writer.WriteLine("250-127.0.0.1");
                            writer.WriteLine("250 8BITMIME");
                            break;
                        case "HELO":
                            writer.WriteLine("250 127.0.0.1");
                            break;
                        case "MAIL":
                            sender = Address(line);
                            receivers.Clear();
                            writer.WriteLine("250 OK");
                            break;
                        case "RCPT":
                            if(sender == null)
                            {
                                writer.WriteLine("503 MAIL first");
                                break;
                            }
                            receivers.Add(Address(line));
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            if(receivers.Count == 0)
                            {
                                writer.WriteLine("503 RCPT first");
                                break;
                            }
                            writer.WriteLine("354 end with <CRLF>.<CRLF>");
                            var file = Save(sender, receivers, ReadData(reader));
                            writer.WriteLine($"250 OK {Path.GetFileName(file)}");
                            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {sender} -> {string.Join(", ", receivers)}: {file}");
                            sender = null;
                            receivers.Clear();
                            break;
                        case "RSET":
                            sender = null;
                            receivers.Clear();
                            writer.WriteLine("250 OK");
                            break;
                        case "NOOP":
                            writer.WriteLine("250 OK");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 bye");
                            return;
                        default:
                            writer.WriteLine("502 command not implemented");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The address in "MAIL FROM:&lt;a@b&gt;" or "RCPT TO:&lt;a@b&gt;".
        /// </summary>
        private static string Address(string line)
        {
            var colon = line.IndexOf(':');
            var address = colon < 0 ? "" : line.Substring(colon + 1).Trim();
            var space = address.IndexOf(' ');
            if(space > 0)
            {
                address = address.Substring(0, space);
            }
            return address.Trim('<', '>');
        }

        /// <summary>
        /// Reads the message up to the line holding one dot, undoing the doubling of leading dots.
        /// </summary>
        private static string ReadData(StreamReader reader)
        {
            var message = new StringBuilder();
            string line;
            while((line = reader.ReadLine()) != null && line != ".")
            {
                message.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
            }
            return message.ToString();
        }

        private static string Save(string sender, List<string> receivers, string message)
        {
            var number = Interlocked.Increment(ref m_count);
            var file = Path.Combine(m_folder, $"{DateTime.UtcNow:yyyyMMddTHHmmssfff}-{number}.eml");
            var head = new StringBuilder();
            head.Append($"X-Sender: {sender}\r\n");
            foreach(var receiver in receivers)
            {
                head.Append($"X-Receiver: {receiver}\r\n");
            }
            File.WriteAllText(file, head + message, new UTF8Encoding(false));
            return file;
        }
    }
}
