using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using QuataTix.Infrastructure;

namespace QuataTix.Help
{
    /// <summary>
    /// Serves the files of the Help folder beside the program over HTTP on a free loopback port.
    /// A path ending in "/" serves the folder's index.html; a path outside the folder is not found.
    /// </summary>
    public class HelpServer : IHelpServer
    {
        private readonly string _folder = Path.Combine(ApplicationDirectory.GetAssemblyDirectory(), "Help");
        private TcpListener _listener;

        public string Address { get; private set; }

        public void Start()
        {
            if (_listener != null)
                return;

            // Port 0 lets the system pick a free port.
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            Address = $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/";

            var listener = _listener;
            Task.Run(() => Listen(listener));
        }

        public void Stop()
        {
            _listener?.Stop();
            _listener = null;
        }

        private async Task Listen(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    // Stop ends the waiting accept.
                    return;
                }

                _ = Task.Run(() => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);

                // The request line is "GET /en-US/ HTTP/1.1"; the headers up to the empty line are
                // read and not used.
                var target = reader.ReadLine()?.Split(' ') is { Length: > 1 } parts ? parts[1] : "/";
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                var path = Uri.UnescapeDataString(target.Split('?')[0]).TrimStart('/');
                if (path.Length == 0 || path.EndsWith("/"))
                    path += "index.html";
                var file = Path.GetFullPath(Path.Combine(_folder, path));

                // Only files inside the Help folder are served.
                var found = file.StartsWith(Path.GetFullPath(_folder) + Path.DirectorySeparatorChar) && File.Exists(file);
                var body = found ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("Not found");
                var contentType = found && Path.GetExtension(file) != ".html" ? "application/octet-stream" : "text/html; charset=utf-8";
                var header = Encoding.ASCII.GetBytes(
                    $"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\n" +
                    $"Content-Type: {contentType}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");

                stream.Write(header, 0, header.Length);
                stream.Write(body, 0, body.Length);
            }
        }
    }
}
