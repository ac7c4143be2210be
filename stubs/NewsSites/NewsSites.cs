// Stand-in for the seven news sites that the app reads: an HTTP proxy on 127.0.0.1 that answers a
// request for http://HOST/... with FOLDER/HOST.xml, else 404. The app reaches it through the
// ordinary proxy setting (http_proxy=http://127.0.0.1:PORT).
// Usage: NewsSites [FOLDER [PORT]]; the folder defaults to its own feeds/, the port to 8642.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NewsSites;

public static class Server
{
    public static void Main(string[] args)
    {
        var folder = args.Length > 0 && args[0] != "" ? args[0] : Path.Combine(AppContext.BaseDirectory, "feeds");
        var port = Start(folder, args.Length > 1 ? int.Parse(args[1]) : 8642);
        Console.WriteLine($"News sites from {folder} on http://127.0.0.1:{port}");
        Thread.Sleep(Timeout.Infinite);
    }

    // Starts serving the folder and returns the port (0 picks a free one).
    public static int Start(string folder, int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Answer(client, folder));
            }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Answer(TcpClient client, string folder)
    {
        using (client)
        try
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var target = reader.ReadLine()?.Split(' ')[1];
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            var file = Uri.TryCreate(target, UriKind.Absolute, out var uri) ? Path.Combine(folder, uri.Host + ".xml") : "";
            var body = File.Exists(file) ? File.ReadAllBytes(file) : null;
            var head = (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                $"\r\nContent-Type: text/xml\r\nContent-Length: {body?.Length ?? 0}\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body ?? []);
        }
        catch (IOException)
        {
            // The asker went away.
        }
    }
}
