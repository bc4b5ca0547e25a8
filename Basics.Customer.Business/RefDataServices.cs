/*
 * Locates, validates, updates and maintains a brand-specific SQLite reference database under the
 * common application data folder. LoadBrandInfo first applies a pending ".tmp" copy.
 * CheckAndDownloadDatabase validates it with CheckTmpDatabase, and CopyDatabase overwrites the
 * current file when the copy is newer or the current file fails CheckDatabase; errors in this step
 * are only logged. LoadBrandInfo then opens the database and requires its BrandInfo code to match
 * the service's brand. CheckDatabase may first bring in a file placed beside the executable
 * through TryCopyAfterUpdate, and both CheckDatabase and RepairDatabase can compact the file
 * through PerformVacuum.
 */
namespace Basics.Customer.Business
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;
    using log4net;
    using Arcade.Cryptography;
    using Basics.Customer.DataAccess.RefData;
    using Basics.Entities;
    using System.Security;

    public partial class RefDataServices : BaseServices
    {
        #region Fields
        
        /// <summary>
        /// The password is kept as the SecureString passed in; ConnectionString and
        /// DatabasePassword convert it to plain text on every read.
        /// </summary>
        private readonly SecureString _dbPassword;
        private readonly ILog _log = LogManager.GetLogger(typeof(RefDataServices));

        private ObservableCollection<SystemType> lstSystemType = new ObservableCollection<SystemType>();
        private ObservableCollection<LayoutType> lstLayoutType = new ObservableCollection<LayoutType>();
        #endregion

        #region Constructors

        public RefDataServices(SecureString dbPassword, Brand brand) : base(brand, null)
        {
            _dbPassword = dbPassword;
        }

        #endregion

        #region Properties
        public string ConnectionString
        {
            get
            {
                var unsecurePwd = PasswordHelper.ConvertToUnSecure(_dbPassword);
                // The path fills {0} and the password {1}, giving "Password=<pwd>;Data
                // Source=<common app data>\BaSiCs\RefData-<brand>.sqlite".
                return string.Format("Password={1};Data Source={0}", DatabasePath, unsecurePwd);
            }
        }

        public string DatabasePassword
        {
            get { return PasswordHelper.ConvertToUnSecure(_dbPassword); }
        }

        public string DatabasePath
        {
            // The brand's ToString keeps its case in the file name, while TryCopyAfterUpdate looks
            // for a lower-cased name.
            get { return string.Format(@"{0}\BaSiCs\RefData-{1}.sqlite", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _brand); }
        }

        #endregion

        #region Public methods

        public BrandInfo LoadBrandInfo()
        {
            _log.DebugFormat("Start : LoadBrandInfo for {0}", _brand);

            var brandString = _brand.ToString();

            // A pending update is expected at the current database path with ".tmp" appended.
            var newDatabasePath = DatabasePath + ".tmp";
            try
            {
                if (File.Exists(newDatabasePath))
                {
                    CheckAndDownloadDatabase(newDatabasePath);
                }
            }
            catch(Exception e)
            {
                // Failing to apply the update does not stop loading; the current database is still
                // opened below.
                _log.Error("Impossible d'appliquer la nouvelle version de la base de données", e);
            }

            BrandInfo result;

            using (var repo = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                result = repo.All<BrandInfo>().FirstOrDefault();

                // Check brand is correct
                if (result == null || string.IsNullOrEmpty(result.BrandCode) || result.BrandCode.ToUpperInvariant() != _brand.ToString().ToUpperInvariant())
                {
                    // The exception is thrown inside the using block, so the repository is
                    // disposed as it propagates.
                    throw new ApplicationException("Error_IncorrectBrandDb");
                }
            }

            _log.DebugFormat("End   : LoadBrandInfo for {0}", _brand);
            return result;
        }

        /// <summary>
        /// Looks for RefData-&lt;brand in lower case&gt;.sqlite in the application base directory.
        /// If found, it overwrites the database, then deletes the source so it is applied only
        /// once. CheckDatabase calls it only when the database file is absent.
        /// </summary>
        private void TryCopyAfterUpdate()
        {
            _log.DebugFormat("Start   : TryCopyAfterUpdate for {0}", _brand);

            var executablePath = AppDomain.CurrentDomain.BaseDirectory;
            var tempPath = Path.Combine(executablePath, "RefData-" + _brand.ToString().ToLower() + ".sqlite");

            if (File.Exists(tempPath))
            {
                File.Copy(tempPath, DatabasePath, true);
                _log.DebugFormat("File copied from path: {0} -> to: {1}", tempPath, DatabasePath);
                File.Delete(tempPath);
                _log.DebugFormat("File deleted from path: {0}", tempPath);
            }

            _log.DebugFormat("End   : TryCopyAfterUpdate for {0}", _brand);
        }

        /// <summary>
        /// CheckTmpDatabase derives the temporary path from DatabasePath instead of this argument.
        /// The two agree only when the argument is DatabasePath plus ".tmp", which is what
        /// LoadBrandInfo passes.
        /// </summary>
        private void CheckAndDownloadDatabase(string tmpDatabasePath)
        {
             //Check temporary file validity
            if (CheckTmpDatabase())
            {
                var newCreationDate = File.GetCreationTimeUtc(tmpDatabasePath);
                var currentCreationDate = File.GetCreationTimeUtc(this.DatabasePath);

                // Check if database is up to date
                if (newCreationDate > currentCreationDate || !CheckDatabase())
                {
                    //Erase current database and copy new file
                    CopyDatabase();
                }
                else
                {
                    // Delete unnecessary file
                    File.Delete(tmpDatabasePath);
                }
            }
            else
            {
                // Delete corrupted file
                File.Delete(tmpDatabasePath);
                // The invalid file is deleted before this bare exception, which LoadBrandInfo
                // catches and logs.
                throw new Exception();
            }

        }

        /// <summary>
        /// Derives the temporary path itself and logs but does not rethrow failures, so a caller
        /// cannot tell whether the copy happened.
        /// </summary>
        public void CopyDatabase()
        {
            //Erase current database and copy new file
            var newDatabasePath = this.DatabasePath + ".tmp";
            var newCreationDate = File.GetCreationTimeUtc(newDatabasePath);
            var oldCreationDate = File.GetCreationTimeUtc(this.DatabasePath);
            try
            {
                // Collecting and waiting for finalizers runs finalizers of unreferenced objects,
                // which can release file handles still open on the database before it is
                // overwritten.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                // File.Copy with overwrite refuses a hidden destination, so the Hidden flag is
                // cleared first. The saved attributes are restored afterwards.
                var oldfileAttributes = File.GetAttributes(this.DatabasePath);                
                if (oldfileAttributes.HasFlag(FileAttributes.Hidden))
                {
                    File.SetAttributes(this.DatabasePath, oldfileAttributes & ~FileAttributes.Hidden);
                }

                File.Copy(newDatabasePath, this.DatabasePath, true);
                File.Delete(newDatabasePath);
                File.SetCreationTimeUtc(this.DatabasePath, newCreationDate); //To fix bug : newCreationDate change after file operation
                File.SetAttributes(this.DatabasePath, oldfileAttributes);   
            }
            catch (Exception e)
            {
                _log.Error("Failed to Copy Database",e);
            }
        }

        /// <summary>
        /// Returns the local creation time in the current culture's short date format. Returns an
        /// empty string when the file is missing or any error occurs.
        /// </summary>
        public string DataBaseCreationDate()
        {
            try
            {
                if (File.Exists(DatabasePath))
                {
                    FileInfo dbFile = new FileInfo(DatabasePath);
                    DateTime creationDate = dbFile.CreationTime;
                    return creationDate.ToShortDateString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                _log.Error("DataBaseCreationDate : Database corrupted",e);
                return "";

            }
            
        }

        /// <summary>
        /// Returns true only when the file holds at least 5,000,000 bytes and contains a BrandInfo
        /// row; a true result also triggers a vacuum. Any exception counts as false.
        /// </summary>
        public bool CheckDatabase()
        {
            try
            {
                if (!File.Exists(DatabasePath))
                {
                    TryCopyAfterUpdate();
                }
                using (var repo = new MainDataRepository(DatabasePath, DatabasePassword))
                {
                    if (File.Exists(DatabasePath))
                    {
                        FileInfo dbFile = new FileInfo(this.DatabasePath);
                        // For example, a 4.9 MB file fails. If the file is still absent after
                        // TryCopyAfterUpdate, this size check is skipped and the query below
                        // decides the result.
                        if (dbFile.Length < 5000000)
                        {
                            return false;
                        }
                    }

                    var result = repo.All<BrandInfo>().FirstOrDefault();
                    if (result == null)
                    {
                        return false;
                    }
                    else
                    {
                        // ShrinkDatabase swallows its own errors, so a failed vacuum leaves the
                        // result true. The vacuum runs while this repository is still open.
                        ShrinkDatabase();
                        return true;
                    }
                }
            }
            catch(System.ExecutionEngineException e)
            {
                _log.Error("CheckDatabase : Database corrupted", e);
                return false;
            }            
            catch (Exception e)
            {
                _log.Error("CheckDatabase : Database corrupted", e);
                return false;
            }
        }

        public void ShrinkDatabase()
        {
            try
            {
                PerformVacuum(DatabasePath);
            }
            catch (Exception e)
            {
                _log.Error("CheckDatabase : Database shrink problem", e);
            }
        }

        /// <summary>
        /// Applies the same size and BrandInfo tests as CheckDatabase to the temporary file,
        /// without a fallback copy and without vacuuming.
        /// </summary>
        public bool CheckTmpDatabase()
        {
            try
            {
                var tmpDatabasePath = DatabasePath.Replace(".sqlite", ".sqlite.tmp");
                using (var repo = new MainDataRepository(tmpDatabasePath, DatabasePassword))
                {
                    if (File.Exists(tmpDatabasePath))
                    {
                        FileInfo dbFile = new FileInfo(tmpDatabasePath);
                        if (dbFile.Length < 5000000)
                        {
                            return false;
                        }
                    }

                    var result = repo.All<BrandInfo>().FirstOrDefault();
                    if (result == null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                    

                }
            }
            catch (Exception e)
            {
                _log.Error("CheckTmpDatabase : Temporary Database corrupted", e);
                return false;
            }
        }

        public bool RepairDatabase() 
        {
            try
            {
                using (var connection = new SQLiteConnection("Data Source=" + DatabasePath))
                {
                    // The password is applied only when non-empty, and before Open, because the
                    // connection must be keyed before it is opened.
                    if (!string.IsNullOrEmpty(DatabasePassword))
                    {
                        connection.SetPassword(DatabasePassword);
                    }
                    connection.Open();

                    using (var command = new SQLiteCommand(connection))
                    {
                        // Perform PRAGMA integrity_check
                        command.CommandText = "PRAGMA integrity_check;";
                        string integrityResult = (string)command.ExecuteScalar();

                        if (integrityResult == "ok")
                        {
                            _log.Info("Database is healthy.");
                        }
                        else
                        {
                            _log.Info("Database integrity check failed.");
                            PerformVacuum(DatabasePath);
                        }
                    }
                }                  
                return true;
            }
            catch (Exception e)
            {
                _log.Error("RepaireDatabase failed",e);
                return false;
            }          
        }
        /// <summary>
        /// Compacts the file with VACUUM over its own connection. It logs and rethrows, so callers
        /// choose the outcome: ShrinkDatabase swallows the error, while RepairDatabase returns
        /// false.
        /// </summary>
        private void PerformVacuum(string databasePath)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + databasePath + ";"))
                {
                    if (!string.IsNullOrEmpty(DatabasePassword))
                    {
                        connection.SetPassword(DatabasePassword);
                    }
                    connection.Open();

                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "VACUUM;";
                        command.ExecuteNonQuery();

                        _log.Info("Database repair (VACUUM) completed.");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("An error occurred during VACUUM: " + ex.Message);
                throw;
            }
        }
        #endregion

    }
}
