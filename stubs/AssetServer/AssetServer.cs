// Stand-in for the bookshelf's asset server (the cross-sell items.xml, products.xml and the products' textures, which
// the game fetches through ElmeRoResourceDownloader): serves the files of one folder over HTTP on this machine's
// loopback, answering GET and HEAD with an ETag made from the file's content, and 404 for a missing file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class AssetServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root;
        readonly List<string> requests = new List<string>();

        /// <summary>Serves the folder on the given port of 127.0.0.1, or on a free one.</summary>
        public AssetServer(string folder, int port = 0)
        {
            root = Path.GetFullPath(folder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>The requests answered so far, as "METHOD /path".</summary>
        public string[] Requests { get { lock (requests) return requests.ToArray(); } }

        public static string ETagOf(byte[] content) { return "\"" + Convert.ToHexString(SHA1.HashData(content)).ToLowerInvariant() + "\""; }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                lock (requests) requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath);
                string file = Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/'));
                if (!File.Exists(file) || (request.HttpMethod != "GET" && request.HttpMethod != "HEAD"))
                {
                    response.StatusCode = File.Exists(file) ? 405 : 404;
                    response.Close();
                    continue;
                }
                byte[] content = File.ReadAllBytes(file);
                response.StatusCode = 200;
                response.AddHeader("ETag", ETagOf(content));
                response.ContentLength64 = content.Length;
                if (request.HttpMethod == "GET") response.OutputStream.Write(content, 0, content.Length);
                response.Close();
            }
        }

        public void Dispose() { listener.Stop(); listener.Close(); }
    }
}
