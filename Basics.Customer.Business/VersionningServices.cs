/*
 * Asks a remote versioning service whether a newer application build or reference database exists
 * for the current brand, and downloads it over HTTP into the folder of the local database file.
 * CheckNewVersionAvailable looks for an application update first and compares database dates only
 * when none is offered; DownloadDatabase fetches the database without comparing. Both clear
 * DownloadedFilePath, return early without a connected network listener, and pass the work to
 * DownloadUpdates, which names files after the brand, validates a downloaded database by opening
 * it, and reports progress through DownloadStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Data.SQLite;
using System.Linq;
using Arcade.Net;
using Arcade.Tools;
using Basics.Customer.Business.VersionSvcProxy;
using Basics.Customer.DataAccess.RefData;
using log4net;
using Basics.Entities;

namespace Basics.Customer.Business
{
    public class VersionningServices : BaseServices
    {
        /// <summary>
        /// Message keys sent to DownloadStatusChanged subscribers, with 0 percent when a download
        /// starts and 100 when it ends.
        /// </summary>
        public const string NOTIF_APPLICATIONDOWNLOADED = "NOTIF_APPLICATIONDOWNLOADED";
        public const string NOTIF_CEDATABASEDOWNLOADED = "NOTIF_CEDATABASEDOWNLOADED";
        public const string NOTIF_NEWVERSIONAPPAVAILABLE = "NOTIF_NEWVERSIONAPPAVAILABLE";
        public const string NOTIF_NEWCEDATABASEAVAILABLE = "NOTIF_NEWCEDATABASEAVAILABLE";
        public const string NOTIF_BLCDOWNLOADED = "NOTIF_BLCDOWNLOADED";

        readonly ILog _log = LogManager.GetLogger("VersionningServices");
        /// <summary>
        /// May be null; both check methods then return without contacting the server.
        /// </summary>
        readonly NetworkListener _networkListener;
        public event EventHandler<StatusEventArgs> DownloadStatusChanged;

        /// <summary>
        /// Null when nothing was downloaded or a downloaded database failed validation; otherwise
        /// the path of the downloaded file.
        /// </summary>
        public string DownloadedFilePath { get; set; }

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public VersionningServices(Brand brand, BrandInfo brandInfo, RefDataContext refDataContext, NetworkListener networkListener) : base(brand, brandInfo, refDataContext)
        {
            _log.Debug("Start : VersionningServices");
            _log.DebugFormat("- VersionningServices - Brand = {0}", brand.ToString());
            if (brandInfo != null) _log.DebugFormat("- VersionningServices - BrandInfo = {0}", brandInfo.ToString());
            _networkListener = networkListener;
            _log.Debug("End   : VersionningServices");
        }
        #endregion

        #region Central Members
        /// <summary>
        /// Cette méthode permet de vérifier si des nouvelles
        /// version de la base de données ou de l'application
        /// sont disponibles.
        /// </summary>
        public void CheckNewVersionAvailable(RefDataServices refDataService)
        {
            // Every exception, including network and download failures, is logged and swallowed,
            // so callers learn the outcome only from DownloadedFilePath and the status events.
            try
            {
                _log.Debug("Start : CheckNewVersionAvailable");

                // Cleared first so a path from an earlier run is not taken for a new download.
                DownloadedFilePath = null;

                Version serverVersion = GetAppVersion();

                if (this._networkListener == null)
                {
                    return;
                }

                if (!this._networkListener.IsConnected)
                {
                    return;
                }

                //Query read only webservice for new versions
                using var versionProxy = new VersionServicesClient();
                var absoluteUrl = versionProxy.Endpoint.Address.Uri.AbsoluteUri;
                string locBrand = _brand.ToString();
                // The endpoint address minus its last segment is the base for download URLs; an
                // address ending in svc/Version.svc leaves a base ending in svc, to which
                // /Download/ and the file name are appended.
                absoluteUrl = absoluteUrl.Remove(absoluteUrl.LastIndexOf("/"));

                _log.DebugFormat("- CheckNewVersionAvailable - Brand = {0}", locBrand);
                _log.DebugFormat("- CheckNewVersionAvailable - BrandInfo = {0}", (_brandInfo == null ? "" : _brandInfo.ToString()));

                var appServerVersion = versionProxy.GetApplicationVersionNew(locBrand, _brandInfo);

                // An application update takes priority; when one is found, the database date is
                // not checked in this call.
                if (appServerVersion > serverVersion)
                {
                    _log.DebugFormat("Run  : Nouvelle version a été détecté {0}", appServerVersion);

                    // download new version
                    DownloadedFilePath = DownloadUpdates("APPLICATION", refDataService.DatabasePath, absoluteUrl, appServerVersion);
                }
                else
                {
                    // The local file's creation time in UTC stands for the database version; a
                    // later server generation date triggers a download.
                    DateTime locFileVersion = File.GetCreationTimeUtc(refDataService.DatabasePath);
                    DateTime locCeDBGenerationDateServer = versionProxy.GetCeDBGenerationDateNew(locBrand, _brandInfo);


                    // When validation fails DownloadUpdates returns null, and File.Exists(null) is
                    // false, so the timestamp step below is skipped.
                    if (locCeDBGenerationDateServer > locFileVersion)
                    {
                        _log.DebugFormat("Run  : Nouvelle version de la base {0}", locCeDBGenerationDateServer);

                        // download new version
                        DownloadedFilePath = DownloadUpdates("DATABASE", refDataService.DatabasePath, absoluteUrl,
                                                             locCeDBGenerationDateServer, refDataService.ConnectionString);

                        // update last version database with the creation date of the server for comparator
                        if (File.Exists(DownloadedFilePath))
                            File.SetCreationTimeUtc(DownloadedFilePath, locCeDBGenerationDateServer);
                    }
                }
                _log.Debug("End   : CheckNewVersionAvailable");
            }
            catch (Exception e)
            {
                _log.Error("Erreur lors de la vérification des nouvelles versions", e);
            }
        }

        /// <summary>
        /// Cette méthode permet de telecharger la base de données en cas de problème
        /// </summary>
        public bool DownloadDatabase(RefDataServices refDataService)
        {
            // Downloads the database without comparing dates; returns false when offline, when
            // validation fails, or on any exception.
            try
            {
                _log.Debug("Start : DownloadDatabase");

                DownloadedFilePath = null;

                Version serverVersion = GetAppVersion();

                if (this._networkListener == null)
                {
                    return false;
                }

                if (!this._networkListener.IsConnected)
                {
                    return false;
                }

                //Query read only webservice for new versions
                using var versionProxy = new VersionServicesClient();
                var absoluteUrl = versionProxy.Endpoint.Address.Uri.AbsoluteUri;
                absoluteUrl = absoluteUrl.Remove(absoluteUrl.LastIndexOf("/"));

                DateTime locCeDBGenerationDateServer = versionProxy.GetCeDBGenerationDateNew(_brand.ToString(), _brandInfo);

                _log.DebugFormat("Run  : Nouvelle version de la base {0}", locCeDBGenerationDateServer);

                // download new version
                DownloadedFilePath = DownloadUpdates("DATABASE", refDataService.DatabasePath, absoluteUrl,
                                                     locCeDBGenerationDateServer, refDataService.ConnectionString);

                // update last version database with the creation date of the server for comparator
                if (File.Exists(DownloadedFilePath))
                    File.SetCreationTimeUtc(DownloadedFilePath, locCeDBGenerationDateServer);

                _log.Debug("End   : DownloadDatabase");
                // True only when DownloadUpdates returned the validated temporary file's path.
                return DownloadedFilePath != null;
            }
            catch (Exception e)
            {
                _log.Error("Erreur lors de synchronisation de la base de données locale depuis le serveur", e);
                _log.Debug("End   : DownloadDatabase");
                return false;
            }
        }

        /// <summary>
        /// A database counts as usable only if it opens with the given password and holds at least
        /// one BrandInfo row; any exception while opening or reading counts as corrupted.
        /// </summary>
        private bool CheckDatabase(string fileName, string password)
        {
            try
            {
                using (var repo = new MainDataRepository(fileName, password))
                {
                    if (repo.All<BrandInfo>().FirstOrDefault() == null)
                        return false;

                    return true;
                }
            }
            catch (Exception e)
            {
                _log.Error("CheckDatabase : Database corrupted", e);
                return false;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Cette méthode permet de télécharger la nouvelle
        /// version avec Http.
        /// </summary>
        /// <param name="subject">Objet à télécharger.</param>
        /// <param name="targetFile">Fichier à écrire.</param>
        /// <param name="absoluteUrl">Url de téléchargement.</param>
        /// <param name="serverVersion">Version du fichier.</param>
        /// <returns>Nom du fichier téléchargé.</returns>
        private string DownloadUpdates(string subject, string targetFile, string absoluteUrl, object serverVersion, string connectionString = "")
        {
            // A new HttpHelper per call, so the handler attached below forwards only this
            // download's progress.
            HttpHelper httpHelper = new HttpHelper();
            httpHelper.DownloadStatusChanged += httpHelper_DownloadStatusChanged;

            string localPath = Path.GetDirectoryName(targetFile);

            string dnldFile = string.Empty;
            string workingFile = string.Empty;

            string srvFile = string.Empty;

            string databaseFileName;
            string url;

            // Any other subject falls through to the application block below, where serverVersion
            // must be a Version.
            if (subject == "DATABASE")
            {
                dnldFile = string.Format("RefData-{0}.sqlite.part", _brand);
                workingFile = string.Format("RefData-{0}.sqlite.tmp", _brand);

                databaseFileName = string.Format("RefData-{0}.sqlite", _brand);
                try
                {
                    OnStatusChange(NOTIF_NEWCEDATABASEAVAILABLE, 0);

                    string fileName = $"RefData-{_brand}.zip";
                    url = $"{absoluteUrl}/Download/{fileName}";

                    _log.DebugFormat("Downloading DATABASE from {0}", url);

                    // Removes a leftover .tmp from an earlier run so an old file is not validated
                    // in place of the new download.
                    if (File.Exists(Path.Combine(localPath, workingFile)))
                    {
                        File.Delete(Path.Combine(localPath, workingFile));
                    }

                    httpHelper.DownloadFile(url, Path.Combine(localPath, dnldFile), true, localPath, dnldFile, workingFile);
                }
                catch (ApplicationException ex)
                {
                    // ERROR_FileAlreadyDownloaded is tolerated and processing continues with the
                    // files on disk; any other exception reaches the calling method's catch.
                    if (ex.Message != "ERROR_FileAlreadyDownloaded")
                    {
                        throw;
                    }
                }

                string locFile = Path.Combine(localPath, workingFile);
                // Points the connection string at the .tmp file only to read its password; for
                // brand X, RefData-X.sqlite becomes RefData-X.sqlite.tmp.
                string connStr = connectionString.Replace(databaseFileName, workingFile);
                if (!CheckDatabase(locFile, new SQLiteConnectionStringBuilder(connStr).Password))
                {
                    // A failed check deletes the .tmp file and returns null, which callers read as
                    // no download.
                    File.Delete(locFile);
                    locFile = null;
                }
                else
                {
                    OnStatusChange(NOTIF_CEDATABASEDOWNLOADED, 100);
                }
                
                return locFile;
            }
            
            {
                // For brand X the download goes to XBaSiCsUpdate.zip.part, the kept archive is
                // XBaSiCsUpdate.zip, and XBaSiCsSetup.exe in the same folder gives the version
                // already present.
                dnldFile = string.Format("{0}BaSiCsUpdate.zip.part", _brand);
                workingFile = string.Format("{0}BaSiCsUpdate.zip", _brand);
                databaseFileName = string.Empty;

                srvFile = string.Format("{0}BaSiCsSetup.exe", _brand);

                Version serverVer = (Version) serverVersion;

                //If file already downloaded give the chance to restart.
                if (File.Exists(Path.Combine(localPath, workingFile)))
                {
                    //File version
                    var fileInfo = FileVersionInfo.GetVersionInfo(Path.Combine(localPath, srvFile));
                    // GetVersionInfo throws if the setup executable is missing and new Version
                    // throws if ProductVersion cannot be parsed; either exception reaches the
                    // caller's catch.
                    var version = new Version(fileInfo.ProductVersion);

                    // An existing archive is kept only while the server version is not newer;
                    // server 2.1 against a local 2.0 deletes it so it is fetched again.
                    if (serverVer > version)
                    {
                        File.Delete(Path.Combine(localPath, workingFile));
                    }
                }

                if (!File.Exists(Path.Combine(localPath, workingFile)))
                {
                    try
                    {
                        OnStatusChange(NOTIF_NEWVERSIONAPPAVAILABLE, 0);

                        string fileName = $"{_brand}BaSiCsUpdate.zip";
                        url = $"{absoluteUrl}/Download/{fileName}";

                        _log.DebugFormat("Downloading APPLICATION from {0}", url);

                        httpHelper.DownloadFile(url, Path.Combine(localPath, dnldFile), false, localPath, dnldFile, workingFile);
                    }
                    catch (ApplicationException ex)
                    {
                        if (ex.Message != "ERROR_FileAlreadyDownloaded")
                        {
                            throw;
                        }
                    }
                }

                // Reported and returned even when the download was skipped or tolerated, without
                // checking that the archive exists.
                OnStatusChange(NOTIF_APPLICATIONDOWNLOADED, 100);

                return Path.Combine(localPath, workingFile);
            }
        }

        /// <summary>
        /// Gestion des évènements HttpHelper.DownloadStatusChanged.
        /// </summary>
        private void httpHelper_DownloadStatusChanged(object sender, StatusEventArgs e)
        {
            // Relays HttpHelper progress unchanged, so subscribers see its messages alongside the
            // NOTIF_ keys.
            OnStatusChange(e.Message, e.PercentCompleted);
        }

        /// <summary>
        /// Lets other code publish the BLC completion notice through the same event at 100 percent.
        /// </summary>
        public void UpdateBLCStatusChange()
        {
            OnStatusChange(NOTIF_BLCDOWNLOADED, 100);
        }

        #endregion

        #region events
        private void OnStatusChange(string message, double percentComplete)
        {
            // Subscribers run synchronously on the thread doing the download; with none attached
            // the status is dropped.
            if (DownloadStatusChanged != null)
            {
                DownloadStatusChanged(this, new StatusEventArgs(message, percentComplete));
            }
        }

        #endregion
    }
}
