// Stand-in for Tencent's web hosts: the QQ server stand-in also answers HTTP from its state.
// Clients reach it directly (the addresses the stand-in hands out) or through a proxy setting
// (requests with an absolute URI for the named hosts, and CONNECT for the https hosts in TlsHosts,
// answered over TLS with the stand-in's own certificate, web.pfx).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace QQServer
{
    /// <summary>Marks the method that answers one web address: "host/path", or "/path" for any host.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ServesAttribute : Attribute
    {
        public string Address { get; }
        public ServesAttribute(string address) { Address = address; }
    }

    public class WebRequestData
    {
        public string Method { get; set; }
        public Uri Url { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body { get; set; } = new byte[0];
        public NameValueCollection Query => HttpUtility.ParseQueryString(Url.Query);
        public NameValueCollection Form => HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Body));
        /// <summary>The parts of a multipart/form-data body, by name.</summary>
        public Dictionary<string, byte[]> Parts
        {
            get
            {
                // Latin-1 maps each byte to one char and back, so the parts keep their bytes.
                Encoding bytes = Encoding.GetEncoding(28591);
                string type;
                Headers.TryGetValue("Content-Type", out type);
                string boundary = "--" + Regex.Match(type ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
                var parts = new Dictionary<string, byte[]>();
                foreach (string part in bytes.GetString(Body).Split(new[] { boundary }, StringSplitOptions.None))
                {
                    int split = part.IndexOf("\r\n\r\n");
                    Match name = Regex.Match(split < 0 ? "" : part.Substring(0, split), "name=\"?([^\";\r\n]+)");
                    if (name.Success) parts[name.Groups[1].Value] = bytes.GetBytes(part.Substring(split + 4, part.Length - split - 6));
                }
                return parts;
            }
        }
    }

    public class WebReply
    {
        public int Status { get; set; } = 200;
        public string ContentType { get; set; } = "text/plain; charset=utf-8";
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public byte[] Body { get; set; } = new byte[0];
        public static WebReply Text(string text) => new WebReply { Body = Encoding.UTF8.GetBytes(text) };
    }

    public partial class Server
    {
        /// <summary>One listener for the process; it serves whichever stand-in started the web side last.</summary>
        private static TcpListener http;
        private static Server web;
        /// <summary>The https hosts the web side answers (CONNECT through the proxy setting).</summary>
        private static readonly string[] TlsHosts = { "admin.qun.qq.com", "cface.qq.com" };
        /// <summary>The stand-in's own certificate for TlsHosts (self-signed, with both names).</summary>
        public static X509Certificate2 Certificate { get; } = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web.pfx"), "stand-in");
        /// <summary>Everything received over HTTP, newest last.</summary>
        public List<WebRequestData> WebRequests { get; } = new List<WebRequestData>();

        /// <summary>Starts the web side on 127.0.0.1 at the given port, or points the running one at this stand-in.</summary>
        public Server StartHttp(int port)
        {
            lock (typeof(Server))
            {
                web = this;
                if (http != null) return this;
                http = new TcpListener(IPAddress.Loopback, port);
                http.Start();
            }
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c = http.AcceptTcpClient();
                    Server s = web;
                    if (s == null) c.Close();
                    else ThreadPool.QueueUserWorkItem(_ => s.Serve(c));
                }
            }) { IsBackground = true, Name = "QQServer.Http" }.Start();
            return this;
        }

        private void Serve(TcpClient c)
        {
            using (c)
            using (NetworkStream net = c.GetStream())
            {
                try
                {
                    Stream stream = net;
                    WebRequestData request = ReadRequest(stream);
                    if (request != null && request.Method == "CONNECT" && TlsHosts.Contains(request.Url.Host))
                    {
                        byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                        net.Write(established, 0, established.Length);
                        SslStream tls = new SslStream(net);
                        tls.AuthenticateAsServer(Certificate);
                        stream = tls;
                        request = ReadRequest(tls, "https");
                    }
                    if (request == null) return;
                    lock (WebRequests) WebRequests.Add(request);
                    WebReply reply;
                    MethodInfo handler = WebHandler(request.Url);
                    // An address with no [Serves] method gets a 404 with an empty text/plain body
                    // rather than an error page.
                    if (handler == null) reply = new WebReply { Status = 404 };
                    else lock (State) reply = (WebReply)handler.Invoke(this, new object[] { request });
                    StringBuilder head = new StringBuilder();
                    // Every reply carries Connection: close, and Serve reads one request per
                    // connection, so HTTP/1.1 keep-alive is never honoured here as it is by
                    // ordinary HTTP/1.1 servers; the reason phrase is "OK" for 200 and "Error" for
                    // every other status.
                    head.AppendFormat("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\nProxy-Connection: close\r\n", reply.Status, reply.Status == 200 ? "OK" : "Error", reply.ContentType, reply.Body.Length);
                    foreach (var h in reply.Headers) head.AppendFormat("{0}: {1}\r\n", h.Key, h.Value);
                    head.Append("\r\n");
                    byte[] bytes = Encoding.ASCII.GetBytes(head.ToString()).Concat(reply.Body).ToArray();
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex)
                {
                    Log("http error: " + ex.Message);
                }
            }
        }

        private MethodInfo WebHandler(Uri url)
        {
            string full = url.Host + url.AbsolutePath, path = url.AbsolutePath;
            foreach (MethodInfo m in typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ServesAttribute a = m.GetCustomAttribute<ServesAttribute>();
                if (a != null && (a.Address == full || a.Address == path)) return m;
            }
            return null;
        }

        private static WebRequestData ReadRequest(Stream stream, string scheme = "http")
        {
            string line = ReadLine(stream);
            if (string.IsNullOrEmpty(line)) return null;
            string[] parts = line.Split(' ');
            WebRequestData request = new WebRequestData { Method = parts[0] };
            string header;
            while (!string.IsNullOrEmpty(header = ReadLine(stream)))
            {
                int colon = header.IndexOf(':');
                if (colon > 0) request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
            }
            string host;
            request.Headers.TryGetValue("Host", out host);
            request.Url = parts[1].StartsWith("http", StringComparison.OrdinalIgnoreCase) ? new Uri(parts[1])
                : new Uri(parts[0] == "CONNECT" ? "https://" + parts[1] : scheme + "://" + (host ?? "127.0.0.1") + parts[1]);
            string length;
            // The body is read only when Content-Length is present, so a chunked request body is
            // left unread here, whereas HTTP/1.1 servers accept chunked transfer coding.
            if (request.Headers.TryGetValue("Content-Length", out length))
            {
                byte[] body = new byte[int.Parse(length)];
                int read = 0, n;
                while (read < body.Length && (n = stream.Read(body, read, body.Length - read)) > 0) read += n;
                request.Body = body;
            }
            return request;
        }

        private static string ReadLine(Stream stream)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n') if (b != '\r') bytes.Add((byte)b);
            return b < 0 && bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
