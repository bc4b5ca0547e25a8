// Stand-in for the company's servers that the library talks to (the WCF services behind the client endpoints of the
// host program's config file, and the plain HTTP endpoints). One process on 127.0.0.1, one port:
//   {base}/LicenseServices.svc, /VersionServices.svc, /TraceServices.svc, /SecurityService.svc, /PasswordServices.svc
//   (WCF, BasicHttpBinding) and {base}/Download/, /Token/, /SignIn/, /Links/, /DocReports/ (HttpListener).
// Usage: mono BasicsServer.exe <port> <dataFolder>; it stops on Enter or when its standard input closes.
// Files of the data folder (read at each request, so they can change while it runs):
//   version-{brand}.txt   application version of the brand (e.g. 3.7.0.0)
//   dbdate-{brand}.txt    generation date of the brand's reference database (ISO 8601, UTC)
//   RefData-{brand}.sqlite  the database, downloaded zipped as Download/RefData-{brand}.zip; other files as they are
//   contacts-{brand}.txt  representatives' contacts of the brand
//   users.txt             known users, one "login;password" a line (the login is the e-mail address)
//   documents.txt         document links, one "key;DocumentType;Language;Title;URL" a line; the key is a product range
//                         (Links) or a cell part number (DocReports)
// Written by the server: traces.txt (traces received), mails.txt (password e-mails it would send).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using Basics.Customer.Business.LicenseSvcProxy;
using Basics.Customer.Business.PasswordSvcProxy;
using Basics.Customer.Business.SecuritySvcProxy;
using Basics.Customer.Business.TraceSvcProxy;
using Basics.Customer.Business.VersionSvcProxy;

namespace BasicsServer
{
    public static class Program
    {
        public static string Folder { get; private set; }
        public static string BaseUrl { get; private set; }

        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port) || !Directory.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: BasicsServer.exe <port> <dataFolder>");
                return 2;
            }
            Folder = Path.GetFullPath(args[1]);
            BaseUrl = "http://127.0.0.1:" + port;

            var hosts = new List<ServiceHost>
            {
                Open(typeof(LicenseServices), typeof(ILicenseServices), "LicenseServices.svc"),
                Open(typeof(VersionServices), typeof(IVersionServices), "VersionServices.svc"),
                Open(typeof(TraceServices), typeof(ITraceServices), "TraceServices.svc"),
                Open(typeof(SecurityService), typeof(ISecurityService), "SecurityService.svc"),
                Open(typeof(PasswordServices), typeof(IPasswordServices), "PasswordServices.svc")
            };
            var web = new WebEndpoints(BaseUrl);
            web.Start();

            Console.WriteLine("BasicsServer listening on " + BaseUrl + ", data in " + Folder);
            Console.ReadLine();

            web.Stop();
            foreach (var host in hosts)
            {
                host.Close();
            }
            return 0;
        }

        private static ServiceHost Open(Type service, Type contract, string name)
        {
            var binding = new BasicHttpBinding
            {
                HostNameComparisonMode = HostNameComparisonMode.Exact,
                MaxReceivedMessageSize = 16 * 1024 * 1024
            };
            binding.ReaderQuotas.MaxStringContentLength = 16 * 1024 * 1024;
            binding.ReaderQuotas.MaxArrayLength = 16 * 1024 * 1024;

            var host = new ServiceHost(service, new Uri(BaseUrl + "/" + name));
            host.AddServiceEndpoint(contract, binding, "");
            var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                debug = new ServiceDebugBehavior();
                host.Description.Behaviors.Add(debug);
            }
            debug.IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        /// <summary>Path of a file of the data folder; refuses names that leave it.</summary>
        public static string DataFile(string name)
        {
            if (string.IsNullOrEmpty(name) || name != Path.GetFileName(name))
            {
                throw new ArgumentException("Bad file name: " + name);
            }
            return Path.Combine(Folder, name);
        }

        /// <summary>Text of a file of the data folder, or null when it is not there.</summary>
        public static string ReadData(string name)
        {
            string path = DataFile(name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        /// <summary>Non-blank lines of a file of the data folder, split at ';' into at most count fields.</summary>
        public static List<string[]> ReadRows(string name, int count)
        {
            string text = ReadData(name) ?? "";
            return text.Split('\n')
                .Select(l => l.Trim())
                .Where(l => l.Length > 0)
                .Select(l => l.Split(new[] { ';' }, count))
                .ToList();
        }

        private static readonly object WriteLock = new object();

        public static void AppendData(string name, string line)
        {
            lock (WriteLock)
            {
                File.AppendAllText(DataFile(name), line + Environment.NewLine);
            }
        }
    }
}
