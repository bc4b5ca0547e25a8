using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Arcade.Net;
using Basics.Customer.Business;
using Basics.Customer.DataAccess.RefData;
using RefDataContext = Basics.Customer.Business.RefDataContext;
using Basics.Entities;
using Microsoft.Win32;
using Xunit;

namespace Basics.Tests
{
    /// <summary>The jobs that talk to the company's servers, run against the stand-in (ServerFixture).</summary>
    [Collection("Online")]
    public class OnlineTests
    {
        private static readonly BrandInfo Info = new BrandInfo { BrandCode = "Basics", BrandName = "BaSiCs", EmailLicenseManager = "licences@example.com", ExtensionSuffixChar = "s" };
        /// <summary>
        /// Login and password match the users.txt line the sign-in tests write; also the user of
        /// activation requests and saved traces.
        /// </summary>
        private static readonly User Jdoe = new User { UserName = "jdoe@example.com", UserPwd = "secret", UserCountry = new Country { CountryCode = "FR" } };
        private static readonly string LicenceFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BaSiCs", "BaSiCs.lics");

        private readonly ServerFixture _server;

        public OnlineTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// SecurityServices takes its key and IV as SecureString; this copies the text in one
        /// character at a time.
        /// </summary>
        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        private static SecurityServices Security()
        {
            // Each call builds a new instance from the same key, IV and brand.
            return new SecurityServices(Secure("online-key"), Secure("online-iv"), Brand.Basics, Info);
        }

        /// <summary>Plays the installer (its registry value) and removes the licence file: the next read makes a new evaluation.</summary>
        private static SecurityServices Installed(string installInfos)
        {
            var security = Security();
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\BaSiCs\Basics"))
            {
                // Stored encrypted by the same instance that the test then queries, either "INIT:"
                // or an install time from InstalledDaysAgo.
                key.SetValue("InstallInfos", security.EncryptString(installInfos));
            }
            File.Delete(LicenceFile);
            return security;
        }

        private static string InstalledDaysAgo(int days)
        {
            // RFC 1123 pattern in the invariant culture, which the test at 915 parses back; days 1
            // means installed one day before now.
            return DateTime.UtcNow.AddDays(-days).ToString("r", CultureInfo.InvariantCulture);
        }

        private static NetworkListener Listener()
        {
            // Default preferences: no web proxy.
            return Security().GetNetworkListener(new Preference());
        }

        /// <summary>A large local database generated on 2026-02-01, and the server's copy of 2026-03-01, named "Served".</summary>
        private RefDataServices DatedDatabase()
        {
            var services = TestDatabase.Create(large: true);
            // Under Mono the creation time the code compares is the older of the modification and change times.
            File.SetLastWriteTimeUtc(services.DatabasePath, new DateTime(2026, 2, 1, 0, 0, 0, DateTimeKind.Utc));
            // The server's copy is rebuilt as a large "Basics" database renamed "Served", so a
            // test can see which database LoadBrandInfo read.
            string served = _server.DataFile("RefData-Basics.sqlite");
            File.Delete(served);
            TestDatabase.Fill(served, true, "Basics");
            using (var repo = new MainDataRepository(served, string.Empty))
            {
                var brand = repo.Find<BrandInfo>("Basics");
                brand.BrandName = "Served";
                repo.Update(brand);
            }
            // One month after the local file time set above, so the server copy counts as newer.
            _server.Write("dbdate-Basics.txt", "2026-03-01");
            return services;
        }

        private static List<string> Messages(VersionningServices versions)
        {
            var messages = new List<string>();
            // Attached before the call under test so every message is kept in order; tests check
            // First and Last.
            versions.DownloadStatusChanged += (sender, e) => messages.Add(e.Message);
            return messages;
        }

        [Fact]
        public void ListenerIsConnectedWhileTheServerRuns()
        {
            string retour = "";

            // With the server up and no proxy, both listeners connect and retour stays empty.
            Assert.True(Listener().IsConnected);
            Assert.True(Security().GetNetworkListenerPreference(new Preference(), ref retour).IsConnected);
            Assert.Equal("", retour);
        }

        [Fact]
        public void WebProxyOfThePreferencesIsTakenOrRefused()
        {
            // Mono, like .NET, sends requests for a loopback address without the proxy: the server stays reachable.
            var pref = new Preference { UseWebProxy = true, WebProxyUrl = "http://127.0.0.1:3128/", ProxyPasswordRequired = true, ProxyUserName = "proxy", ProxyPassWord = "pwd" };
            string retour = "";

            // A proxy in the preferences is reported through retour as "PROXY_OK".
            Assert.True(Security().GetNetworkListenerPreference(pref, ref retour).IsConnected);
            Assert.Equal("PROXY_OK", retour);

            pref.WebProxyUrl = "no proxy address";
            // An unparsable proxy URL makes GetNetworkListenerPreference throw, while
            // GetNetworkListener with the same preferences still connects.
            Assert.Throws<UriFormatException>(() => Security().GetNetworkListenerPreference(pref, ref retour));
            Assert.True(Security().GetNetworkListener(pref).IsConnected);
        }

        [Fact]
        public void CallsFailWhenTheServerIsDown()
        {
            // Made while the server runs; its IsConnected is read only after the stop and must
            // then be false.
            var listener = Listener();
            var security = Installed("INIT:");
            _server.Stop();
            try
            {
                string code = "";
                Assert.False(listener.IsConnected);
                // The trace call fails with its own code, and the licence check returns
                // "ERR_CONNEXION_WS".
                Assert.False(new TraceServices(Brand.Basics, Info, new RefDataContext(), listener).UpdateTracesOnServer(new List<StandAloneTrace> { new StandAloneTrace() }, ref code));
                Assert.Equal("ERR_CONNEXION_WS_TRACE", code);
                Assert.Equal("ERR_CONNEXION_WS", security.CheckLicence(true, null));
            }
            finally
            {
                // Restarted in finally so the following tests of the collection find the server
                // running.
                _server.Start();
            }
        }

        [Fact]
        public void LicenceRequestsAreRefusedAndTheEvaluationStays()
        {
            string installed = InstalledDaysAgo(1);
            var security = Installed(installed);
            // Installed one day ago: still within the evaluation.
            Assert.Equal(LicenceType.Evaluation, security.CheckLicenceValidity());

            Assert.Equal("ERR_LICENSEREFUSED_REQUEST", security.RequestActivation(true, Jdoe, null));
            Assert.Equal("ERR_LICENSEREFUSED_REQUEST", security.RequestActivationOnline(true, Jdoe, null));
            Assert.Equal("ERR_LICENSEREFUSED_REQUEST", security.RequestCreateAccount(true, Jdoe, null));
            Assert.Equal("ERR_LICENSEUNKNOWN", security.CheckLicence(true, null));

            Assert.Equal(LicenceType.Evaluation, security.CheckLicenceValidity());
            var licence = security.GetLicenseInfo();
            // Expiry is the install time plus 30 days, e.g. installed one day ago gives 29 days
            // left. Both sides are compared in UTC because the "r" text is GMT.
            Assert.Equal(DateTime.Parse(installed, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).AddDays(30), licence.ExpirationDate.ToUniversalTime());
            Assert.Equal(Environment.UserName, licence.UserInfo.UserName);
        }

        [Fact]
        public void RenewalNearTheEndOfTheEvaluationAsksTheServer()
        {
            // Evaluation over, activation requested by file: ten days left until it is answered.
            var security = Installed(InstalledDaysAgo(50));
            // 50 days is past the 30-day evaluation.
            Assert.Equal(LicenceType.Expired, security.CheckLicenceValidity());
            string requestFile = Path.GetTempFileName();
            // false asks for the file request, written to requestFile, instead of the online one.
            Assert.Equal("OK_OFFLINE_OFFLINE_REQUEST", security.RequestActivation(false, Jdoe, requestFile));
            File.Delete(requestFile);

            // The renewal asks the server, which answers ERR_LICENSEUNKNOWN, returned with a
            // "NOTIF_" prefix.
            Assert.Equal("NOTIF_ERR_LICENSEUNKNOWN", security.CheckOrRenewLicense(true));
        }

        [Fact]
        public void RepresentativesContactsComeFromTheServer()
        {
            _server.Write("contacts-Basics.txt", "Jane Roe, +33 1 23 45 67 89");

            Assert.Equal("Jane Roe, +33 1 23 45 67 89", Security().RepresentativesContacts("Basics", 4, true));
        }

        [Fact]
        public void SignInTokenIsGivenToAKnownUserOnly()
        {
            // One "login;password" line: only this login and password are known.
            _server.Write("users.txt", "jdoe@example.com;secret");
            var security = Security();
            // GetToken takes the password protected with DPAPI for the current user, in base64.
            Func<string, string> protect = clear => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(clear), null, DataProtectionScope.CurrentUser));

            string url = security.GetUrl("Basics");
            Assert.Equal(_server.BaseUrl + "/Token/Basics", url);
            Assert.StartsWith(_server.BaseUrl + "/SignIn/Basics?token=", security.GetToken("Basics", "jdoe@example.com", protect("secret"), url));

            // A wrong password gets status 401 from the Token endpoint, which reaches the caller
            // as a WebException carrying the response.
            var refused = Assert.Throws<WebException>(() => security.GetToken("Basics", "jdoe@example.com", protect("guess"), url));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
        }

        [Fact]
        public void ForgottenPasswordIsSentToAKnownAddressOnly()
        {
            _server.Write("users.txt", "jdoe@example.com;secret");
            // A test database supplies the resource manager that SendForgotPassword takes.
            var resources = TestDatabase.Create().GetDBResourceManager();

            Assert.True(Security().SendForgotPassword("jdoe@example.com", resources));
            Assert.False(Security().SendForgotPassword("nobody@example.com", resources));
            // Exactly one line in mails.txt is for the known address, with brand name and licence
            // manager address from Info; the unknown address wrote nothing matching.
            Assert.Single(File.ReadAllLines(_server.DataFile("mails.txt")), l => l.StartsWith("To: jdoe@example.com; From: BaSiCs <licences@example.com>"));
        }

        [Fact]
        public void NewerApplicationIsDownloadedWithProgress()
        {
            var services = TestDatabase.Create();
            var versions = new VersionningServices(Brand.Basics, Info, new RefDataContext(), Listener());
            Version current = versions.GetAppVersion();
            // One major version above the running one, e.g. 3.6.x on the client gives "4.0" on the
            // server.
            _server.Write("version-Basics.txt", new Version(current.Major + 1, 0).ToString());
            _server.Write("BasicsBaSiCsUpdate.zip", "installer of the next version");
            // Any earlier local copy is deleted so the text read at 979 comes from this download.
            File.Delete(Path.Combine(Path.GetDirectoryName(services.DatabasePath), "BasicsBaSiCsUpdate.zip"));
            var messages = Messages(versions);

            versions.CheckNewVersionAvailable(services);

            Assert.Equal("installer of the next version", File.ReadAllText(versions.DownloadedFilePath));
            Assert.Equal(VersionningServices.NOTIF_NEWVERSIONAPPAVAILABLE, messages.First());
            Assert.Contains(HttpHelper.DOWNLOADING, messages);
            Assert.Equal(VersionningServices.NOTIF_APPLICATIONDOWNLOADED, messages.Last());
        }

        [Fact]
        public void NewerDatabaseIsDownloaded()
        {
            var services = DatedDatabase();
            var versions = new VersionningServices(Brand.Basics, Info, new RefDataContext(), Listener());
            // Same application version as the client, so only the database date can lead to a
            // download.
            _server.Write("version-Basics.txt", versions.GetAppVersion().ToString());
            // The server's date is earlier than the local file time set by DatedDatabase: nothing
            // is downloaded and no message is raised.
            _server.Write("dbdate-Basics.txt", "2026-01-15");
            var messages = Messages(versions);

            versions.CheckNewVersionAvailable(services);
            Assert.Null(versions.DownloadedFilePath);
            Assert.Empty(messages);

            _server.Write("dbdate-Basics.txt", "2026-03-01");
            versions.CheckNewVersionAvailable(services);
            Assert.Equal(Path.Combine(Path.GetDirectoryName(services.DatabasePath), "RefData-Basics.sqlite.tmp"), versions.DownloadedFilePath);
            Assert.Equal(VersionningServices.NOTIF_NEWCEDATABASEAVAILABLE, messages.First());
            Assert.Contains(HttpHelper.DOWNLOADING, messages);
        }

        [Fact]
        public void DownloadDatabaseFetchesTheServerCopy()
        {
            var services = DatedDatabase();
            var versions = new VersionningServices(Brand.Basics, Info, new RefDataContext(), Listener());
            var messages = Messages(versions);

            Assert.True(versions.DownloadDatabase(services));
            Assert.Equal(VersionningServices.NOTIF_NEWCEDATABASEAVAILABLE, messages.First());
            Assert.Contains(HttpHelper.DOWNLOADING, messages);
            // Raises NOTIF_BLCDOWNLOADED, which must then be the last message.
            versions.UpdateBLCStatusChange();
            Assert.Equal(VersionningServices.NOTIF_BLCDOWNLOADED, messages.Last());

            // A served copy without its brand row is deleted, and the download reports it.
            using (var repo = new MainDataRepository(_server.DataFile("RefData-Basics.sqlite"), string.Empty))
            {
                repo.Delete<BrandInfo>(b => true);
            }
            Assert.False(versions.DownloadDatabase(services));
            // After the refused download nothing is left: no path is kept and no .tmp file
            // remains.
            Assert.Null(versions.DownloadedFilePath);
            Assert.False(File.Exists(services.DatabasePath + ".tmp"));
        }

        [Fact]
        public void DownloadedDatabaseIsAppliedByLoadBrandInfo()
        {
            var services = DatedDatabase();
            var versions = new VersionningServices(Brand.Basics, Info, new RefDataContext(), Listener());
            var messages = Messages(versions);

            Assert.True(versions.DownloadDatabase(services));
            Assert.Equal(VersionningServices.NOTIF_CEDATABASEDOWNLOADED, messages.Last());
            Assert.True(File.Exists(services.DatabasePath + ".tmp"));

            // LoadBrandInfo applies the pending .tmp first, so it reads the server's brand name
            // and removes the file.
            Assert.Equal("Served", services.LoadBrandInfo().BrandName);
            Assert.False(File.Exists(services.DatabasePath + ".tmp"));
        }

        [Fact]
        public void TracesAreSentAndMarkedSent()
        {
            var services = TestDatabase.Create();
            var license = new LicenseInfo { MachineName = "PC1", MachineDomainName = "DOMAIN" };
            services.SaveTraceData(license, Jdoe, "first sizing", TraceType.Sizing, "Basics", null, "3.6.0");
            services.SaveTraceData(license, Jdoe, "second sizing", TraceType.Sizing, "Basics", null, "3.6.0");
            var ids = services.LoadTraceData().Select(t => t.UserTraceId.ToString()).ToList();
            var traces = new TraceServices(Brand.Basics, Info, new RefDataContext(), Listener());
            var messages = new List<string>();
            traces.DownloadStatusChanged += (sender, e) => messages.Add(e.Message);

            traces.SendTraceToServer(services);

            // Sent traces are removed from the local database, and exactly one NOTIF_TRACEUPDATED
            // message is raised.
            Assert.Empty(services.LoadTraceData());
            Assert.Equal(new[] { TraceServices.NOTIF_TRACEUPDATED }, messages);
            string received = File.ReadAllText(_server.DataFile("traces.txt"));
            Assert.All(ids, id => Assert.Contains(id + ";", received));

            string code = "";
            var single = new StandAloneTrace { UserTraceId = Guid.NewGuid(), TraceType = "Licence" };
            // A direct send of one trace succeeds and leaves code empty.
            Assert.True(traces.UpdateTracesOnServer(new List<StandAloneTrace> { single }, ref code));
            Assert.Equal("", code);
            Assert.Contains(single.UserTraceId + ";", File.ReadAllText(_server.DataFile("traces.txt")));
        }

        [Fact]
        public void DocumentLinksAreBuiltFromTheServerAnswers()
        {
            // Rows are key;DocumentType;Language;Title;URL. "sbh" rows answer the product range
            // query, and the "EL-A1" row answers the part number query.
            _server.Write("documents.txt", string.Join("\n",
                "sbh;Documents/Product_brochure;English;SBH brochure;http://127.0.0.1/docs/sbh-en.pdf",
                "sbh;Documents/Product_brochure;French;SBH brochure;http://127.0.0.1/docs/sbh-fr.pdf",
                "sbh;Documents/Internal_memo;English;Memo;http://127.0.0.1/docs/memo.pdf",
                "EL-A1;Reports/Test_report;English;SBH 11 test report;http://127.0.0.1/docs/el-a1.pdf"));
            // URL patterns the service fills in: brand and range link for Links, and brand,
            // designation and part number for DocReports.
            var context = new RefDataContext
            {
                LstParameters = new List<Parameter>
                {
                    new Parameter { ParCode = "LINK_DOC_URL_BASICS", ParValue = _server.BaseUrl + "/Links/?brand={0}&productrange={1}" },
                    new Parameter { ParCode = "API_DOC_REPORT_URL", ParValue = _server.BaseUrl + "/DocReports/?brand={0}&cellDesignation={1}&cellPn={2}" }
                }
            };
            var sheet = new CellDataSheet
            {
                CellRange = new CellRange { RangeCode = "SBH-LINKS", RangeCodeLink = "sbh" },
                Element = new Element { EquippedElementPartNumber = "EL-A1", EquippedElementDesignation = "SBH 11" }
            };

            DataTable table = new LinkDocumentService(sheet, Brand.Basics, Info, context).GenerateLinkDocuments(new User { Profile = new Profile() });

            var rows = table.Rows.Cast<DataRow>().ToList();
            // The first row is the data sheet. Each document type follows as a row of its own (the
            // part after '/'), then a row per title; the Internal_memo link the server returns is
            // absent.
            Assert.Equal(new[] { "Cell Data sheet", "Product_brochure", "SBH brochure", "Test_report", "SBH 11 test report" }, rows.Select(r => (string)r["Document"]));
            // The brochure title row keeps one URL per language column, so French holds the French
            // link.
            Assert.Equal("http://127.0.0.1/docs/sbh-fr.pdf", rows[2]["French"]);
            Assert.Equal("http://127.0.0.1/docs/el-a1.pdf", rows[4]["English"]);
        }
    }
}
