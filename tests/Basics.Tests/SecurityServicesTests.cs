/*
 * Drives SecurityServices without a licence server, across licence start, expiry and recovery,
 * offline request files, preferences and user data, run bookkeeping in the registry, about
 * information and encryption round trips. Each test instance first wipes the licence and
 * preference files and the registry values the service reads. It then plays the installer where
 * needed and checks both the returned values and what landed on disk, decrypting with the same
 * service. Keys and IVs differ only in the tests that show a mismatch fails. Because the files and
 * registry values are machine- and user-wide, Dispose removes them again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using Arcade.Tools;
using Basics.Customer.Business;
using Basics.Entities;
using Microsoft.Win32;
using Xunit;

namespace Basics.Tests
{
    /// <summary>
    /// SecurityServices on its offline side, built as its callers build it. The tests only play the installer
    /// (the encrypted InstallInfos value); the licence and preference files are the ones the code writes.
    /// </summary>
    public class SecurityServicesTests : IDisposable
    {
        /// <summary>
        /// The same subkey is used under the local machine for the installer's value and under the
        /// current user for the run values.
        /// </summary>
        private const string RegistryKey = @"Software\BaSiCs\Basics";
        private static readonly CultureInfo EnUs = new CultureInfo("en-US");

        // Spelled as the code spells them (MONO_IOMAP maps the backslashes), so the tests look where the code looks.
        private static readonly string LicFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\BaSiCs";
        private static readonly string PrefFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\BaSiCs";
        private static readonly string LicFile = LicFolder + @"\BaSiCs.lics";
        private static readonly string PrefFile = PrefFolder + @"\BaSiCs.prfs";
        /// <summary>
        /// A temporary folder, unique to each test instance, for the request and encrypted files
        /// the tests name themselves.
        /// </summary>
        private readonly string _workDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "basics-security-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with no licence,
        /// preferences or registry values left by another; AppHost.Start runs before anything
        /// touches the service.
        /// </summary>
        public SecurityServicesTests()
        {
            AppHost.Start();
            CleanUp();
            Directory.CreateDirectory(_workDir);
        }

        public void Dispose()
        {
            CleanUp();
            Directory.Delete(_workDir, true);
        }

        /// <summary>
        /// Deletes the files matching the patterns in each folder that exists, then the registry
        /// values.
        /// </summary>
        private static void CleanUp()
        {
            // The code also spells the folder "Basics"; when both spellings exist, Mono writes the preference file there.
            string otherSpelling = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Basics";
            foreach (var folder in new[] { LicFolder, PrefFolder, otherSpelling })
            {
                if (!Directory.Exists(folder)) continue;
                // The file and the dated copies the code keeps of a file it could not read.
                foreach (var f in Directory.GetFiles(folder, "*BaSiCs.lics").Concat(Directory.GetFiles(folder, "*BaSiCs.prfs")))
                {
                    File.Delete(f);
                }
            }
            // A missing key yields null and is skipped, and DeleteValue with false does not throw
            // when the value is absent.
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryKey, true))
            {
                key?.DeleteValue("InstallInfos", false);
            }
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKey, true))
            {
                key?.DeleteValue("LastRunDate", false);
                key?.DeleteValue("ExecTime", false);
            }
        }

        /// <summary>
        /// Copies the text into a read-only SecureString, the form the service constructor takes
        /// for the key and the IV.
        /// </summary>
        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (char c in text) secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// The default key and IV are the same on every call, so separate instances can read each
        /// other's files; other values give a service that cannot.
        /// </summary>
        private static SecurityServices NewService(string key = "basics-key", string iv = "basics-iv")
        {
            var brandInfo = new BrandInfo { BrandCode = "Basics", BrandName = "BaSiCs", ExtensionSuffixChar = "s", EmailLicenseManager = "licences@example.com" };
            return new SecurityServices(Secure(key), Secure(iv), Brand.Basics, brandInfo);
        }

        /// <summary>What the installer leaves: an encrypted "INIT:" marker or an install date in RFC1123 form.</summary>
        private static void PlayInstaller(SecurityServices svc, string installInfos)
        {
            // CreateSubKey opens the key, or creates it if it is missing.
            using (var key = Registry.LocalMachine.CreateSubKey(RegistryKey))
            {
                // Encrypted with the given service's key, so a service with another key finds the
                // value unreadable.
                key.SetValue("InstallInfos", svc.EncryptString(installInfos));
            }
        }

        private static void PlayInstaller(SecurityServices svc, DateTime installDateUtc)
        {
            // Formatted with "r" in en-US, the same culture the tests use to parse stored dates.
            PlayInstaller(svc, installDateUtc.ToString("r", EnUs));
        }

        private static LicenseInfo ReadLicenceFile(SecurityServices svc, string file)
        {
            // The files are stored encrypted: they are decrypted with the service's key, then
            // deserialized from XML.
            return XmlHelper.DeserializeString<LicenseInfo>(svc.DecryptString(File.ReadAllText(file)));
        }

        private static string UserValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKey))
            {
                return key?.GetValue(name) as string;
            }
        }

        private static void SetUserValue(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>A service with an evaluation licence started from an install date of yesterday.</summary>
        private static SecurityServices WithEvaluation()
        {
            // An install date of yesterday keeps the licence inside its evaluation period.
            var svc = NewService();
            PlayInstaller(svc, DateTime.UtcNow.AddDays(-1));
            svc.CheckLicenceValidity();
            return svc;
        }

        private static RefDataContext LoadReferenceData(out RefDataServices refSrv)
        {
            refSrv = TestDatabase.Create();
            return refSrv.LoadRefData(new Profile { ProfileID = 7, ProfileName = "Small customer", CustomerProfile = true }, null, new Preference { IetfLanguageTag = "en-US" });
        }

        #region Licence

        [Fact]
        public void CheckLicenceValidity_FirstRunStartsEvaluationAndLaterRunReadsItBack()
        {
            var svc = NewService();
            PlayInstaller(svc, "INIT:3.6.0");

            // A marker instead of a date means a first run.
            Assert.Equal(LicenceType.Evaluation, svc.CheckLicenceValidity());

            // The installer's marker is replaced by the install date, and the licence is saved encrypted.
            DateTime installDate = DateTime.Parse(svc.DecryptString((string)Registry.LocalMachine.OpenSubKey(RegistryKey).GetValue("InstallInfos")), EnUs, DateTimeStyles.AdjustToUniversal);
            // Allows five minutes of slack for the write made during the call.
            Assert.InRange(installDate, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow);
            // The file's text lacks the XML element name, so it is not stored as plain XML.
            Assert.DoesNotContain("LicenseInfo", File.ReadAllText(LicFile));
            LicenseInfo saved = ReadLicenceFile(svc, LicFile);
            Assert.Equal(LicenceType.Evaluation, saved.LicenseType);
            Assert.Equal(installDate, saved.InstallationDate, TimeSpan.FromSeconds(1));
            // Expiry is 43200 minutes (30 days) after the install date.
            Assert.Equal(saved.InstallationDate.AddMinutes(43200), saved.ExpirationDate);
            // The marker's three-part version comes back with a fourth part of zero.
            Assert.Equal("3.6.0.0", saved.AppVersion);
            Assert.Equal(Environment.MachineName, saved.MachineName);
            Assert.False(string.IsNullOrEmpty(saved.ProcessorIds));
            Assert.Equal(Environment.UserName, saved.UserInfo.UserName);
            Assert.Equal(7, saved.UserInfo.Profile.ProfileID);

            // A second service reads back the saved licence instead of starting a new one: the id
            // is the same, and the file keeps it.
            var later = NewService();
            Assert.Equal(LicenceType.Evaluation, later.CheckLicenceValidity());
            Assert.Equal(saved.LicenseId, later.GetLicenseInfo().LicenseId);
            Assert.Equal(saved.LicenseId, ReadLicenceFile(svc, LicFile).LicenseId);
        }

        [Fact]
        public void CheckLicenceValidity_EvaluationPastItsPeriodIsRecordedExpired()
        {
            var svc = NewService();
            // Forty days ago is past the 30-day period, so the licence starts out expired.
            PlayInstaller(svc, DateTime.UtcNow.AddDays(-40));

            Assert.Equal(LicenceType.Expired, svc.CheckLicenceValidity());
            Assert.Equal(LicenceType.Expired, ReadLicenceFile(svc, LicFile).LicenseType);
            // The expired state is stored and read again by a fresh instance, rather than a new
            // evaluation being started.
            Assert.Equal(LicenceType.Expired, NewService().CheckLicenceValidity());
        }

        [Fact]
        public void CheckLicenceValidity_WithoutValidInstallerValueFails()
        {
            var svc = NewService();
            // There is no InstallInfos value at all.
            var missing = Assert.Throws<ApplicationException>(() => svc.CheckLicenceValidity());
            Assert.Equal("Error_InstallInfosMissed", missing.Message);

            // Written with another key: it cannot be read.
            PlayInstaller(NewService("other-key", "other-iv"), DateTime.UtcNow);
            var invalid = Assert.Throws<ApplicationException>(() => svc.CheckLicenceValidity());
            Assert.Equal("Error_InstallInfosInvalid", invalid.Message);
            // Neither failure leaves a licence file behind.
            Assert.False(File.Exists(LicFile));
        }

        [Fact]
        public void CheckLicenceValidity_UnreadableLicenceFileIsKeptAsideAndReplaced()
        {
            var svc = NewService();
            PlayInstaller(svc, DateTime.UtcNow.AddDays(-1));
            Directory.CreateDirectory(LicFolder);
            // Not a cipher, so the service cannot read it.
            File.WriteAllText(LicFile, "not a licence");

            Assert.Equal(LicenceType.Evaluation, svc.CheckLicenceValidity());

            // The unreadable file is kept under a name ending in "_BaSiCs.lics" before a new
            // evaluation replaces it.
            string copy = Directory.GetFiles(LicFolder, "*_BaSiCs.lics").Single();
            Assert.Equal("not a licence", File.ReadAllText(copy));
            Assert.Equal(LicenceType.Evaluation, ReadLicenceFile(svc, LicFile).LicenseType);
        }

        [Fact]
        public void RenewAndDeleteLicenseFile_StartANewEvaluation()
        {
            var svc = WithEvaluation();
            LicenseInfo first = ReadLicenceFile(svc, LicFile);

            // Offline, there is nothing to check or renew.
            Assert.Equal(string.Empty, svc.CheckOrRenewLicense(false));
            Assert.Equal(first.LicenseId, ReadLicenceFile(svc, LicFile).LicenseId);

            // Renewing issues a new licence id but keeps the install date.
            Assert.Equal(LicenceType.Evaluation, svc.RenewLicense());
            LicenseInfo renewed = ReadLicenceFile(svc, LicFile);
            Assert.NotEqual(first.LicenseId, renewed.LicenseId);
            Assert.Equal(first.InstallationDate, renewed.InstallationDate);

            // The file is read again right after deletion, so DeleteLicenseFile leaves behind a
            // new evaluation licence with yet another id.
            svc.DeleteLicenseFile();
            LicenseInfo restarted = ReadLicenceFile(svc, LicFile);
            Assert.NotEqual(renewed.LicenseId, restarted.LicenseId);

            // CryptLicense gives the same cipher form as the licence file.
            LicenseInfo decrypted = XmlHelper.DeserializeString<LicenseInfo>(svc.DecryptString(svc.CryptLicense(restarted)));
            Assert.Equal(restarted.LicenseId, decrypted.LicenseId);
            Assert.Equal(restarted.ExpirationDate, decrypted.ExpirationDate);
        }

        #endregion

        #region Offline requests

        /// <summary>
        /// A customer whose user name has surrounding spaces, to show that requests trim it.
        /// </summary>
        private static User Customer()
        {
            return new User { UserName = " jdoe@example.com ", UserPwd = "pwd", UserFirstName = "Jane", UserLastName = "Doe", UserPhone = "0102030405", UserCompany = "ACME", UserCountry = new Country { CountryCode = "FR", Name = "France" } };
        }

        [Fact]
        public void OfflineRequests_WriteTheRequestFileAndKeepItAsLicence()
        {
            var svc = WithEvaluation();
            LicenseInfo evaluation = ReadLicenceFile(svc, LicFile);
            string activation = System.IO.Path.Combine(_workDir, "activation.req");

            // The request goes into the given file and reuses the current licence id.
            Assert.Equal("OK_OFFLINE_OFFLINE_REQUEST", svc.RequestActivation(false, Customer(), activation));
            LicenseInfo sent = ReadLicenceFile(svc, activation);
            Assert.Equal(evaluation.LicenseId, sent.LicenseId);
            // The trimmed user name also becomes the e-mail address.
            Assert.Equal("jdoe@example.com", sent.UserInfo.UserName);
            Assert.Equal("jdoe@example.com", sent.UserInfo.UserEmail);
            Assert.Equal("ACME", sent.UserInfo.UserCompany);
            Assert.Equal("FR", sent.UserInfo.UserCountry.CountryCode);
            Assert.Equal(LicenceStatus.OffLine, sent.LicenseStatus);
            Assert.Equal(RequestSource.Offline, sent.RequestSource);
            // The receiving address comes from the brand info given to the service.
            Assert.Equal("licences@example.com", sent.ReceivingEmail);
            // A request gets its own 30 days, counted from the request date.
            Assert.Equal(sent.RequestDate.Value.AddMinutes(43200), sent.ExpirationDate);
            // The request file and the licence file hold the same text, so the stored licence is
            // now the request.
            Assert.Equal(File.ReadAllText(activation), File.ReadAllText(LicFile));

            // Sent again as it stands.
            string again = System.IO.Path.Combine(_workDir, "again.req");
            Assert.Equal("OK_OFFLINE_OFFLINE_REQUEST", svc.RequestActivationOffLine(false, Customer(), again));
            Assert.Equal(File.ReadAllText(LicFile), File.ReadAllText(again));

            // An account creation starts from a new evaluation.
            string creation = System.IO.Path.Combine(_workDir, "creation.req");
            Assert.Equal("OK_CREATED_OFFLINE_REQUEST", svc.RequestCreateAccount(false, Customer(), creation));
            LicenseInfo created = ReadLicenceFile(svc, creation);
            // The created licence has a new id and status Created, and it also becomes the stored
            // licence.
            Assert.NotEqual(evaluation.LicenseId, created.LicenseId);
            Assert.Equal(LicenceStatus.Created, created.LicenseStatus);
            Assert.Equal("Jane", created.UserInfo.UserFirstName);
            Assert.Equal("jdoe@example.com", created.UserInfo.UserEmail);
            Assert.Equal(created.LicenseId, ReadLicenceFile(svc, LicFile).LicenseId);
        }

        [Fact]
        public void OfflineRequestsAndCheckWithoutFileNameAreRefused()
        {
            var svc = WithEvaluation();

            // A blank, null or empty file name returns an error code for each kind of request
            // instead of throwing.
            Assert.Equal("ERR_FILE_REQUEST_OFFLINE_REQUEST", svc.RequestActivation(false, Customer(), " "));
            Assert.Equal("ERR_FILE_REQUEST_OFFLINE_REQUEST", svc.RequestActivationOffLine(false, Customer(), null));
            Assert.Equal("ERR_FILE_CREATE_OFFLINE_REQUEST", svc.RequestCreateAccount(false, Customer(), ""));
            Assert.Equal("ERR_FILE_CHECK_OFFLINE", svc.CheckLicence(false, ""));
            // Nothing was requested: the licence keeps the status of a new evaluation.
            Assert.Equal(LicenceStatus.Expired, ReadLicenceFile(svc, LicFile).LicenseStatus);
            // No request date is set, since nothing was sent.
            Assert.Null(ReadLicenceFile(svc, LicFile).RequestDate);
        }

        [Fact]
        public void CheckLicence_ReportsWhatTheLicenceFileHolds()
        {
            var svc = WithEvaluation();
            string unreadable = System.IO.Path.Combine(_workDir, "unreadable.lic");
            File.WriteAllText(unreadable, "not a licence");
            // A file that does not decrypt to a licence gives the invalid-file code.
            Assert.Equal("ERR_INVALIDFILE_OFFLINE", svc.CheckLicence(false, unreadable));

            // A request holds no answer of the licence server.
            string request = System.IO.Path.Combine(_workDir, "activation.req");
            svc.RequestActivation(false, Customer(), request);
            Assert.Equal("ERR_MISSINGRET_OFFLINE_OFFLINE", svc.CheckLicence(false, request));
        }

        #endregion

        #region User and preferences

        [Fact]
        public void LoadPreferences_WithoutFileSavesDefaultsThenReadsBackWhatWasSaved()
        {
            // The UI culture is changed for this test and put back in finally, so other tests keep
            // theirs.
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // With no preference file, the defaults take their language from the UI culture.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                var svc = NewService();

                // The defaults are the highest price list, packed type "2" and graph thickness 5,
                // and they are saved at once.
                Preference first = svc.LoadPreferences();
                Assert.Equal(PriceList.Highest, first.PriceListID);
                Assert.Equal("2", first.PackedTypeReference);
                Assert.Equal(5, first.GraphThickness);
                Assert.Equal("de-DE", XmlHelper.DeserializeFile<Preference>(PrefFile).IetfLanguageTag);
                // Read back, only English and French are offered.
                Assert.Equal("en-US", NewService().LoadPreferences().IetfLanguageTag);

                first.IetfLanguageTag = "fr-FR";
                first.PriceListID = PriceList.Lowest;
                first.GraphThickness = 3;
                // Saving returns true, and a fresh service reads the changed values back.
                Assert.True(svc.SavePreferences(first));
                Preference read = NewService().LoadPreferences();
                Assert.Equal("fr-FR", read.IetfLanguageTag);
                Assert.Equal(PriceList.Lowest, read.PriceListID);
                Assert.Equal(3, read.GraphThickness);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void LoadPreferences_CorruptedFileIsKeptAsideAndReplacedByDefaults()
        {
            Directory.CreateDirectory(PrefFolder);
            // Cut-off XML that cannot be deserialized.
            File.WriteAllText(PrefFile, "<Preference><GraphThickness>");

            // The defaults replace it, with thickness 5.
            Assert.Equal(5, NewService().LoadPreferences().GraphThickness);

            // The broken file is kept aside under a name ending in "_BaSiCs.prfs", with its text
            // unchanged.
            string copy = Directory.GetFiles(PrefFolder, "*_BaSiCs.prfs").Single();
            Assert.Equal("<Preference><GraphThickness>", File.ReadAllText(copy));
            Assert.Equal(5, XmlHelper.DeserializeFile<Preference>(PrefFile).GraphThickness);
        }

        [Fact]
        public void LoadUserData_GivesTheLicenceUserWithPreferencesAndStaffCurrentProfile()
        {
            // The evaluation comes first, since the user data comes from the licence.
            var svc = WithEvaluation();
            var salesman = new Profile { ProfileID = 3, ProfileName = "Salesman", GallaviaProfile = true };
            // The original profile 1 is flagged GallaviaProfile, so the saved current profile 3 is
            // the one returned.
            svc.SavePreferences(new Preference { PriceListID = PriceList.Highest, IetfLanguageTag = "fr-FR", OriginalProfile = new Profile { ProfileID = 1, GallaviaProfile = true }, CurrentProfile = salesman });

            User user = svc.LoadUserData();
            // The user name comes from the licence, the language from the saved preferences.
            Assert.Equal(Environment.UserName, user.UserName);
            Assert.Equal("fr-FR", user.Preference.IetfLanguageTag);
            Assert.Equal(3, user.Profile.ProfileID);

            // A customer keeps the profile of the licence.
            svc.SavePreferences(new Preference { PriceListID = PriceList.Highest, IetfLanguageTag = "en-US", OriginalProfile = new Profile { ProfileID = 7, CustomerProfile = true }, CurrentProfile = salesman });
            // With a customer original profile, the current profile is ignored and the licence's
            // profile 7 is returned.
            Assert.Equal(7, svc.LoadUserData().Profile.ProfileID);
        }

        [Fact]
        public void GetLastRunDate_GivesThePreviousRunAndRefusesOneInTheFuture()
        {
            var svc = NewService();

            // On a first run, no stored value gives DateTime.MinValue, and the current UTC time is
            // stored encrypted.
            Assert.Equal(DateTime.MinValue, svc.GetLastRunDate());
            DateTime stored = DateTime.Parse(svc.DecryptString(UserValue("LastRunDate")), EnUs);
            Assert.InRange(stored, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow);
            // The next call returns the stored value.
            Assert.Equal(stored, svc.GetLastRunDate());

            // The machine clock was put back.
            SetUserValue("LastRunDate", svc.EncryptString(DateTime.UtcNow.AddDays(1).ToString(EnUs)));
            // A stored date in the future throws with this message key.
            Assert.Equal("ErrMsgInvalidDateTime", Assert.Throws<ApplicationException>(() => svc.GetLastRunDate()).Message);
        }

        [Fact]
        public void StoreExecutionTime_AddsTheRunToTheStoredMinutes()
        {
            var svc = NewService();

            // A stopwatch that was never started has zero elapsed time, so the stored total
            // becomes "0".
            svc.StoreExecutionTime(new Stopwatch());
            Assert.Equal("0", svc.DecryptString(UserValue("ExecTime")));

            SetUserValue("ExecTime", svc.EncryptString("75"));
            // A run of a few milliseconds adds no whole minute, so 75 stays 75.
            svc.StoreExecutionTime(Stopwatch.StartNew());
            Assert.Equal("75", svc.DecryptString(UserValue("ExecTime")));
        }

        [Fact]
        public void GetAboutInfo_GivesTheLicenceAndOnRequestVersionsAndDataDates()
        {
            var svc = WithEvaluation();
            LicenseInfo licence = ReadLicenceFile(svc, LicFile);

            // Without the second argument, only the licence and machine fields are filled, and
            // AppVersion stays null.
            var about = svc.GetAboutInfo("Basics");
            Assert.Equal(licence.LicenseId, about.LicenseId);
            Assert.Equal(LicenceType.Evaluation, about.LicenseType);
            // The about date is the licence's UTC expiry shown in local time.
            Assert.Equal(licence.ExpirationDate.ToLocalTime(), about.ExpirationDate);
            Assert.Equal(Environment.UserName, about.UserName);
            Assert.Equal(Environment.MachineName, about.MachineName);
            Assert.Null(about.AppVersion);

            RefDataContext refDataCtx = LoadReferenceData(out RefDataServices refSrv);
            // With true, plus the services and the loaded context, versions and data dates are
            // added; the edition and reference data dates come from the loaded lists.
            var full = svc.GetAboutInfo("Basics", true, refSrv, refDataCtx);
            Assert.Equal("Basics", full.BrandLabel);
            Assert.Equal(new Version(3, 6, 0, 0), full.AppVersion);
            // The business version is that of the assembly SecurityServices is defined in.
            Assert.Equal(typeof(SecurityServices).Assembly.GetName().Version, full.BusinessVersion);
            Assert.Equal(new DateTime(2026, 1, 15), full.EditionDataDate);
            Assert.Equal(new Version(3, 6, 0), full.EditionDataVersion);
            Assert.Equal(new DateTime(2026, 2, 1), full.RefDataDate);

            // Without the loaded lists, the date of the database file.
            Assert.Equal(File.GetCreationTime(refSrv.DatabasePath), svc.GetAboutInfo("Basics", true, refSrv).RefDataDate);
        }

        [Fact]
        public void InitFinancialConsideration_FillsThenCompletesTheFinancialOperations()
        {
            // The reference data supplies the financial operations; no licence is set up for this
            // test.
            RefDataContext refDataCtx = LoadReferenceData(out _);
            var svc = NewService();
            var pref = new Preference { IetfLanguageTag = "en-US" };

            // An empty preference gets a financial block holding the reference operations 1 and 2.
            svc.InitFinancialConsideration(refDataCtx, pref, null);
            Assert.Equal(new[] { 1, 2 }, pref.FinancialBlock.Operations.Select(o => o.TcoOperationID).OrderBy(id => id));

            // A block as long as the reference one is completed, the user's own operations kept.
            pref.FinancialBlock.Operations = new List<TcoOperation> { pref.FinancialBlock.Operations.First(o => o.TcoOperationID == 1), new TcoOperation { TcoOperationID = 99, TcoOperationTypeReference = "FinancialConsideration" } };
            svc.InitFinancialConsideration(refDataCtx, pref, null);
            // The kept operations stay first, in their order, and the missing reference operation
            // 2 is appended after them.
            Assert.Equal(new[] { 1, 99, 2 }, pref.FinancialBlock.Operations.Select(o => o.TcoOperationID));
        }

        #endregion

        #region Encryption

        [Fact]
        public void EncryptStringAndPrice_RoundTripWithTheSameKeyOnly()
        {
            var svc = NewService();
            var other = NewService("other-key", "other-iv");
            // Plain text shaped like the dates the registry values hold.
            const string plain = "Fri, 18 Dec 2026 10:00:00 GMT";

            string cipher = svc.EncryptString(plain);
            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, svc.DecryptString(cipher));
            // A wrong key, or input that is not a cipher, gives null rather than an exception.
            Assert.Null(other.DecryptString(cipher));
            Assert.Null(svc.DecryptString("not a cipher"));
            // An empty string encrypts to null.
            Assert.Null(svc.EncryptString(""));

            // A price is encrypted as the text of its number, so DecryptString can read it too.
            string price = svc.CryptPrice(svc.GetEncryptionHelper(), 1234.56);
            Assert.Equal("1234.56", svc.DecryptString(price));
            Assert.Equal(1234.56, svc.DecryptPrice(svc.GetDecryptionHelper(), price));
            // A null price decodes to -1.
            Assert.Equal(-1, svc.DecryptPrice(svc.GetDecryptionHelper(), null));
            // Unlike DecryptString, a wrong key here throws a CryptographicException.
            Assert.ThrowsAny<CryptographicException>(() => other.DecryptPrice(other.GetDecryptionHelper(), price));
        }

        [Fact]
        public void EncryptFiles_RoundTripWithTheSameKeyOnly()
        {
            var svc = NewService();
            string plainFile = System.IO.Path.Combine(_workDir, "plain.txt");
            string cipherFile = System.IO.Path.Combine(_workDir, "plain.txt.enc");
            // The accented characters check that the text survives the round trip unchanged.
            File.WriteAllText(plainFile, "Ligne 1 : batterie\nLigne 2 : chargée");

            string cipher = svc.EncryptTextFile(plainFile);
            Assert.DoesNotContain("Ligne", cipher);
            File.WriteAllText(cipherFile, cipher);
            Assert.Equal(File.ReadAllText(plainFile), svc.DecryptTextFile(cipherFile));
            // Decrypting a text file with a wrong key throws.
            Assert.ThrowsAny<CryptographicException>(() => NewService("other-key", "other-iv").DecryptTextFile(cipherFile));

            string bigFile = System.IO.Path.Combine(_workDir, "big.bin");
            string bigCipher = bigFile + ".enc";
            string bigBack = bigFile + ".back";
            // 3 MiB plus 5 bytes of seeded random data, so the size does not end on a megabyte
            // boundary and each run uses the same bytes.
            var data = new byte[3 * 1024 * 1024 + 5];
            new Random(7).NextBytes(data);
            File.WriteAllBytes(bigFile, data);

            svc.EncryptBigFile(bigFile, bigCipher);
            // The first 64 bytes differ from the input, so the output is not a copy.
            Assert.NotEqual(data.Take(64), File.ReadAllBytes(bigCipher).Take(64));
            svc.DecryptBigFile(bigCipher, bigBack);
            // Decrypting restores every byte.
            Assert.Equal(data, File.ReadAllBytes(bigBack));
        }

        #endregion
    }
}
