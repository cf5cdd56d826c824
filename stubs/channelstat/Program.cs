// Stand-in for the channel statistics server (www.channelstat.example), which cannot be reached
// here. Run as "channelstat.exe PORT [RECORD]" and reached through http_proxy=http://127.0.0.1:PORT,
// it listens on 127.0.0.1 only. For GET .../helper/api/channelstat/content/C/verifystring/V it
// recomputes V as the client builds it, MD5 of "10001_" + C + "_YOUR_VERIFY_SALT" in upper-case
// hex; on a match it appends C to RECORD and answers a small XML document, else it answers "100".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace ChannelStat
{
    public static class Program
    {
        private const string ContentPath = "/helper/api/channelstat/content/";
        private const string VerifyPath = "/verifystring/";

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string record = args.Length > 1 ? args[1] : "channelstat.record";
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("channelstat listening on 127.0.0.1:" + port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream(), record);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads one request and writes its answer.
        /// </summary>
        private static void Serve(NetworkStream stream, string record)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string body = requestLine.Length == 3 && requestLine[0] == "GET" ? Answer(requestLine[1], record) : "100";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The answer to a request for the given target, absolute as a proxy gets it or a bare path.
        /// </summary>
        private static string Answer(string target, string record)
        {
            Uri uri;
            string path = Uri.TryCreate(target, UriKind.Absolute, out uri) ? uri.AbsolutePath : target;
            int verify = path.IndexOf(VerifyPath, StringComparison.Ordinal);
            if (!path.StartsWith(ContentPath, StringComparison.Ordinal) || verify < ContentPath.Length)
            {
                return "100";
            }
            string content = Uri.UnescapeDataString(path.Substring(ContentPath.Length, verify - ContentPath.Length));
            string check = Uri.UnescapeDataString(path.Substring(verify + VerifyPath.Length));
            byte[] hash = MD5.Create().ComputeHash(Encoding.Default.GetBytes("10001_" + content + "_YOUR_VERIFY_SALT"));
            if (BitConverter.ToString(hash).Replace("-", "") != check)
            {
                return "100";
            }
            File.AppendAllText(record, content + Environment.NewLine);
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<actived state=\"ok\" />\r\n";
        }
    }
}
