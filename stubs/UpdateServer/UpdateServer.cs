// Stand-in for the vendor's update server (http://updates.example/), which can't be had: a small
// HTTP server on 127.0.0.1 that answers GET requests for any host from its own folder
// (UpdateServerFiles/ next to this assembly, copied from stubs/UpdateServer/UpdateServerFiles/): the update manifest
// /download/pub/webupdate/eSwap/eSwapPS4.xml, the package files beside it, and "/" (the program's
// connectivity check). The program's fixed address reaches it through the http_proxy setting
// (http_proxy=http://127.0.0.1:<port>), which Mono's System.Net honours.
// Start: mono UpdateServer.exe [port] (default 8080); tests create it in-process on a free port.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class UpdateServer : IDisposable
{
    readonly TcpListener listener;
    readonly string folder;

    public UpdateServer(int port = 0, string folder = null)
    {
        this.folder = Path.GetFullPath(folder ?? Path.Combine(Path.GetDirectoryName(typeof(UpdateServer).Assembly.Location), "UpdateServerFiles"));
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Accept) { IsBackground = true, Name = "UpdateServer" }.Start();
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    // The http_proxy value that sends the program's requests here.
    public string Proxy => "http://127.0.0.1:" + Port;

    public static void Main(string[] args)
    {
        using (var server = new UpdateServer(args.Length > 0 ? int.Parse(args[0]) : 8080))
        {
            Console.WriteLine("Update server on 127.0.0.1:{0}, serving {1}; start the program with http_proxy={2}", server.Port, server.folder, server.Proxy);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Answer(client));
            }
        }
        catch (Exception) { } // stopped
    }

    // Reads "GET <url> HTTP/1.x" and the headers, answers with the file the url's path names.
    void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string target = requestLine.Length > 1 ? requestLine[1] : "/";
            string path = Uri.UnescapeDataString(Uri.TryCreate(target, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : target.Split('?')[0]);
            string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
            byte[] body = new byte[0];
            string status = "404 Not Found";
            if (file.StartsWith(folder) && Directory.Exists(file)) status = "200 OK";
            else if (file.StartsWith(folder) && File.Exists(file)) { status = "200 OK"; body = File.ReadAllBytes(file); }
            Console.WriteLine("{0} {1} -> {2}", requestLine[0], target, status);
            byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: application/octet-stream\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            if (requestLine[0] != "HEAD") stream.Write(body, 0, body.Length);
        }
    }

    public void Dispose() => listener.Stop();
}
