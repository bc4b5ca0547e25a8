/*
 * Keeps a license file, a per-user preferences file and a few registry values for one brand, and
 * runs license activation either through web services or through files exchanged offline. When the
 * license file is missing or unreadable, an evaluation license is built from the encrypted install
 * date in the registry and this machine's processor and network card ids, then saved. The private
 * CheckLicenceValidity overload turns a stored license into an effective type by checking dates
 * and comparing its hardware fingerprint with this machine's. License text, registry values and
 * prices are all encrypted with AES helpers built from the same key and IV passed to the
 * constructor. The last license read is cached in a static field that all instances share, and
 * ReadLicenceInfo(true) refreshes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Text;
using System.Threading;

using Arcade.Cryptography;
using Arcade.Net;
using Arcade.Tools;

using Basics.Customer.Business.LicenseSvcProxy;

using log4net;
using Basics.Customer.Business.Helpers;

using Microsoft.VisualBasic.Devices;
using Basics.Customer.Business.SecuritySvcProxy;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Basics.Customer.Business.PasswordSvcProxy;
using Basics.Customer.Business.Models;
using Basics.Entities;
using Basics.CoreServices.Common;

namespace Basics.Customer.Business
{
    public class SecurityServices : BaseServices
    {
        #region private fields

        /// <summary>
        /// Built lazily by the private validity check through GenerateEvaluation. It holds this
        /// machine's fingerprint, which every stored license is compared against. Because it is
        /// static and only set while null, it is shared by all instances and keeps its first value
        /// for the life of the process.
        /// </summary>
        private static LicenseInfo _expectedLicInfo;

        /// <summary>
        /// Codes returned by the offline paths when no connection is available and no file name was
        /// given.
        /// </summary>
        private const string ERR_FILE_REQUEST_OFFLINE = "ERR_FILE_REQUEST_OFFLINE";
        private const string ERR_FILE_CREATE_OFFLINE = "ERR_FILE_CREATE_OFFLINE";
        private const string ERR_FILE_RENEW_OFFLINE = "ERR_FILE_RENEW_OFFLINE";
        private const string ERR_FILE_CHECK_OFFLINE = "ERR_FILE_CHECK_OFFLINE";

        /// <summary>
        /// Returned by RequestOfflineActivation when writing the request file or the local license
        /// throws.
        /// </summary>
        private const string ERR_ACTIVATION_SAVINGFILE = "ERR_ACTIVATION_SAVINGFILE";
        private const string ERR_CREATION_SAVINGFILE = "ERR_CREATION_SAVINGFILE";

        /// <summary>
        /// Returned by CallOnlineService for any failure other than ApplicationException.
        /// </summary>
        private const string ERR_CONNEXION_WS = "ERR_CONNEXION_WS";
        /// <summary>
        /// Takes one argument and is upper-cased by callers, so "INVALIDFILE" becomes
        /// "ERR_INVALIDFILE".
        /// </summary>
        private const string ERR_INVALIDLICENSE = "ERR_{0}";

        /// <summary>
        /// The first argument is the license status and the second the request source, so Created
        /// and Offline give "OK_CREATED_OFFLINE" after upper-casing.
        /// </summary>
        private const string OK_LICENSESTATUS = "OK_{0}_{1}";
        private readonly ILog _log = LogManager.GetLogger(typeof(SecurityServices));
        private readonly string _prefFilePath;
        private readonly string _licFilePath;
        /// <summary>
        /// Registry subkey that holds brand-named keys: InstallInfos under the local machine hive,
        /// and LastRunDate and ExecTime under the current user hive.
        /// </summary>
        private readonly string _applicationRegistryKey;
        /// <summary>
        /// The key and IV secrets go to every encryption and decryption helper, together with the
        /// sizes 256 and 128 declared beside them.
        /// </summary>
        private readonly SecureString _passwordKey;
        private readonly int _keySize = 256;
        private readonly SecureString _passwordIV;
        private readonly int _IVSize = 128;
        /// <summary>
        /// Static cache of the last license read, returned by ReadLicenceInfo(bool) unless a
        /// re-read from disk is requested.
        /// </summary>
        private static LicenseInfo _currentLicenseinfo;
        /// <summary>
        /// Despite its name this is en-US. It formats and parses every date and number stored as
        /// text, and it is the fallback language in LoadPreferences.
        /// </summary>
        private readonly CultureInfo _invariantCulture = new CultureInfo("en-US");
        private BrandInfo _brandInfo;

        /// <summary>
        /// Evaluation length in minutes, used with AddMinutes: 43200 minutes is 30 days. It applies
        /// to new evaluations, to the reset of expired Full licenses, and to every activation
        /// request window.
        /// </summary>
        private readonly int _licenceEvalPeriod = 43200;
        #endregion

        /// <summary>
        /// Uses the default brand with a BrandInfo whose suffix is "s", so the files are named
        /// BaSiCs.lics and BaSiCs.prfs.
        /// </summary>
        public SecurityServices(SecureString passwordKey, SecureString passwordIV)
            : this(passwordKey, passwordIV, Brand.Basics, new BrandInfo() { BrandCode = Brand.Basics.ToString(), ExtensionSuffixChar = "s" })
        {

        }
        /// <summary>
        /// The license file goes under CommonApplicationData, shared by all users. Preferences go
        /// under the current user's ApplicationData. Both file names get the brand suffix appended
        /// to their extension.
        /// </summary>
        public SecurityServices(SecureString passwordKey, SecureString passwordIV, Brand brand, BrandInfo brandInfo)
            : base(brand, brandInfo)
        {
            _passwordKey = passwordKey;
            _passwordIV = passwordIV;
            _applicationRegistryKey = @"Software\BaSiCs";
            _brandInfo = brandInfo;

            string extensionSuffixChar = "";
            if (brandInfo != null)
            {
                extensionSuffixChar = brandInfo.ExtensionSuffixChar;

                _licFilePath = string.Format(@"{0}\BaSiCs\BaSiCs.lic{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), extensionSuffixChar);
                _prefFilePath = string.Format(@"{0}\BaSiCs\BaSiCs.prf{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), extensionSuffixChar);
            }
            else
            {
                // Without a BrandInfo, the suffix comes from the brand name: "m" when the name
                // contains one particular substring, otherwise its first letter in lower case.
                // Later calls that read _brandInfo members still need a non-null BrandInfo.
                extensionSuffixChar = brand.ToString().ToLowerInvariant().Contains("mivifen") ? "m" : brand.ToString().ToLowerInvariant().FirstOrDefault().ToString();

                _licFilePath = string.Format(@"{0}\BaSiCs\BaSiCs.lic{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), extensionSuffixChar);
                _prefFilePath = string.Format(@"{0}\BaSiCs\BaSiCs.prf{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), extensionSuffixChar);
            }
        }

        #region public methods

        /// <summary>
        /// Returns the license type in effect, after creating and saving an evaluation when the
        /// file is missing or reading it throws. An expired Full license becomes an evaluation that
        /// is saved and checked again. An expired Evaluation is saved as Expired and Expired is
        /// returned. Any failure is logged and rethrown.
        /// </summary>
        public LicenceType CheckLicenceValidity()
        {
            try
            {
                LicenseInfo licenseInfo = null;
                LicenceType licenseType;
                if (!File.Exists(_licFilePath))
                {
                    licenseInfo = GenerateEvaluation();
                    SaveLicenceInfo(licenseInfo);
                }
                else
                {
                    try
                    {
                        // A decryption failure is already handled inside ReadLicenceInfo by
                        // regenerating an evaluation, so this catch handles exceptions rethrown
                        // from that path.
                        licenseInfo = ReadLicenceInfo(true);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Erreur - CheckLicenceValidity : Error while reading license file", ex);
                        licenseInfo = GenerateEvaluation();
                        SaveLicenceInfo(licenseInfo);
                    }
                }

                // The type is decided from the dates and the hardware fingerprint, not from the
                // stored LicenseType alone.
                licenseType = CheckLicenceValidity(licenseInfo);
                switch (licenseType)
                {
                    case LicenceType.Expired:
                        if (licenseInfo.LicenseType == LicenceType.Full)
                        {
                            _log.InfoFormat("Start : Reset as evaluation beacause of {0}", licenseType);
                            licenseInfo.LicenseType = LicenceType.Evaluation;
                            // Extends from the old expiration date, not from now. A Full license
                            // that expired at time D becomes an evaluation ending at D plus 30
                            // days, and that date may already be past.
                            licenseInfo.ExpirationDate = licenseInfo.ExpirationDate.AddMinutes(_licenceEvalPeriod);
                            SaveLicenceInfo(licenseInfo);
                            _log.InfoFormat("End   : Reset as evaluation beacause of {0}", licenseType);
                            // The recursion re-reads the file and ends, because the saved type is
                            // now Evaluation and the Evaluation branch does not recurse. If D plus
                            // 30 days is still past, the second pass saves Expired and returns
                            // Expired.
                            return CheckLicenceValidity();
                        }
                        else if (licenseInfo.LicenseType == LicenceType.Evaluation)
                        {
                            _log.InfoFormat("Start : enregitrer comme expirée{0}", licenseType);
                            // Once the type is saved as Expired, later checks fall through the
                            // switch without changes, because the date test keeps returning
                            // Expired.
                            licenseInfo.LicenseType = LicenceType.Expired;
                            SaveLicenceInfo(licenseInfo);
                            _log.InfoFormat("End   : Reset as evaluation beacause of {0}", licenseType);
                        }

                        break;
                    case LicenceType.Evaluation:
                        break;
                    case LicenceType.Full:
                        break;
                    case LicenceType.Invalid:
                        break;

                }
                return licenseType;
            }
            catch (Exception ex)
            {
                _log.Error("Erreur - CheckLicenceValidity : Error while checking licence", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the cached license if one was read before; otherwise it reads the file, or
        /// regenerates an evaluation.
        /// </summary>
        public Entities.LicenseInfo GetLicenseInfo()
        {
            return ReadLicenceInfo(false);
        }

        /// <summary>
        /// Builds about-box data from a freshly re-read license. Brand, versions and reference-data
        /// dates are filled only when withVersion is true. Errors are logged and rethrown.
        /// </summary>
        public Models.AboutInfo GetAboutInfo(string brand, bool withVersion = false, RefDataServices refSrv = null, RefDataContext refDataCtx = null)
        {
            try
            {
                _log.Info("Start : Get Licence About Info");

                Models.AboutInfo retInfo = new Models.AboutInfo();

                LicenseInfo licInfo = ReadLicenceInfo(true);
                if (licInfo != null)
                {
                    _log.Warn("Warning - Start - GetAboutInfo : licAboutInfo - ExpirationDate");
                    // License dates are stored in UTC and are converted to local time for display.
                    retInfo.ExpirationDate = licInfo.ExpirationDate.ToLocalTime();
                    retInfo.InstallationDate = licInfo.InstallationDate.ToLocalTime();
                    retInfo.LicenseId = licInfo.LicenseId;
                    retInfo.LicenseStatus = licInfo.LicenseStatus;
                    retInfo.LicenseType = licInfo.LicenseType;
                    retInfo.SourceRequest = licInfo.RequestSource;
                    if (licInfo.UserInfo != null)
                    {
                        _log.Warn("Warning - Start - GetAboutInfo : UserInfo - ExpirationDate");
                        retInfo.Profile = licInfo.UserInfo.Profile;
                        retInfo.UserName = licInfo.UserInfo.UserName;
                        retInfo.UserEmail = licInfo.UserInfo.UserEmail;
                        retInfo.UserFirstName = licInfo.UserInfo.UserFirstName;
                        retInfo.UserLastName = licInfo.UserInfo.UserLastName;
                    }
                    else
                    {
                        // With no user in the license, the user text fields become empty strings
                        // and Profile stays unset.
                        retInfo.UserName = string.Empty;
                        retInfo.UserEmail = string.Empty;
                        retInfo.UserFirstName = string.Empty;
                        retInfo.UserLastName = string.Empty;
                    }
                }

                if (withVersion)
                {
                    _log.Warn("Warning - Start - GetAboutInfo : withVersion - ExpirationDate");
                    // The code of the instance's BrandInfo takes precedence over the brand
                    // argument.
                    retInfo.BrandLabel = _brandInfo != null ? _brandInfo.BrandCode : brand;

                    retInfo.AppVersion = GetAppVersion();
                    // Each version is read from the assembly that defines the given type.
                    Assembly assembly = Assembly.GetAssembly(typeof(CoreServices.LayoutService));
                    retInfo.CoreVersion = assembly.GetName().Version;
                    assembly = Assembly.GetAssembly(typeof(SecurityServices));
                    retInfo.BusinessVersion = assembly.GetName().Version;
                    assembly = Assembly.GetAssembly(typeof(Entities.Project));
                    retInfo.RefDataVersion = assembly.GetName().Version;
                    if (refDataCtx != null)
                    {
                        // The edition date and version come from the parameters with ParCode "2"
                        // and "1". The date is parsed with the current culture.
                        retInfo.EditionDataDate = DateTime.Parse(refDataCtx.LstParameters.FirstOrDefault(p => p.ParCode == "2").ParValue);
                        retInfo.EditionDataVersion = Version.Parse(refDataCtx.LstParameters.FirstOrDefault(p => p.ParCode == "1").ParValue);

                        // The key of the reference-data date depends on the brand. Its value is
                        // parsed with the invariant culture, and an absent or empty value leaves
                        // RefDataDate at MinValue.
                        string refDataDateAsString = refDataCtx.LstParameters.FirstOrDefault(p => p.ParCode == ParametersHelpers.GetDbGenDatePk(brand))?.ParValue;
                        if (!string.IsNullOrEmpty(refDataDateAsString))
                        {
                            retInfo.RefDataDate = DateTime.Parse(refDataDateAsString, CultureInfo.InvariantCulture);
                        }
                    }
                    // When no parameter date was found, the creation time of the reference
                    // database file is used instead.
                    if (retInfo.RefDataDate == DateTime.MinValue && refSrv != null)
                    {
                        retInfo.RefDataDate = File.GetCreationTime(refSrv.DatabasePath);
                    }
                }
                _log.Warn("Warning - Start - GetAboutInfo : licInfo - ExpirationDate");
                // The machine identity is copied from the license read at the start.
                retInfo.MachineName = licInfo.MachineName;
                retInfo.MachineDomainName = licInfo.MachineDomainName;
                retInfo.NetworkCardsIds = licInfo.NetworkCardsIds;

                _log.Info("End   : Get Licence About Info");
                return retInfo;
            }
            catch (Exception ex)
            {
                _log.Error("Erreur - GetAboutInfo : Error while reading about nformation", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates a NetworkListener for the configured endpoint of the license service, with a
        /// proxy when the preferences enable one and give a URL. retour becomes "PROXY_OK" only
        /// when the proxy was built. A malformed proxy URL throws out of this method. The client is
        /// used only to read its endpoint address.
        /// </summary>
        public NetworkListener GetNetworkListenerPreference(Preference prefUser, ref string retour)
        {
            using (var client = new LicenseServicesClient())
            {
                WebProxy webProxy = null;
                _log.Info("Start GetNetworkListenerPreference");

                #region Network Listener

                if (prefUser.UseWebProxy && !string.IsNullOrEmpty(prefUser.WebProxyUrl))
                {
                    try
                    {
                        _log.Info("GetNetworkListenerPreference : proxy url = " + prefUser.WebProxyUrl);
                        _log.Info("GetNetworkListenerPreference : ProxyUserName = " + prefUser.ProxyUserName);

                        webProxy = new WebProxy();
                        webProxy.Address = new Uri(prefUser.WebProxyUrl);
                        if (prefUser.ProxyPasswordRequired)
                        {
                            // Credentials are attached only when the preferences say a proxy
                            // password is required.
                            webProxy.Credentials = new NetworkCredential(prefUser.ProxyUserName, prefUser.ProxyPassWord);
                        }
                        retour = "PROXY_OK";
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                #endregion

                NetworkListener networkListener = new NetworkListener(client.Endpoint.Address.Uri, webProxy);
                _log.Info("End GetNetworkListenerPreference");
                return networkListener;
            }
        }

        /// <summary>
        /// Same as GetNetworkListenerPreference, except that a proxy error is only logged, not
        /// rethrown. The listener then gets whatever webProxy holds at that point, and there is no
        /// retour value.
        /// </summary>
        public NetworkListener GetNetworkListener(Preference prefUser)
        {
            using (var client = new LicenseServicesClient())
            {
                WebProxy webProxy = null;
                _log.Info("Start GetNetworkListener");

                #region Network Listener

                if (prefUser.UseWebProxy && !string.IsNullOrEmpty(prefUser.WebProxyUrl))
                {
                    try
                    {
                        _log.Info("GetNetworkListener : proxy url = " + prefUser.WebProxyUrl);
                        _log.Info("GetNetworkListener : ProxyUserName = " + prefUser.ProxyUserName);

                        webProxy = new WebProxy();
                        webProxy.Address = new Uri(prefUser.WebProxyUrl);
                        if (prefUser.ProxyPasswordRequired)
                        {
                            webProxy.Credentials = new NetworkCredential(prefUser.ProxyUserName, prefUser.ProxyPassWord);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("GetNetworkListener : Error uri - " + prefUser.WebProxyUrl, ex);
                    }
                    finally
                    {
                        // Logged whether or not building the proxy succeeded.
                        _log.Info("webProxy created");
                    }
                }

                #endregion

                NetworkListener networkListener = new NetworkListener(client.Endpoint.Address.Uri, webProxy);
                _log.Info("End GetNetworkListener");
                return networkListener;
            }
        }

        /// <summary>
        /// Adds the whole minutes elapsed on the stopwatch to the encrypted total stored under
        /// ExecTime for the current user. For example, a stored 120 plus 45.9 elapsed minutes gives
        /// 165, which is encrypted and written back. Fractional minutes are dropped on every call.
        /// </summary>
        public void StoreExecutionTime(Stopwatch timeCounter)
        {
            _log.Info("Start : Store Execution Time");

            using (var rh = new RegistryHelper(_applicationRegistryKey))
            {
                // The read and the write share one RegistryHelper, so a key created during the
                // read already exists for the write.
                var currentExecTime = GetStoredExecutionTime(rh);
                string encryptedString = ((long)timeCounter.Elapsed.TotalMinutes + currentExecTime).ToString();
                encryptedString = EncryptString(encryptedString);
                rh.SetHKCurrentUserValue(_brand.ToString(), "ExecTime", encryptedString);
            }
            _log.Info("End   : Store Execution Time");
        }

        /// <summary>
        /// Replaces the current license with a fresh evaluation, saves it, and returns the result
        /// of the full validity check.
        /// </summary>
        public LicenceType RenewLicense()
        {
            LicenseInfo licence = GenerateEvaluation();
            SaveLicenceInfo(licence);
            return CheckLicenceValidity();
        }

        /// <summary>
        /// Builds an evaluation license whose installation date comes from the encrypted
        /// InstallInfos value under the local machine key; that value must exist and decrypt. Text
        /// starting with "INIT:" makes the current UTC time the install date, written back
        /// encrypted so later calls reuse it. Otherwise the stored text is parsed as UTC. The
        /// evaluation ends 43200 minutes after installation, so regenerating the license does not
        /// restart the period. The type is Evaluation while the status starts as Expired.
        /// </summary>
        private LicenseInfo GenerateEvaluation()
        {
            try
            {
                _log.Info("Start : Générer la licence d'évaluation");

                DateTime installDate = DateTime.Now.ToUniversalTime();
                using (var rh = new RegistryHelper(_applicationRegistryKey))
                {
                    string installInfos = string.Empty;
                    try
                    {
                        // An ArgumentException from the registry helper is reported as the
                        // missing-value error.
                        installInfos = rh.GetHKLocalMachineStringValue(_brand.ToString(), "InstallInfos");
                    }
                    catch (ArgumentException ex)
                    {
                        throw new ApplicationException("Error_InstallInfosMissed",ex);
                    }

                    if (string.IsNullOrEmpty(installInfos))
                    {
                        throw new ApplicationException("Error_InstallInfosMissed");
                    }
                    // DecryptString returns null when decryption fails, which leads to the
                    // invalid-value error.
                    string installDateTime = DecryptString(installInfos);
                    
                    if (string.IsNullOrEmpty(installDateTime))
                    {
                        throw new ApplicationException("Error_InstallInfosInvalid");
                    }
                    else if (installDateTime.StartsWith("INIT:"))
                    {
                        // The "r" pattern writes an RFC 1123 time, which is read back on later
                        // calls with AssumeUniversal.
                        installDateTime = installDate.ToString("r", _invariantCulture);
                        installInfos = EncryptString(installDateTime);
                        rh.SetHKLocalMachineValue(_brand.ToString(), "InstallInfos", installInfos);
                    }
                    else if (!DateTime.TryParse(installDateTime, _invariantCulture, DateTimeStyles.AssumeUniversal, out installDate))
                    {
                        throw new ApplicationException("Error_InstallInfoInvalidDate");
                    }
                }

                Profile userProfile = new Profile()
                {
                    ProfileID = 7, // small consumer
                    ProfileName = "Small customer",
                    CustomerProfile = true,
                    GallaviaProfile = false
                };
                // The user's name and email both take the Windows user name, and the ID is 0.
                User user = new User()
                {
                    UserID = 0,
                    UserName = Environment.UserName,
                    UserEmail = Environment.UserName,
                    UserFirstName = String.Empty,
                    UserLastName = String.Empty,
                    UserPwd = String.Empty,
                    Profile = userProfile
                };

                LicenseInfo licence = new LicenseInfo
                {
                    LicenseId = Guid.NewGuid(),

                    UserInfo = user,
                    AppVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(4),

                    LicenseType = LicenceType.Evaluation,
                    LicenseStatus = LicenceStatus.Expired,

                    InstallationDate = installDate,
                    ExpirationDate = installDate.AddMinutes(_licenceEvalPeriod),
                    Brand = _brand
                };
                // The hardware fingerprint used by the validity check is filled in last.
                FillMachineInfo(licence);
                _log.Info("End  : Générer la licence d'évaluation");

                return licence;

            }
            catch (Exception ex)
            {
                _log.Error("Erreur - GenerateEvaluation : Error while generating evaluation licence", ex);
                throw;
            }
        }

        /// <summary>
        /// Fills the identity fields of the license from the environment, ComputerInfo, the volume
        /// label of the drive holding the application, the processor ids and the network card ids.
        /// The processor id falls back to the processor name, then to "MISSING" plus the machine
        /// name, so it ends non-empty: on a machine named PC01 where both queries fail it is
        /// "MISSINGPC01". Other failures are logged and rethrown.
        /// </summary>
        private void FillMachineInfo(LicenseInfo licInfo)
        {
            try
            {
                ComputerInfo systemInfos = new ComputerInfo();
                licInfo.UserName = Environment.UserName;
                licInfo.UserDomainName = Environment.UserDomainName;
                licInfo.MachineName = Environment.MachineName;
                // Takes the user's domain name, the same value as UserDomainName.
                licInfo.MachineDomainName = Environment.UserDomainName;
                licInfo.OSVersion = Environment.OSVersion.VersionString + " (" + systemInfos.OSFullName + ") ";
                licInfo.HardDiskVol = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory)).VolumeLabel;

                using (var queryHelper = new Arcade.Management.QueryHelper())
                {
                    try
                    {
                        // The failure of each query is only logged, so the next fallback can still
                        // run.
                        licInfo.ProcessorIds = queryHelper.GetProcessorIds();
                    }
                    catch (Exception ex)
                    {
                        _log.Warn("Unable to get ProcessorId", ex);
                    }

                    try
                    {
                        if (string.IsNullOrEmpty(licInfo.ProcessorIds))
                        {
                            licInfo.ProcessorIds = queryHelper.GetProcessorName();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Warn("Unable to get ProcessorName", ex);
                    }

                    if (string.IsNullOrEmpty(licInfo.ProcessorIds))
                    {
                        licInfo.ProcessorIds = "MISSING" + Environment.MachineName;
                    }
                }

                licInfo.NetworkCardsIds = NetworkListener.GetNetworkCardId();
            }
            catch (Exception ex)
            {
                _log.Error("Erreur - FillMachineInfo : Error while machine info", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates the license folder when needed, then writes to the fixed license path.
        /// </summary>
        private void SaveLicenceInfo(LicenseInfo licInfo)
        {
            if (!Directory.Exists(Path.GetDirectoryName(_licFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_licFilePath));
            }
            SaveLicenceInfo(licInfo, _licFilePath);
        }

        /// <summary>
        /// Encrypts the serialized license and writes it to filename, replacing any existing
        /// content. A null or empty filename skips the write, but the encryption still runs.
        /// </summary>
        private void SaveLicenceInfo(LicenseInfo licInfo, string filename)
        {
            _log.InfoFormat("Start : Save Licence File : {0}", filename);
            string licFile = this.CryptLicenceInternal(licInfo);
            if (!string.IsNullOrEmpty(filename))
            {
                File.WriteAllText(filename, licFile);
            }
            _log.InfoFormat("End   : Save Licence File : {0}", filename);
        }

        /// <summary>
        /// Returns the static cache, reloading it from disk when it is empty or initFromFile is
        /// true. An unreadable file, seen as null from the path overload, is replaced by a newly
        /// saved evaluation, which then becomes the cache. Failures, for example from
        /// GenerateEvaluation, are logged and rethrown.
        /// </summary>
        private LicenseInfo ReadLicenceInfo(bool initFromFile = false)
        {
            try
            {
                if (_currentLicenseinfo == null || initFromFile)
                {
                    var licinfo = ReadLicenceInfo(_licFilePath);
                    if (licinfo == null)
                    {
                        _log.Warn("Licence corrompue, régénération d'une nouvelle licence d'évaluation");
                        licinfo = GenerateEvaluation();
                        SaveLicenceInfo(licinfo);
                    }
                    _currentLicenseinfo = licinfo;
                }
                return _currentLicenseinfo;
            }
            catch (Exception ex)
            {
                _log.Error("Erreur - ReadLicenceInfo : Error while reading licence file", ex);
                throw;
            }
        }

        /// <summary>
        /// Reads and decrypts the given file. On any failure it returns null after copying the main
        /// license file, not licFileName, to a sibling whose name is prefixed with the local time
        /// in yyyyMMddHHmmss form and an underscore.
        /// </summary>
        private LicenseInfo ReadLicenceInfo(string licFileName)
        {
            try
            {
                string licenceInfosString = File.ReadAllText(licFileName);
                LicenseInfo lInfo = DecryptLicence(licenceInfosString);

                return lInfo;
            }
            catch (Exception ex)
            {
                if (File.Exists(_licFilePath))
                {
                    FileInfo fileInfo = new FileInfo(_licFilePath);
                    string newFile = Path.Combine(fileInfo.DirectoryName, DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + fileInfo.Name);

                    File.Copy(_licFilePath, newFile);
                }
                _log.Warn("End  : Error while reading licence file", ex);
                return null;
            }
        }

        /// <summary>
        /// The reverse of CryptLicenceInternal: AES-decrypts the text and then XML-deserializes it.
        /// A wrong key or damaged content throws, and callers going through the path overload see
        /// that as null.
        /// </summary>
        private LicenseInfo DecryptLicence(string licenceContent)
        {
            string XmlizedString;
            DecryptionHelper dHelper = new DecryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes);
            XmlizedString = dHelper.DecryptString(licenceContent);

            LicenseInfo retInfo = XmlHelper.DeserializeString<LicenseInfo>(XmlizedString);
            return retInfo;
        }

        /// <summary>
        /// Serializes the license to XML and AES-encrypts it with the instance key and IV. The
        /// result is the text written to license and request files and sent to the service.
        /// </summary>
        private string CryptLicenceInternal(LicenseInfo licence)
        {
            string cryptLicence;
            EncryptionHelper cHelper = new EncryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes);
            string xmlInfos = XmlHelper.Serialize<LicenseInfo>(licence);

            cryptLicence = cHelper.EncryptString(xmlInfos);
            return cryptLicence;
        }

        /// <summary>
        /// Gives other components the same text that SaveLicenceInfo writes.
        /// </summary>
        public string CryptLicense(LicenseInfo licence)
        {
            return CryptLicenceInternal(licence);
        }

        /// <summary>
        /// A null license is Invalid. An Evaluation whose status is OffLine, Created or Giving
        /// expires 43200 minutes after its RequestDate, even if ExpirationDate is later. Any
        /// license past its ExpirationDate is Expired. The processor ids must then equal this
        /// machine's exactly. When both sides list network cards, at least one of this machine's
        /// ids must occur in the stored list. Failing either check gives Invalid; otherwise the
        /// stored type is returned. Dates are checked first, so an expired license copied from
        /// another machine reports Expired.
        /// </summary>
        private LicenceType CheckLicenceValidity(LicenseInfo licInfos)
        {
            if (licInfos == null)
            {
                return LicenceType.Invalid;
            }

            if (licInfos.LicenseType == LicenceType.Evaluation)
            {
                if (licInfos.LicenseStatus == LicenceStatus.OffLine
                    || licInfos.LicenseStatus == LicenceStatus.Created 
                    || licInfos.LicenseStatus == LicenceStatus.Giving)
                {
                    if (licInfos.RequestDate.HasValue)
                    {
                        if (licInfos.RequestDate.Value.AddMinutes(_licenceEvalPeriod) < DateTime.Now.ToUniversalTime())
                        {
                            return LicenceType.Expired;
                        }
                    }
                }
            }

            if (licInfos.ExpirationDate < DateTime.UtcNow)
            {
                return LicenceType.Expired;
            }

            // Building the expected fingerprint through GenerateEvaluation also reads InstallInfos
            // from the registry, so a missing value throws here too.
            if (_expectedLicInfo == null) _expectedLicInfo = GenerateEvaluation();

            if (licInfos.ProcessorIds != _expectedLicInfo.ProcessorIds)
            {
                return LicenceType.Invalid;
            }

            if (!string.IsNullOrEmpty(licInfos.NetworkCardsIds) && !string.IsNullOrEmpty(_expectedLicInfo.NetworkCardsIds))
            {
                // The test is a substring search: an expected "A|B" against a stored "X|B" matches
                // on B, and an id contained in a longer stored id also matches.
                string[] expectedNetIds = _expectedLicInfo.NetworkCardsIds.Split('|');
                bool ok = false;
                foreach (string netCardId in expectedNetIds)
                {
                    if (licInfos.NetworkCardsIds.Contains(netCardId))
                    {
                        ok = true;
                        break;
                    }
                }
                if (!ok)
                {
                    return LicenceType.Invalid;
                }
            }
            return licInfos.LicenseType;
        }

        /// <summary>
        /// Returns the last run time stored encrypted under LastRunDate, or MinValue when it is
        /// absent or unreadable, then records the current UTC time in its place. A stored time
        /// later than now throws ErrMsgInvalidDateTime, so a clock set back before the last run
        /// stops here. The brand key is created when the helper reports "KeyNotFound".
        /// </summary>
        public DateTime GetLastRunDate()
        {
            _log.Info("Start : Read Last Run Time");
            DateTime lastRunTime = DateTime.MinValue;
            using (var rh = new RegistryHelper(_applicationRegistryKey))
            {
                try
                {
                    var encString = rh.GetHKCurrentUserStringValue(_brand.ToString(), "LastRunDate");
                    if (!string.IsNullOrEmpty(encString))
                    {
                        var instDateString = DecryptString(encString);
                        // Parsed with en-US, the same culture used to write the value below.
                        lastRunTime = DateTime.Parse(instDateString, _invariantCulture);
                    }
                }
                catch (ArgumentException ex)
                {
                    if (ex.Message == "KeyNotFound")
                    {
                        rh.CreateHKCurrentUserKey(_brand.ToString());
                    }
                    lastRunTime = DateTime.MinValue;
                }
                catch (Exception ex)
                {
                    _log.Warn("Error while reading last run date", ex);
                    lastRunTime = DateTime.MinValue;
                }

                // Both the stored and the compared values are UTC, so changing the time zone does
                // not trigger this.
                if (lastRunTime > DateTime.UtcNow)
                {
                    throw new ApplicationException("ErrMsgInvalidDateTime"); // use of machine date without autorisation
                }

                try
                {
                    rh.SetHKCurrentUserValue(_brand.ToString(), "LastRunDate", EncryptString(DateTime.UtcNow.ToString(_invariantCulture)));
                }
                catch (Exception ex)
                {
                    _log.Warn("Error while writing last run date", ex);
                    // If the write fails, MinValue is returned instead of the value read above.
                    lastRunTime = DateTime.MinValue;
                }

            }

            _log.Info("End   : Read Execution Time");
            return lastRunTime;
        }

        /// <summary>
        /// Decrypts and parses the total minutes stored under ExecTime. A missing key, which the
        /// helper reports with the message "KeyNotFound", is created and counts as 0. Other
        /// ArgumentExceptions are rethrown, and any other failure counts as 0.
        /// </summary>
        private long GetStoredExecutionTime(RegistryHelper rh)
        {
            _log.Info("Start : Read Execution Time");
            long execTime = 0;
            try
            {
                var encString = rh.GetHKCurrentUserStringValue(_brand.ToString(), "ExecTime");
                var execTimeString = DecryptString(encString);
                execTime = long.Parse(execTimeString, _invariantCulture);
            }
            catch (ArgumentException ex)
            {
                if (ex.Message == "KeyNotFound")
                {
                    rh.CreateHKCurrentUserKey(_brand.ToString());
                }
                else
                {
                    throw;
                }
                execTime = 0;
            }
            catch (Exception ex)
            {
                _log.Warn("Error while reading exection time", ex);
                execTime = 0;
            }

            _log.Info("End   : Read Execution Time");
            return execTime;
        }

        /// <summary>
        /// Takes the user from a freshly read license, whose UserInfo must be set, and attaches the
        /// preferences, creating them if needed. When the preferences hold both profiles and the
        /// flag of the original profile checked below is set, the current profile replaces the
        /// license profile. A missing language tag is filled from the UI culture and saved.
        /// </summary>
        public User LoadUserData()
        {
            _log.Info("Start : Load User Datas");
            var licinfo = ReadLicenceInfo(true);
            User user = licinfo.UserInfo;

            user.Preference = LoadPreferences();
            if (user.Preference != null && user.Preference.CurrentProfile != null && user.Preference.OriginalProfile != null && user.Preference.OriginalProfile.GallaviaProfile)
            {
                user.Profile = user.Preference.CurrentProfile;
            }
            if (user.Preference != null && string.IsNullOrWhiteSpace(user.Preference.IetfLanguageTag))
            {
                user.Preference.UserID = user.UserID;
                user.Preference.IetfLanguageTag = Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
                this.SavePreferences(user.Preference);
            }
            _log.Info("End  : Load User Datas");
            return user;
        }

        /// <summary>
        /// Writes and returns defaults: user 1, the highest price list, the UI language, Celsius,
        /// kilograms and meters, graph thickness 5 and trace level Info. Any existing preferences
        /// file is overwritten.
        /// </summary>
        public Preference InitPreferences()
        {
            _log.Info("Start : Initialize Preferences");
            Preference defaultPreference = new Preference()
            {
                UserID = 1,
                PriceListID = PriceList.Highest,
                IetfLanguageTag = Thread.CurrentThread.CurrentUICulture.IetfLanguageTag,
                PackedTypeReference = "2",
                PrefTemperatureUnit = UnitTemperature.DegreeCelsius,
                PrefWeightUnit = UnitMass.Kilogram,
                PrefDimensionUnit = UnitLength.Meter,
                GraphThickness = 5,
                TraceThreshold = MessageLevel.Info
            };
            SavePreferences(defaultPreference);

            _log.Info("End  : Initialize Preferences");
            return defaultPreference;
        }

        /// <summary>
        /// Loads the XML preferences, creating defaults when the file is missing. A corrupt file is
        /// copied aside under a yyyyMMddHHmmss prefix and replaced with defaults. A language other
        /// than French or English is switched to en-US in the returned object only, so "de-DE"
        /// becomes "en-US" while the file keeps "de-DE" until it is saved.
        /// </summary>
        public Preference LoadPreferences()
        {
            _log.Info("Start : Load Preferences");

            if (!File.Exists(_prefFilePath))
            {
                return InitPreferences();
            }

            Preference pref = null;
            try
            {
                pref = XmlHelper.DeserializeFile<Preference>(_prefFilePath);
            }
            catch (Exception)
            {
                _log.Info("Error  : Load Preferences - File corrupted");
                FileInfo fileInfo = new FileInfo(_prefFilePath);
                string newFile = Path.Combine(fileInfo.DirectoryName, DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + fileInfo.Name);

                File.Copy(_prefFilePath, newFile);
                pref = InitPreferences();
            }

            var currentCulture = new CultureInfo(pref.IetfLanguageTag);
            if (currentCulture.TwoLetterISOLanguageName != "fr" && currentCulture.TwoLetterISOLanguageName != "en")
            {
                pref.IetfLanguageTag = _invariantCulture.IetfLanguageTag;
            }

            _log.Info("End  : Load Preferences");
            return pref;
        }

        /// <summary>
        /// Creates the folder when needed and overwrites the file. The method always returns true,
        /// and errors surface as exceptions.
        /// </summary>
        public bool SavePreferences(Preference prefUser)
        {
            if (!Directory.Exists(Path.GetDirectoryName(_prefFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_prefFilePath));
            }
            XmlHelper.SerializeToFile<Preference>(prefUser, _prefFilePath);
            return true;
        }

        /// <summary>
        /// Builds the cost service from reference data and preferences. It initializes the
        /// financial block when the preferences have none, or have fewer operations than the
        /// reference rows typed "FinancialConsideration"; otherwise it updates the existing block.
        /// For example, 3 reference rows against 2 saved operations leads to initialization.
        /// </summary>
        public void InitFinancialConsideration(RefDataContext refDataContext, Preference prefUser, ResourceManager _resMaanager)
        {
            TcoService tcoService = new TcoService(refDataContext.LstParameters, refDataContext.LstCellRangeAll[ModuleBasicsEnum.Tco],
                                                null, null, null, refDataContext.LstTcoOperations,
                                                refDataContext.LstTcoOperationTypes, _resMaanager, null, prefUser,
                                                refDataContext.LstTcoStandardOperations, refDataContext.LstTcoOperationFrequencys,
                                                refDataContext.LstTcoInterventionCosts, refDataContext.LstTcoStandardOperationDetails,
                                                refDataContext.LstStartingCoefficients, refDataContext.LstServiceTimeStorages, null);
            if (prefUser.FinancialBlock == null || prefUser.FinancialBlock.Operations.Count < refDataContext.LstTcoOperations.Count(c => c.TcoOperationTypeReference == "FinancialConsideration"))
            {
                tcoService.InitFinancialConsideration();
            }
            else
            {
                tcoService.UpdateFinancialConsideration();
            }
        }

        /// <summary>
        /// Returns a new helper on each call, with the instance key and IV, so many CryptPrice
        /// calls can share one helper.
        /// </summary>
        public EncryptionHelper GetEncryptionHelper()
        {
            EncryptionHelper retHelper = new EncryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes);
            return retHelper;
        }

        /// <summary>
        /// The price is formatted with en-US before encryption, so 12.5 becomes "12.5" whatever the
        /// current culture.
        /// </summary>
        public string CryptPrice(EncryptionHelper encHelper, double priceValue)
        {
            return encHelper.EncryptString(priceValue.ToString(_invariantCulture));
        }

        public DecryptionHelper GetDecryptionHelper()
        {
            DecryptionHelper retHelper = new DecryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes);
            return retHelper;
        }

        /// <summary>
        /// A null or empty cipher returns -1. Otherwise the text is decrypted and parsed with
        /// en-US, and that parse throws on bad text.
        /// </summary>
        public double DecryptPrice(DecryptionHelper decHelper, string cypherPriceValue)
        {
            if (string.IsNullOrEmpty(cypherPriceValue)) return -1;
            var plainPriceValue = decHelper.DecryptString(cypherPriceValue);
            return double.Parse(plainPriceValue, _invariantCulture);
        }

        #region - Crypt - 
        /// <summary>
        /// Empty input and any encryption failure both return null, so callers cannot tell them
        /// apart. Registry writes store whatever this returns.
        /// </summary>
        public string EncryptString(string plainString)
        {
            if (string.IsNullOrEmpty(plainString)) return null;
            try
            {
                EncryptionHelper eHelper = new EncryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes);
                return eHelper.EncryptString(plainString);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same contract as EncryptString: null for empty input or any decryption failure, never an
        /// exception.
        /// </summary>
        public string DecryptString(string cypherString)
        {
            if (string.IsNullOrEmpty(cypherString)) return null;
            try
            {
                DecryptionHelper dHelper = new DecryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes);
                string retString = dHelper.DecryptString(cypherString);
                return retString;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Encrypts the file's text and returns it; the helper is disposed by the using block.
        /// </summary>
        public string EncryptTextFile(string filePath)
        {
            using (EncryptionHelper eHelper = new EncryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes))
            {
                var encryptedString = eHelper.EncryptTextFile(filePath);
                return encryptedString;
            }
        }

        public string DecryptTextFile(string cipherFile)
        {
            using (DecryptionHelper dHelper = new DecryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes))
            {
                string retString = dHelper.DecryptTextFile(cipherFile);
                return retString;
            }
        }

        /// <summary>
        /// Encrypts the contents of tmpFile into filePath, source first and target second.
        /// </summary>
        public void EncryptBigFile(string tmpFile, string filePath)
        {
            using (EncryptionHelper eHelper = new EncryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes))
            {
                eHelper.EncryptBigFile(tmpFile, filePath);
            }
        }

        /// <summary>
        /// Decrypts cipherFile into outputPlainTextFile; the helper is disposed by the using block.
        /// </summary>
        public void DecryptBigFile(string cipherFile, string outputPlainTextFile)
        {
            using (DecryptionHelper dHelper = new DecryptionHelper(_passwordKey, _keySize, _passwordIV, _IVSize, EncryptionAlgorithm.Aes))
            {
                dHelper.DecryptBigFile(cipherFile, outputPlainTextFile);
            }
        }
        #endregion

        /// <summary>
        /// Offline use needs a request file name, otherwise it returns ERR_FILE_REQUEST_OFFLINE.
        /// The license is re-read, its user fields are overwritten from the given user (the name
        /// also serves as email), its status is set to OffLine, and a new window is opened. The
        /// request is then sent online or written to the file. "_REQUEST" is appended to any
        /// result, giving for example "ERR_FILE_REQUEST_OFFLINE_REQUEST".
        /// </summary>
        public string RequestActivation(bool isConnected, User existingUserInfo, string requestFileName)
        {
            _log.InfoFormat("Start : Request Activation : IsConnected = {0}, FileName = {1}", isConnected, requestFileName);
            string returnInfo = string.Empty;
            if (!isConnected && string.IsNullOrWhiteSpace(requestFileName))
            {
                returnInfo = ERR_FILE_REQUEST_OFFLINE;
            }
            else
            {
                LicenseInfo current = ReadLicenceInfo(true);
                current.AppVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(4);
                current.UserInfo.UserEmail = existingUserInfo.UserName.Trim();
                current.UserInfo.UserName = existingUserInfo.UserName.Trim();
                current.UserInfo.UserPwd = existingUserInfo.UserPwd;
                current.UserInfo.UserPhone = existingUserInfo.UserPhone;
                current.UserInfo.UserCompany = existingUserInfo.UserCompany;
                current.UserInfo.UserCountry = existingUserInfo.UserCountry;
                current.LicenseStatus = LicenceStatus.OffLine;
                // If the license already expired at E, RequestDate is E and the new expiration is
                // E plus 30 days, so no extra time is gained. Otherwise the window starts now. The
                // validity check then expires an OffLine evaluation 30 days after RequestDate.
                current.RequestDate = current.ExpirationDate > DateTime.UtcNow ? DateTime.UtcNow : current.ExpirationDate;
                current.ExpirationDate = current.RequestDate.Value.AddMinutes(_licenceEvalPeriod);
                // Reads the license manager's email from _brandInfo, which must be set.
                current.ReceivingEmail = _brandInfo.EmailLicenseManager;

                if (isConnected)
                {
                    returnInfo = CallOnlineService(current, ActivationOperation.RequestActivation);
                }
                else
                {
                    returnInfo = RequestOfflineActivation(current, requestFileName);
                }
            }
            _log.InfoFormat("End   : Request Activation: IsConnected = {0}, FileName = {1} => {2}", isConnected, requestFileName, returnInfo);
            return returnInfo + "_REQUEST";
        }

        /// <summary>
        /// Online-only variant. When the stored license belongs to another user name, compared
        /// after trimming, a fresh evaluation replaces it first. The same fields are then updated
        /// as in RequestActivation and the service is always called; the connection flag and the
        /// file name are only logged.
        /// </summary>
        public string RequestActivationOnline(bool isConnected, User existingUserInfo, string requestFileName)
        {
            _log.InfoFormat("Start : Request Activation : IsConnected = {0}, FileName = {1}", isConnected, requestFileName);
            string returnInfo = string.Empty;

            LicenseInfo current = ReadLicenceInfo(true);
            if (current.UserInfo.UserName.Trim() != existingUserInfo.UserName.Trim()) 
            {
                current = GenerateEvaluation();
                this.SaveLicenceInfo(current);
            }

            current.AppVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(4);
            current.UserInfo.UserName = existingUserInfo.UserName.Trim();
            current.UserInfo.UserPwd = existingUserInfo.UserPwd;
            current.UserInfo.UserEmail = existingUserInfo.UserName.Trim();
            current.UserInfo.UserPhone = existingUserInfo.UserPhone;
            current.UserInfo.UserCompany = existingUserInfo.UserCompany;
            current.UserInfo.UserCountry = existingUserInfo.UserCountry;
            current.LicenseStatus = LicenceStatus.OffLine;
            current.RequestDate = current.ExpirationDate > DateTime.UtcNow ? DateTime.UtcNow : current.ExpirationDate;
            current.ExpirationDate = current.RequestDate.Value.AddMinutes(_licenceEvalPeriod);
            current.ReceivingEmail = _brandInfo.EmailLicenseManager;

            returnInfo = CallOnlineService(current, ActivationOperation.RequestActivation);

            _log.InfoFormat("End   : Request Activation: IsConnected = {0}, FileName = {1} => {2}", isConnected, requestFileName, returnInfo);
            return returnInfo + "_REQUEST";
        }

        /// <summary>
        /// Offline variant. When a file name is given, it writes the request file and returns a
        /// code such as "OK_OFFLINE_OFFLINE_REQUEST". Offline without a name it returns
        /// "ERR_FILE_REQUEST_OFFLINE_REQUEST", and connected without a name just "_REQUEST". The
        /// license is not updated with the user's data here.
        /// </summary>
        public string RequestActivationOffLine(bool isConnected, User existingUserInfo, string requestFileName)
        {
            _log.InfoFormat("Start : Request Activation : IsConnected = {0}, FileName = {1}", isConnected, requestFileName);
            string returnInfo = string.Empty;

            if (!isConnected && string.IsNullOrWhiteSpace(requestFileName))
            {
                returnInfo = ERR_FILE_REQUEST_OFFLINE;
            }
            LicenseInfo current = ReadLicenceInfo(true);

            if (!string.IsNullOrWhiteSpace(requestFileName))
            {
                returnInfo = RequestOfflineActivation(current, requestFileName);
            }

            _log.InfoFormat("End   : Request Activation: IsConnected = {0}, FileName = {1} => {2}", isConnected, requestFileName, returnInfo);
            return returnInfo + "_REQUEST";
        }

        /// <summary>
        /// The evaluation reset comes before the offline-without-file check, so even a rejected
        /// request discards the old license. Otherwise it copies the new user's details, sets the
        /// status to Created and opens the same request window as activation, then sends the
        /// request or writes it to the file.
        /// </summary>
        public string RequestCreateAccount(bool isConnected, User newUserInfo, string requestFileName)
        {
            _log.InfoFormat("Start : Request Account Creation : IsConnected = {0}, FileName = {1}", isConnected, requestFileName);
            string returnInfo = string.Empty;

            // For new account, reset license to evaluation !
            LicenseInfo licence = GenerateEvaluation();
            SaveLicenceInfo(licence);


            if (!isConnected && string.IsNullOrWhiteSpace(requestFileName))
            {
                returnInfo = ERR_FILE_CREATE_OFFLINE;
            }
            else
            {
                LicenseInfo current = ReadLicenceInfo(true);

                current.AppVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(4);
                current.UserInfo.UserEmail = newUserInfo.UserName.Trim();
                current.UserInfo.UserName = newUserInfo.UserName.Trim();
                current.UserInfo.UserFirstName = newUserInfo.UserFirstName;
                current.UserInfo.UserLastName = newUserInfo.UserLastName;
                current.UserInfo.UserPhone = newUserInfo.UserPhone;
                current.UserInfo.UserCompany = newUserInfo.UserCompany;
                current.UserInfo.UserCountry = newUserInfo.UserCountry;
                current.Brand = _brand;
                current.ReceivingEmail = _brandInfo.EmailLicenseManager;

                current.LicenseStatus = LicenceStatus.Created;
                current.RequestDate = current.ExpirationDate > DateTime.UtcNow ? DateTime.UtcNow : current.ExpirationDate;
                current.ExpirationDate = current.RequestDate.Value.AddMinutes(_licenceEvalPeriod);

                if (isConnected)
                {
                    returnInfo = CallOnlineService(current, ActivationOperation.RequestAccountCreation);
                }
                else
                {
                    returnInfo = RequestOfflineActivation(current, requestFileName);
                }
            }
            _log.InfoFormat("Start : Request Account Creation : IsConnected = {0}, FileName = {1}", isConnected, requestFileName);
            return returnInfo + "_REQUEST";
        }

        /// <summary>
        /// When connected, returns the ResponseDetail text the license service gives for the brand
        /// and user id; otherwise an empty string.
        /// </summary>
        public string RepresentativesContacts(string brandReference, int userId, bool isConnected)
        {
            if (isConnected)
            {
                using (var client = new LicenseServicesClient())
                {
                    var response = new LicenseDataContract();                    
                    
                    var result = client.RepresentativesContacts(brandReference, userId);
                    var returnInfo = result.ResponseDetail;
                    return returnInfo;
                }
            }
            return string.Empty;
        }
       
        /// <summary>
        /// Checks the license through the service, or offline by reading a response file chosen by
        /// the user. Offline without a file it returns ERR_FILE_CHECK_OFFLINE. Offline results end
        /// in "_OFFLINE".
        /// </summary>
        public string CheckLicence(bool isConnected, string licenceFileName)
        {
            _log.InfoFormat("Start : Check licence: IsConnected = {0}, FileName = {1}", isConnected, licenceFileName);
            string returnInfo = string.Empty;

            if (!isConnected && string.IsNullOrWhiteSpace(licenceFileName))
            {
                returnInfo = ERR_FILE_CHECK_OFFLINE;
            }
            else
            {
                LicenseInfo current = ReadLicenceInfo(true);
                if (isConnected)
                {
                    returnInfo = CallOnlineService(current, ActivationOperation.CheckLicence);
                }
                else
                {
                    returnInfo = CheckOfflineActivation(current, licenceFileName);
                }
            }
            _log.InfoFormat("End   : Check Licence: IsConnected = {0}, FileName = {1} => {2}", isConnected, licenceFileName, returnInfo);
            return returnInfo;
        }

        /// <summary>
        /// Only when connected. If the status is not Expired and the license ends in under 14 days,
        /// including one that has already ended, it asks the service to check the license and
        /// returns "NOTIF_" plus the result; otherwise it returns an empty string. For example,
        /// 10.5 days left triggers the call and 20 days does not.
        /// </summary>
        public string CheckOrRenewLicense(bool isConnected)
        {
            _log.InfoFormat("Start : CheckOrRenewLicense: IsConnected = {0}", isConnected);
            if (!isConnected)
            {
                return string.Empty;
            }
            LicenseInfo current = ReadLicenceInfo(true);
            TimeSpan expiredInTimespan = current.ExpirationDate.Subtract(DateTime.Now.ToUniversalTime());
            var expiredInDays = expiredInTimespan.TotalDays;
            string returnMsg = string.Empty;
            if (current.LicenseStatus != LicenceStatus.Expired && expiredInDays < 14)
            {
                var serviceReturn = CallOnlineService(current, ActivationOperation.CheckLicence);
                returnMsg = "NOTIF_" + serviceReturn;
            }
            _log.InfoFormat("End   : CheckOrRenewLicense: IsConnected = {0}", isConnected);
            return returnMsg;
        }

        /// <summary>
        /// Activation and account creation send the encrypted license; a check or renewal sends
        /// only its id. A code starting with ERR_EXCEPTION, or an empty cipher, returns the service
        /// code directly. Otherwise the returned cipher is written to a per-brand temp file under
        /// ApplicationData, validated and applied by CheckActivation, then deleted.
        /// ApplicationException propagates, and any other failure returns ERR_CONNEXION_WS.
        /// </summary>
        private string CallOnlineService(LicenseInfo current, ActivationOperation operation)
        {
            _log.Info("Start : Call Online Service");
            try
            {
                string returnInfo = string.Empty;
                string tempLicFileName = string.Format(@"{0}\Basics\{1}.tmplic", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _brand);

                using (var client = new LicenseServicesClient())
                {
                    // Set before encrypting, so the license sent to the service records an online
                    // request.
                    current.RequestSource = RequestSource.Online;
                    var response = new LicenseDataContract();
                    response.LicenseId = current.LicenseId;
                    response.CipherLicenseInfos = CryptLicenceInternal(current);

                    LicenseDataContract result = null;
                    switch (operation)
                    {
                        case ActivationOperation.RequestActivation:
                        case ActivationOperation.RequestAccountCreation:
                            result = client.RequestLicense(response);
                            break;

                        case ActivationOperation.CheckLicence:
                        case ActivationOperation.Renew:
                            result = client.CheckLicense(current.LicenseId, RequestSource.Online);
                            break;
                    }

                    if (result.ResponseCode.StartsWith("ERR_EXCEPTION") || string.IsNullOrEmpty(result.CipherLicenseInfos))
                    {
                        _log.Error(result.ResponseDetail);
                        return result.ResponseCode;
                    }

                    if (File.Exists(tempLicFileName))
                    {
                        File.Delete(tempLicFileName);
                    }
                    File.WriteAllText(tempLicFileName, result.CipherLicenseInfos);
                }

                // current is passed so that CheckActivation can detect a profile change against
                // the local license.
                string retour = CheckActivation(tempLicFileName, current);
                if (File.Exists(tempLicFileName))
                {
                    File.Delete(tempLicFileName);
                }

                _log.InfoFormat("End   : Request online activation ==> {0}", retour);
                return retour;
            }
            catch (ApplicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _log.Error("CallOnlineService", ex);
                return ERR_CONNEXION_WS;
            }
        }

        /// <summary>
        /// With a BrandInfo, deletes the service temp file and the license file, then saves a fresh
        /// evaluation; without one it does nothing. Only ApplicationException is caught, and it is
        /// rethrown.
        /// </summary>
        public void DeleteLicenseFile()
        {
            try
            {
                if (_brandInfo != null)
                {
                    string extensionSuffixChar = _brandInfo.ExtensionSuffixChar;
                    string tempLicFileName = string.Format(@"{0}\Basics\{1}.tmplic", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _brand);
                    // Rebuilds the path the constructor uses in its BrandInfo branch, in a local
                    // variable that hides the field.
                    string _licFilePath = string.Format(@"{0}\BaSiCs\BaSiCs.lic{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), extensionSuffixChar);

                    if (File.Exists(tempLicFileName))
                    {
                        File.Delete(tempLicFileName);
                    }

                    if (File.Exists(_licFilePath))
                    {
                        File.Delete(_licFilePath);
                    }
                    LicenseInfo licence = GenerateEvaluation();
                    SaveLicenceInfo(licence);

                }
            }
            catch (ApplicationException)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks the request as offline and writes the encrypted license to the request file and to
        /// the local license file. For an OffLine status the result is "OK_OFFLINE_OFFLINE". A
        /// write failure returns ERR_ACTIVATION_SAVINGFILE.
        /// </summary>
        private string RequestOfflineActivation(LicenseInfo current, string requestFileName)
        {
            string returnInfo = string.Empty;
            try
            {
                current.RequestSource = RequestSource.Offline;

                SaveLicenceInfo(current, requestFileName);
                SaveLicenceInfo(current);

                return string.Format(OK_LICENSESTATUS, current.LicenseStatus.ToString().ToUpper(), current.RequestSource.ToString().ToUpper());
            }
            catch (Exception ex)
            {
                _log.Error("Copy file Error", ex);
                returnInfo = ERR_ACTIVATION_SAVINGFILE;
            }
            return returnInfo;
        }

        /// <summary>
        /// Posts the brand, the user name and the password (decrypted by CTools) as JSON to url
        /// over HTTP/1.0 without keep-alive, and returns the Url field of the JSON reply. An empty
        /// reply, or one starting with an HTML doctype, throws.
        /// </summary>
        public string GetToken(string brand, string userName, string password, string url)
        {
            Uri uri = new Uri(url);
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);

            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/json";
            httpRequest.KeepAlive = false;
            httpRequest.ProtocolVersion = HttpVersion.Version10;

            var postData = JsonConvert.SerializeObject(new TempTokenRequest() { Brand = brand, UserName = userName, Password = CTools.DecryptString(password) });
            using (StreamWriter streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
            {
                streamWriter.Write(postData);
                streamWriter.Flush();
                streamWriter.Close();
            }

            using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
            {
                using (Stream dataStream = httpResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(dataStream, Encoding.UTF8))
                    {
                        string result = streamReader.ReadToEnd();
                        if (string.IsNullOrEmpty(result) || result.StartsWith("<!DOCTYPE html>"))
                        {
                            throw new Exception("Failed to get temp token");
                        }


                        var tempTokenResult = JsonConvert.DeserializeObject<TempTokenResponse>(result);
                        
                        return tempTokenResult.Url;
                    }
                }
            }
        }

        /// <summary>
        /// Changes process-wide ServicePointManager settings before calling the security service:
        /// TLS 1.2, a certificate callback that accepts only when no SSL policy errors are
        /// reported, and Expect100Continue. These settings apply to every later connection in the
        /// process.
        /// </summary>
        public string GetUrl(string brand)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.Expect100Continue = true;
                        
            using SecurityServiceClient sc = new SecurityServiceClient();
            string url = sc.GetUrl(brand);
            return url;
        }

        /// <summary>
        /// Validates a response file received offline and appends "_OFFLINE" to the code that
        /// CheckActivation returns.
        /// </summary>
        private string CheckOfflineActivation(LicenseInfo current, string licenceFilename)
        {
            string retInfo = CheckActivation(licenceFilename);
            return retInfo + "_OFFLINE";
        }

        /// <summary>
        /// An unreadable file returns "ERR_INVALIDFILE". When ResponseCode starts with "OK", the
        /// license is checked against this machine; a result other than Evaluation or Full is saved
        /// with that type and returned as "ERR_" plus the type. Otherwise the license is saved
        /// locally, the preferences are synced, and "OK_&lt;status&gt;_&lt;source&gt;" is returned.
        /// A code starting with ERR_INVALIDUSEREXPIRED stores the computed type. Any other code is
        /// saved and returned with the source, defaulting to "ERR_MISSINGRET".
        /// </summary>
        private string CheckActivation(string licenseFilename, LicenseInfo current = null)
        {
            LicenseInfo returnInfo = ReadLicenceInfo(licenseFilename);
            if (returnInfo == null)
            {
                return string.Format(ERR_INVALIDLICENSE, "INVALIDFILE").ToUpper();
            }

            if (!string.IsNullOrEmpty(returnInfo.ResponseCode) && returnInfo.ResponseCode.StartsWith("OK"))
            {
                var licenceTypeCode = CheckLicenceValidity(returnInfo);

                if (licenceTypeCode != LicenceType.Evaluation
                    && licenceTypeCode != LicenceType.Full)
                {
                    if (returnInfo.LicenseStatus != LicenceStatus.Created || returnInfo.LicenseStatus != LicenceStatus.Giving)
                    {
                        returnInfo.LicenseType = licenceTypeCode;
                        SaveLicenceInfo(returnInfo);
                        return string.Format(ERR_INVALIDLICENSE, licenceTypeCode).ToUpper();
                    }
                }

                // Replaces the local license with the server's, so later reads see the activated
                // license.
                SaveLicenceInfo(returnInfo);

                // Profile Gallavia - Customer
                if (returnInfo.UserInfo.Profile.CustomerProfile)
                {
                    // For customer profiles, the price list and user id from the server are copied
                    // into the preferences when the price list differs.
                    var prefUser = LoadPreferences();
                    if (returnInfo.UserInfo.Preference != null)
                    {
                        if (prefUser.PriceListID != returnInfo.UserInfo.Preference.PriceListID)
                        {
                            prefUser.PriceListID = returnInfo.UserInfo.Preference.PriceListID;
                            prefUser.UserID = returnInfo.UserInfo.UserID;
                            this.SavePreferences(prefUser);
                        }
                    }

                    // When the preferences belong to another user id, both profile copies are
                    // reset from the license.
                    if (prefUser.UserID != returnInfo.UserInfo.UserID)
                    {
                        prefUser.CurrentProfile = returnInfo.UserInfo.Profile.Clone<Profile>();
                        prefUser.OriginalProfile = returnInfo.UserInfo.Profile.Clone<Profile>();
                        this.SavePreferences(prefUser);
                    }
                }

                // When called from the online path, a change in profile id against the local
                // license also refreshes both profile copies in the preferences.
                if (current != null)
                {
                    if (returnInfo.UserInfo.Profile.ProfileID != current.UserInfo.Profile.ProfileID)
                    {
                        var prefUser = LoadPreferences();
                        if (returnInfo.UserInfo.Preference != null)
                        {
                            prefUser.CurrentProfile = returnInfo.UserInfo.Profile.Clone<Profile>();
                            prefUser.OriginalProfile = returnInfo.UserInfo.Profile.Clone<Profile>();
                            this.SavePreferences(prefUser);
                        }

                        if (prefUser.UserID != returnInfo.UserInfo.UserID)
                        {
                            prefUser.CurrentProfile = returnInfo.UserInfo.Profile.Clone<Profile>();
                            prefUser.OriginalProfile = returnInfo.UserInfo.Profile.Clone<Profile>();
                            this.SavePreferences(prefUser);
                        }
                    }
                }

                return string.Format(OK_LICENSESTATUS, returnInfo.LicenseStatus, returnInfo.RequestSource).ToUpper();
            }
            else if (returnInfo.ResponseCode != null && returnInfo.ResponseCode.StartsWith("ERR_INVALIDUSEREXPIRED"))
            {
                var licenceTypeCode = CheckLicenceValidity(returnInfo);
                returnInfo.LicenseType = licenceTypeCode;
            }
            
            SaveLicenceInfo(returnInfo);
            // For example, a code "ERR_X" with source Online returns "ERR_X_ONLINE".
            return string.Format("{0}_{1}", returnInfo.ResponseCode ?? "ERR_MISSINGRET", returnInfo.RequestSource).ToUpper();
        }

        /// <summary>
        /// Loads the localized subject, body and labels for the current culture and asks the
        /// password service to email the account details to the address for this brand. Returns the
        /// service's result; _brandInfo must be set.
        /// </summary>
        public bool SendForgotPassword(string email, ResourceManager _resManager)
        {
            using (var client = new PasswordServicesClient())
            {
                var dict = new Dictionary<string, string>();
                var emailSubject = _resManager.GetString("your access parameters", Thread.CurrentThread.CurrentCulture);
                var emailBody = _resManager.GetString("EmailBody", Thread.CurrentThread.CurrentCulture);
                var mailLogin = _resManager.GetString("mailLogin", Thread.CurrentThread.CurrentCulture);
                var mailPassword = _resManager.GetString("mailPassword", Thread.CurrentThread.CurrentCulture);

                dict.Add("subject", emailSubject);
                dict.Add("emailContent", emailBody);
                dict.Add("login", mailLogin);
                dict.Add("password", mailPassword);

                return client.SendPassword(email, dict, _brandInfo.EmailLicenseManager, _brandInfo.BrandCode, _brandInfo.BrandName);
            }
        }
        #endregion

    }
}
