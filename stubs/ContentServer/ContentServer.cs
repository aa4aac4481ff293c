// Stand-in for the maker's content hosts (u.cyredor.com, config.example): a static HTTP server on 127.0.0.1 that
// answers GET /<path> with the file www/<host>/<path>, the host taken from an absolute request target (as a
// forward proxy receives it: the game reaches it through http_proxy) or from the Host header.
//   dotnet run --project stubs/ContentServer [port]      (port 8080 by default)
// Tests start it in-process: ContentServer.Start(root) gives the free loopback port it listens on.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class ContentServer
{
    static TcpListener _listener;

    public static string DefaultRoot { get { return Path.Combine(AppContext.BaseDirectory, "www"); } }

    public static int Main(string[] args)
    {
        int port = Start(DefaultRoot, args.Length > 0 ? int.Parse(args[0]) : 8080, Console.WriteLine);
        Console.WriteLine("serving " + DefaultRoot + " on http://127.0.0.1:" + port + "/ (use it as http_proxy)");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    // listens on 127.0.0.1 (port 0: a free one) and returns the port
    public static int Start(string root, int port = 0, Action<string> log = null)
    {
        Stop();
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _listener = listener;
        root = Path.GetFullPath(root);
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client, root, log));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static void Stop()
    {
        if (_listener != null) _listener.Stop();
        _listener = null;
    }

    static void Serve(TcpClient client, string root, Action<string> log)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            try
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                string host = null, line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                string target = request.Length > 1 ? request[1] : "/";
                Uri absolute;
                if (Uri.TryCreate(target, UriKind.Absolute, out absolute) && absolute.Scheme.StartsWith("http"))
                {
                    host = absolute.Host;
                    target = absolute.AbsolutePath;
                }
                host = (host ?? "").Split(':')[0].ToLowerInvariant();
                string file = Path.GetFullPath(Path.Combine(root, host, Uri.UnescapeDataString(target.Split('?')[0]).TrimStart('/')));
                bool found = request[0] == "GET" && file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file);
                byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
                string status = found ? "200 OK" : "404 Not Found";
                if (log != null) log(request[0] + " " + host + target + " " + status);
                string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + (file.EndsWith(".png") ? "image/png" : file.EndsWith(".json") ? "application/json" : "text/plain")
                    + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);
            }
            catch (IOException) { }
        }
    }
}
