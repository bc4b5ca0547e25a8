/*
 * Tests the reference-database part of RefDataServices on databases built by TestDatabase.
 * Covered: loading the brand row, applying or discarding a pending download, size and brand
 * checks, copying, shrinking, repairing and reporting the creation date. CreateTmp writes a second
 * database at the live path plus ".tmp", the place the services look for a download. It gives that
 * database its own brand name, so a test can tell from the name which of the two files was read.
 */
using System;
using System.IO;
using System.Linq;
using Basics.Customer.DataAccess.RefData;
using Basics.Entities;
using Xunit;

namespace Basics.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// The download path that LoadBrandInfo, CheckTmpDatabase and CopyDatabase pick up, as the
        /// assertions on File.Exists(Tmp) below show.
        /// </summary>
        private static string Tmp => TestDatabase.Path + ".tmp";

        /// <summary>
        /// Brand code stays "Basics" so the download matches the services' brand; only BrandName
        /// changes. With large false the download is too small for CheckTmpDatabase.
        /// </summary>
        private static void CreateTmp(string brandName, bool large = true)
        {
            TestDatabase.Fill(Tmp, large, "Basics");
            using (var repo = new MainDataRepository(Tmp, string.Empty))
            {
                var brand = repo.Find<BrandInfo>("Basics");
                brand.BrandName = brandName;
                repo.Update(brand);
            }
        }

        [Fact]
        public void LoadBrandInfoReturnsTheDatabaseBrand()
        {
            // The default database carries brand code "Basics" and brand name "BaSiCs".
            var services = TestDatabase.Create();

            BrandInfo brand = services.LoadBrandInfo();

            Assert.Equal("Basics", brand.BrandCode);
            Assert.Equal("licences@example.com", brand.EmailLicenseManager);
        }

        [Fact]
        public void LoadBrandInfoRefusesTheDatabaseOfAnotherBrand()
        {
            // A database whose brand code differs from the services' brand is refused with the
            // message key rather than loaded.
            var services = TestDatabase.Create(brandCode: "Other");

            var error = Assert.Throws<ApplicationException>(() => services.LoadBrandInfo());
            Assert.Equal("Error_IncorrectBrandDb", error.Message);
        }

        [Fact]
        public void LoadBrandInfoAppliesANewerDatabaseFirst()
        {
            var services = TestDatabase.Create();
            // A valid download at Tmp replaces the database before the brand is read, so the name
            // comes back as "Downloaded" and the .tmp file is gone.
            CreateTmp("Downloaded");

            Assert.Equal("Downloaded", services.LoadBrandInfo().BrandName);
            Assert.False(File.Exists(Tmp));
        }

        [Fact]
        public void LoadBrandInfoDeletesACorruptDownload()
        {
            var services = TestDatabase.Create(large: true);
            // Text at Tmp is no SQLite database: the current database stays in use and the bad
            // file is deleted.
            File.WriteAllText(Tmp, "this is not a database, only some text long enough to fill a header page");

            Assert.Equal("BaSiCs", services.LoadBrandInfo().BrandName);
            Assert.False(File.Exists(Tmp));
        }

        [Fact]
        public void CheckDatabaseAcceptsOnlyALargeDatabaseWithItsBrand()
        {
            // Brand alone is not enough; the default, small database fails the size check.
            Assert.True(TestDatabase.Create(large: true).CheckDatabase());
            Assert.False(TestDatabase.Create().CheckDatabase());
        }

        [Fact]
        public void CheckDatabaseTakesTheCopyLeftInTheProgramFolder()
        {
            var services = TestDatabase.Create(large: true);
            // Brand code in lower case in the file name, beside the test binaries; CheckDatabase
            // moves it into DatabasePath, so the copy is gone afterwards.
            string programCopy = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RefData-basics.sqlite");
            File.Copy(services.DatabasePath, programCopy, true);
            File.Delete(services.DatabasePath);

            Assert.True(services.CheckDatabase());
            Assert.True(File.Exists(services.DatabasePath));
            Assert.False(File.Exists(programCopy));
        }

        [Fact]
        public void CheckTmpDatabaseNeedsALargeDownloadWithABrandRow()
        {
            var services = TestDatabase.Create();
            CreateTmp("Downloaded");
            // Three cases: a large download with its brand row passes, the same without brand rows
            // fails, and a small download with its brand row fails.
            Assert.True(services.CheckTmpDatabase());

            using (var repo = new MainDataRepository(Tmp, string.Empty))
            {
                repo.Delete<BrandInfo>(b => true);
            }
            Assert.False(services.CheckTmpDatabase());

            TestDatabase.Create(large: true);
            CreateTmp("Downloaded", false);
            Assert.False(services.CheckTmpDatabase());
        }

        [Fact]
        public void CopyDatabaseReplacesTheDatabaseWithTheDownload()
        {
            var services = TestDatabase.Create();
            CreateTmp("Downloaded", false);

            // The download is small here, which CheckTmpDatabase refuses, yet CopyDatabase still
            // puts it in place.
            services.CopyDatabase();

            Assert.False(File.Exists(Tmp));
            using (var repo = new MainDataRepository(services.DatabasePath, string.Empty))
            {
                Assert.Equal("Downloaded", repo.All<BrandInfo>().Single().BrandName);
            }
        }

        [Fact]
        public void ShrinkDatabaseGivesBackTheSpaceOfDeletedRows()
        {
            var services = TestDatabase.Create(large: true);
            using (var repo = new MainDataRepository(services.DatabasePath, string.Empty))
            {
                // The assertion needs the padding rows to fill more than half of the file, e.g. a
                // 10 MB file must shrink below 5 MB.
                repo.Delete<Parameter>(p => p.ParCode == "PADDING");
            }
            long before = new FileInfo(services.DatabasePath).Length;

            services.ShrinkDatabase();

            Assert.True(new FileInfo(services.DatabasePath).Length < before / 2);
        }

        [Fact]
        public void RepairDatabaseReportsWhetherTheDatabaseCouldBeChecked()
        {
            var services = TestDatabase.Create();
            Assert.True(services.RepairDatabase());

            File.Delete(services.DatabasePath);
            // A directory at the database path makes the database impossible to open;
            // RepairDatabase must return false, not throw.
            Directory.CreateDirectory(services.DatabasePath);
            try
            {
                Assert.False(services.RepairDatabase());
            }
            finally
            {
                // Removed in finally so later tests can create the file at this path again.
                Directory.Delete(services.DatabasePath);
            }
        }

        [Fact]
        public void DataBaseCreationDateIsEmptyWithoutDatabase()
        {
            var services = TestDatabase.Create();
            // The file's creation time as a short date in the current culture; once the file is
            // gone the result is an empty string.
            Assert.Equal(new FileInfo(services.DatabasePath).CreationTime.ToShortDateString(), services.DataBaseCreationDate());

            File.Delete(services.DatabasePath);
            Assert.Equal("", services.DataBaseCreationDate());
        }
    }
}
