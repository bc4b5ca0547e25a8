// Stand-in for the maker's Arcade.Net (not served by any registry): reachability check of a URI and HTTP
// downloads with progress events, written from the calls the business code makes.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Arcade.Net
{
    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(string message, double percentCompleted)
        {
            Message = message;
            PercentCompleted = percentCompleted;
        }

        public string Message { get; }
        public double PercentCompleted { get; }
    }

    /// <summary>Tells whether the server behind a URI answers, directly or through a web proxy.</summary>
    public class NetworkListener
    {
        private readonly Uri _uri;
        private readonly WebProxy _proxy;

        public NetworkListener(Uri uri, WebProxy proxy)
        {
            _uri = uri;
            _proxy = proxy;
        }

        public bool IsConnected
        {
            get
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(_uri);
                    request.Method = "GET";
                    request.Timeout = 5000;
                    request.Proxy = _proxy;
                    using (request.GetResponse())
                    {
                        return true;
                    }
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    // The server answered, even if with an error status.
                    ex.Response.Dispose();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public static string GetNetworkCardId()
        {
            return string.Join("|", NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(a => !string.IsNullOrEmpty(a) && a.Trim('0').Length > 0));
        }
    }

    public class HttpHelper
    {
        public const string DOWNLOADING = "DOWNLOADING";

        public event EventHandler<StatusEventArgs> DownloadStatusChanged;

        /// <summary>
        /// Downloads url into partFile, then either unpacks the zip into localPath as workingFile or renames the
        /// part file to workingFile. Throws ApplicationException("ERROR_FileAlreadyDownloaded") when workingFile
        /// is already there.
        /// </summary>
        public void DownloadFile(string url, string partFile, bool unzip, string localPath, string dnldFile, string workingFile)
        {
            string target = Path.Combine(localPath, workingFile);
            if (File.Exists(target))
            {
                throw new ApplicationException("ERROR_FileAlreadyDownloaded");
            }

            var request = (HttpWebRequest)WebRequest.Create(url);
            using (var response = request.GetResponse())
            using (var input = response.GetResponseStream())
            using (var output = File.Create(partFile))
            {
                long total = response.ContentLength, done = 0;
                var buffer = new byte[81920];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    OnStatusChanged(total > 0 ? done * 100.0 / total : 0);
                }
            }

            if (unzip)
            {
                using (var archive = ZipFile.OpenRead(partFile))
                {
                    archive.Entries.First().ExtractToFile(target, true);
                }
                File.Delete(partFile);
            }
            else
            {
                File.Move(partFile, target);
            }
            OnStatusChanged(100);
        }

        private void OnStatusChanged(double percent)
        {
            DownloadStatusChanged?.Invoke(this, new StatusEventArgs(DOWNLOADING, percent));
        }
    }
}
