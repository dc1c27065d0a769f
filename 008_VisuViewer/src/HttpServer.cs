/*
 * Serves files from one folder over HTTP on top of TcpServer. Each connected TcpClient gets an
 * HttpContext that holds a reusable HttpRequest and an HttpResponse bound to that client.
 * DoClientReceive decodes each chunk as UTF-8 and appends it to the client's request. Once the
 * request reports Complete, a GET is answered with SendFile and the request is cleared for the
 * next one. The context list is the only state shared by the connect, receive and disconnect
 * overrides, and clients are matched by TcpClient reference.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Printing;
using System.Text;

namespace VisuViewer
{
    public class HttpResponse
    {
        private readonly TcpClient TcpClient;

        public HttpResponse(TcpClient client)
        {
            TcpClient = client;
        }

        /// <summary>
        /// Writes a whole response to the client's stream: either a 200 header followed by the file
        /// in 2000-byte chunks, or a bare 404 when the file doesn't exist. The content type comes
        /// from an exact, case-sensitive extension check, so "style.css" goes out as text/css while
        /// "STYLE.CSS" and "logo.png" go out as text/html. Content-Length is taken from FileInfo
        /// before the file is opened.
        /// </summary>
        public void SendFile(string filename)
        {
            NetworkStream clientStream = TcpClient.GetStream();
            FileInfo fileInfo = new FileInfo(filename);

            if (File.Exists(filename))
            {
                // setting content type
                string contentType = Path.GetExtension(filename) == ".css" ? "text/css" : "text/html";

                // preperation of response header
                string header = String.Format(
                    "HTTP/1.1 200 OK \r\n" +
                    "Server: Frontend \r\n" +
                    "Content-Type: {0} \r\n" +
                    "Content-Length: {1} \r\n\r\n", contentType, fileInfo.Length);

                // load file to stream and send it
                using (FileStream fstream = new FileStream(
                    filename, FileMode.Open, FileAccess.Read))
                {
                    // read/send stream 
                    byte[] buffer = new byte[2000];
                    byte[] response = System.Text.Encoding.UTF8.GetBytes(header);
                    int count = fstream.Read(buffer, 0, buffer.Length);

                    // send response header 
                    clientStream.Write(response, 0, response.Length);

                    // send file content 
                    while (count > 0)
                    {
                        clientStream.Write(buffer, 0, count);
                        count = fstream.Read(buffer, 0, buffer.Length);
                    }

                    // close filestream
                    fstream.Close();
                }
            }
            else
            {
                // file not found 
                string response =
                    "HTTP/1.1 404 File not found.\r\nConnection: close\r\n\r\n";
                // Unlike the 200 path, this branch closes the client stream after writing, so the
                // connection ends here.
                byte[] encoded = System.Text.Encoding.UTF8.GetBytes(response);

                // send HTML for not found 
                clientStream.Write(encoded, 0, encoded.Length);

                // CloseSocket connection
                clientStream.Close();
            }
        }
    }

    public class HttpContext
    {
        public TcpClient Client { get; private set; }

        public HttpRequest Request { get; private set; }

        public HttpResponse Response { get; private set; }

        public HttpContext(TcpClient client)
        {
            // create Response and Request objects
            Response = new HttpResponse(client);
            Request = new HttpRequest();
            Client = client;
        }
    }

    public class HttpServer : TcpServer
    {
        private readonly List<HttpContext> Contexts;

        public string Folder { get; set; }

        public HttpServer(Control owner, int port = 80)
            : base(owner, port)
        {
            Folder = Directory.GetCurrentDirectory();
            Contexts = new List<HttpContext>();
        }

        /// <summary>
        /// Each new client gets its own context. DoClientReceive and DoClientDisconnect find it
        /// again by TcpClient reference and ignore a client that has none.
        /// </summary>
        protected override void DoClientConnect(TcpClient client)
        {
            HttpContext context = new HttpContext(client);
            Contexts.Add(context);
        }

        protected override void DoClientReceive(TcpClient client, byte[] data)
        {
            // Chunks are appended to the same HttpRequest until it reports Complete, so a request
            // split over several receives is answered only once. After that, Delete clears the
            // request for the next one on this connection.
            HttpContext context = Contexts.Find(x => x.Client == client);

            if (context != null)
            {
                // append received data to the last request
                string dataString = Encoding.UTF8.GetString(data);
                HttpRequest request = context.Request;

                request.Append(dataString);

                // if request has reached complete state - parse it and response
                if (request.Complete)
                {
                    HttpResponse response = context.Response;

                    if (request.Action == HttpActions.GET)
                    {
                        // Requests that aren't GET, resources containing '?', and paths that
                        // resolve outside Folder all get no reply; only the request is cleared
                        // below.
                        string resource = request.GetResource();

                        // avoid scripts in resource
                        if (resource.IndexOf('?') + 1 <= 0)
                        {
                            // if resource is not empty
                            if (resource != "")
                            {
                                // Path.Combine returns the resource alone when it is rooted, so
                                // the IsWithinFolder check is what ties the result to Folder.
                                string filename = Path.Combine(Folder, resource);

                                // serve only files that lie within the folder
                                if (IsWithinFolder(filename))
                                    response.SendFile(filename);
                            }
                            else
                            {
                                // An empty resource maps to page0.html in Folder.
                                response.SendFile(Path.Combine(Folder, "page0.html"));
                            }
                        }
                    }

                    // remove the context request
                    request.Delete();
                }
            }
        }

        /// <summary>
        /// Normalizes both paths with Path.GetFullPath, which resolves ".." segments, and then
        /// compares prefixes case-insensitively. A null or empty Folder means the current
        /// directory.
        /// </summary>
        private bool IsWithinFolder(string filename)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(Folder) ? "." : Folder);

            // The trailing separator keeps sibling folders out. With root "C:\web\" the file
            // "C:\web2\a.html" fails, whereas a bare "C:\web" prefix would accept it.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(filename);

            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        protected override void DoClientDisconnect(TcpClient client)
        {
            // A client that never got a context is ignored.
            HttpContext context = Contexts.Find(x => x.Client == client);

            if (context != null)
            {
                Contexts.Remove(context);
            }
        }
    }
}
