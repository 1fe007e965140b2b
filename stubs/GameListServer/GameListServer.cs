// Stand-in for the remote server of the games list (Oyunlar.xml and the icons it names), which
// cannot be had: a small HTTP server on 127.0.0.1 that serves the files of a folder. It answers
// plain requests (GET /Oyunlar.xml) and proxy-form ones (GET http://host/Oyunlar.xml), so a run
// points the list's fixed address at it with a proxy setting, for that process only.
//     dotnet run --project stubs/GameListServer -- FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class GameListServer : IDisposable
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly string folder;
    /// <summary>Where it listens, as http://127.0.0.1:port/.</summary>
    public Uri Address { get; }

    public GameListServer(string folder)
    {
        this.folder = Path.GetFullPath(folder);
        listener.Start();
        Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
        Task.Run(Serve);
    }

    static void Main(string[] args)
    {
        using var server = new GameListServer(args.Length > 0 ? args[0] : ".");
        Console.WriteLine("Serving " + server.folder + " at " + server.Address + " (Enter stops)");
        Console.ReadLine();
    }

    async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(client));
        }
    }

    /// <summary>One request a connection: the file under the folder that the path names, else 404.</summary>
    void Answer(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string path = request.Length < 2 ? "" : request[1];
                if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri)) path = uri.AbsolutePath;
                string file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(path).TrimStart('/')));
                bool found = request[0] == "GET" && file.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(file);
                byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
                string type = !found ? "text/plain" : file.EndsWith(".xml") ? "text/xml" : file.EndsWith(".png") ? "image/png" : "application/octet-stream";
                byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                    "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head);
                stream.Write(body);
            }
            catch (IOException) { }
        }
    }

    public void Dispose() => listener.Stop();
}
