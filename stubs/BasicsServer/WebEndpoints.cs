// Stand-in for the company's plain HTTP endpoints: the download of update files (the address VersionningServices
// builds from the version service address), the temp-token endpoint SecurityServices.GetToken posts to and the
// sign-in page its answer leads to, and the document-link JSON APIs LinkDocumentService reads.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Basics.Customer.Business.Models;
using Basics.Entities;
using Newtonsoft.Json;

namespace BasicsServer
{
    /// <summary>
    /// Serves five URL prefixes under the base address with one HttpListener: Start begins
    /// listening and runs a background thread whose loop hands each request to the thread pool, and
    /// after Stop closes the listener, GetContext fails or IsListening turns false, ending the
    /// loop. Handle routes on the first path segment and passes on the unescaped second one or a
    /// query value; any exception becomes a 500 reply carrying its message. The handlers read the
    /// data folder through Program, and Token and SignIn share issued tokens through Users. Every
    /// reply goes through Send, which sets the status and length, writes the body and closes the
    /// response.
    /// </summary>
    public class WebEndpoints
    {
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        public WebEndpoints(string baseUrl)
        {
            foreach (string path in new[] { "Download", "Token", "SignIn", "Links", "DocReports" })
            {
                _listener.Prefixes.Add(baseUrl + "/" + path + "/");
            }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                string last = segments.Length > 1 ? segments[1] : "";
                switch (segments[0])
                {
                    case "Download": Download(last, response); break;
                    case "Token": Token(context.Request, response); break;
                    case "SignIn": SignIn(context.Request, response); break;
                    case "Links": Documents(context.Request.QueryString["productrange"], response); break;
                    case "DocReports": Documents(context.Request.QueryString["cellPn"], response); break;
                    default: Send(response, 404, "text/plain", "Not found"); break;
                }
            }
            catch (Exception ex)
            {
                Send(response, 500, "text/plain", ex.Message);
            }
        }

        /// <summary>A file of the data folder; RefData-{brand}.zip is packed from RefData-{brand}.sqlite when not there,
        /// stamped with the brand's database generation date.</summary>
        private static void Download(string name, HttpListenerResponse response)
        {
            string path = Program.DataFile(name);
            byte[] content = null;
            if (File.Exists(path))
            {
                content = File.ReadAllBytes(path);
            }
            else if (name.StartsWith("RefData-") && name.EndsWith(".zip") && File.Exists(Path.ChangeExtension(path, ".sqlite")))
            {
                string brand = name.Substring(8, name.Length - 12);
                content = Zip(Path.ChangeExtension(path, ".sqlite"), VersionServices.DatabaseDate(brand));
            }

            if (content == null)
            {
                Send(response, 404, "text/plain", "No such file: " + name);
                return;
            }
            response.ContentType = "application/octet-stream";
            Send(response, 200, content);
        }

        private static byte[] Zip(string file, DateTime date)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    var entry = archive.CreateEntry(Path.GetFileName(file));
                    entry.LastWriteTime = new DateTimeOffset(date);
                    using (var input = File.OpenRead(file))
                    using (var output = entry.Open())
                    {
                        input.CopyTo(output);
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>Temp token for a known user and password, posted as JSON TempTokenRequest; 401 otherwise.</summary>
        private static void Token(HttpListenerRequest request, HttpListenerResponse response)
        {
            TempTokenRequest tokenRequest;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                tokenRequest = JsonConvert.DeserializeObject<TempTokenRequest>(reader.ReadToEnd());
            }
            if (request.HttpMethod != "POST" || tokenRequest == null || tokenRequest.Password == null
                || !Users.IsKnown(tokenRequest.UserName, tokenRequest.Password))
            {
                Send(response, 401, "application/json", JsonConvert.SerializeObject(new TempTokenResponse()));
                return;
            }
            string token = Users.NewToken(tokenRequest.UserName);
            string url = Program.BaseUrl + "/SignIn/" + Uri.EscapeDataString(tokenRequest.Brand ?? "") + "?token=" + token;
            Send(response, 200, "application/json", JsonConvert.SerializeObject(new TempTokenResponse { Token = token, Url = url }));
        }

        private static void SignIn(HttpListenerRequest request, HttpListenerResponse response)
        {
            string login = Users.LoginOf(request.QueryString["token"]);
            if (login == null)
            {
                Send(response, 403, "text/plain", "Unknown token");
                return;
            }
            Send(response, 200, "text/plain", "Signed in as " + login);
        }

        /// <summary>The document links of documents.txt whose key is the given product range or part number.</summary>
        private static void Documents(string key, HttpListenerResponse response)
        {
            var links = Program.ReadRows("documents.txt", 5)
                .Where(r => r.Length == 5 && string.Equals(r[0], key, StringComparison.OrdinalIgnoreCase))
                .Select(r => new LinkDocument { DocumentType = r[1], Language = r[2], Title = r[3], URL = r[4] })
                .ToList();
            Send(response, 200, "application/json", JsonConvert.SerializeObject(links));
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, string text)
        {
            response.ContentType = contentType + "; charset=utf-8";
            Send(response, status, Encoding.UTF8.GetBytes(text));
        }

        private static void Send(HttpListenerResponse response, int status, byte[] content)
        {
            response.StatusCode = status;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }
    }
}
