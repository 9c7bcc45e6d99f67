// Stand-in for the outside web servers the app asks: an HTTP/1.1 server on 127.0.0.1, reached as a proxy
// (absolute URI in the request line) or directly (Host header). Prints its base URL, stops when stdin closes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebServices
{
    static class Program
    {
        static void Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            new Thread(() => { while (Console.In.ReadLine() != null) { } Environment.Exit(0); }) { IsBackground = true }.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string line = reader.ReadLine(), h;
                if (line == null)
                    return;
                while (!string.IsNullOrEmpty(h = reader.ReadLine())) { }
                string[] parts = line.Split(' ');
                string target = parts.Length > 1 ? parts[1] : "/";
                int s = target.IndexOf("://");
                if (s >= 0)
                {
                    int p = target.IndexOf('/', s + 3);
                    target = p < 0 ? "/" : target.Substring(p);
                }
                int q = target.IndexOf('?');
                Dictionary<string, string> query = new Dictionary<string, string>();
                if (q >= 0)
                    foreach (string kv in target.Substring(q + 1).Split('&'))
                    {
                        int e = kv.IndexOf('=');
                        if (e > 0)
                            query[kv.Substring(0, e)] = Uri.UnescapeDataString(kv.Substring(e + 1).Replace('+', ' ')).Trim();
                    }
                (int code, string type, string body) r;
                try
                {
                    r = Services.Answer(Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q)), query);
                }
                catch (Exception e)
                {
                    // Any failure while building the answer, such as a malformed number in the
                    // query, becomes a plain-text 400 carrying the exception message. The real
                    // services report bad input in their own JSON or XML error bodies.
                    r = (400, "text/plain", e.Message);
                }
                byte[] data = Encoding.UTF8.GetBytes(r.body);
                string head = "HTTP/1.1 " + r.code + (r.code == 200 ? " OK" : r.code == 404 ? " Not Found" : " Bad Request")
                    + "\r\nContent-Type: " + r.type + "; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(data);
                Console.Error.WriteLine(line + " -> " + r.code);
            }
        }
    }
}
