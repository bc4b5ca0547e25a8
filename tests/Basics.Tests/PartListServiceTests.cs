/*
 * Tests PartListService's export of part lists to semicolon-separated text files, and its export
 * folder setting. The folder is kept under a current-user registry key, so the constructor and
 * Dispose both delete that value. Each test instance writes to its own temporary folder, which
 * Dispose removes. A shared helper builds a dry-charged part list that the single and global
 * export tests both read. Expected lines embed today's date, computed once as yyyyMMdd.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Arcade.Wpf.i18n;
using Basics.Customer.Business;
using Basics.Entities;
using Microsoft.Win32;
using Xunit;

namespace Basics.Tests
{
    /// <summary>Part list export to the order system (the "3M" files) and its settings.</summary>
    public class PartListServiceTests : IDisposable
    {
        private const string RegistryKey = @"Software\BaSiCs\Basics";
        /// <summary>
        /// Computed once when the class loads; every expected export line embeds this value.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToString("yyyyMMdd");
        /// <summary>
        /// A new GUID for each test instance keeps each test's files apart.
        /// </summary>
        private readonly string _workDir = Path.Combine(Path.GetTempPath(), "basics-partlist-" + Guid.NewGuid().ToString("N"));

        public PartListServiceTests()
        {
            DeleteExportFolderValue();
        }

        public void Dispose()
        {
            DeleteExportFolderValue();
            if (Directory.Exists(_workDir)) Directory.Delete(_workDir, true);
        }

        /// <summary>
        /// A missing key or value is tolerated: key?. skips a missing key, and the false argument
        /// stops DeleteValue throwing on a missing value.
        /// </summary>
        private static void DeleteExportFolderValue()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKey, true))
            {
                key?.DeleteValue("ExportM3Folder", false);
            }
        }

        /// <summary>
        /// Each call builds a new service on an empty RefDataContext; the exports receive their
        /// data through arguments.
        /// </summary>
        private static PartListService Service()
        {
            var brandInfo = new BrandInfo { BrandCode = "Basics", BrandName = "BaSiCs", ExtensionSuffixChar = "s" };
            return new PartListService(Brand.Basics, brandInfo, new RefDataContext());
        }

        /// <summary>
        /// Builds a cell row of an exported row type; partListNumber lets the second part list in
        /// the global test tag its rows.
        /// </summary>
        private static PartListRow Cells(string partNumber, string description, int quantity, int partListNumber = 1)
        {
            return new PartListRow { Type = PartListRowType.ForwardAsAccountSold, PartListNumber = partListNumber, LineNumber = 1, PartNumber = partNumber, Description = description, Quantity = quantity };
        }

        private static Test CapacityTest()
        {
            return new Test { TestPartNumber = "T-CAP", TestDesignation = "Capacity test", TestDesignationL2 = "Essai de capacite" };
        }

        /// <summary>Cells, a stand, a connector ordered under two part numbers, an empty row, an accessory and a checked test.</summary>
        private static PartList DryChargedPartList()
        {
            return new PartList
            {
                OrderPartListID = 7,
                OrderPartListReference = "PL2026-0042",
                PartListNumber = 1,
                BattSysLabel = "BS-24",
                BattSysQuantity = 2,
                ConfigurationString = "24 x SBH 11",
                EquippedElementQuantity = 24,
                ChargeStateReference = StateOfCharge.DryCharged,
                Details = new List<PartListRow>
                {
                    new PartListRow { Type = PartListRowType.AccessorySection, PartListNumber = 1, LineNumber = 4, PartNumber = "X-0", Description = "Not ordered" },
                    new PartListRow { Type = PartListRowType.AccessorySection, PartListNumber = 1, LineNumber = 3, PartNumber = "CB-1, CB-2", Description = "Connector between blocks", QuantitySaisie = 3 },
                    new PartListRow { Type = PartListRowType.ForwardAsAccountSold, PartListNumber = 1, LineNumber = 2, PartNumber = "ST-1", Description = "Stand 2-1", Quantity = 2, IsStand = true },
                    Cells("EL-A1", "SBH 11 - cell", 24)
                },
                PartListAccessories = new List<Accessory>
                {
                    new Accessory { AccesssoryPartnumber = "EL-25", AccesssoryDesignation = "End lug 25", AccesssoryDesignationL2 = "Cosse 25", Quantity = 4, PartListNumber = 1, LineNumber = 5 }
                },
                PartlistTest = new List<PartlistTest>
                {
                    new PartlistTest { Test = CapacityTest(), IsTestchecked = true, Quantity = 1, PartListNumber = 1, LineNumber = 6 }
                }
            };
        }

        [Fact]
        public void ExportM3Folder_FallsBackToDocumentsThenGivesTheFolderSet()
        {
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // With no stored value, the folder falls back to the user's Documents folder, and that
            // value is then written to the registry.
            Assert.Equal(documents, Service().GetExportM3Folder());
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKey))
            {
                Assert.Equal(documents, key.GetValue("ExportM3Folder"));
            }

            // A folder set through one service instance is read back by another, because it is
            // stored in the registry.
            Service().SetExportM3Folder(_workDir);
            Assert.Equal(_workDir, Service().GetExportM3Folder());
        }

        [Fact]
        public void ExportRowTo3M_WritesOnePartListWithoutLineNumbersNorTests()
        {
            string fullPath = null;
            string folder = Path.Combine(_workDir, "orders");

            // Exports one part list under fr-FR, so the accessory uses its second-language
            // designation. The 3 is written into the ninth field of every line.
            Service().ExportRowTo3M(new CultureInfo("fr-FR"), new Project { ProjectReference = "PRJ-001" }, folder, new Configuration(), DryChargedPartList(), 3, ref fullPath);

            // The file name starts with the configuration string stripped of spaces (24xSBH11),
            // then the marks TFC, a stand part, the 3, and the reference cut at its dash.
            Assert.Equal(Path.Combine(folder, "24xSBH11_TFC_2xSTAND_2_1_3_PL2026.txt"), fullPath);
            // Dashes are removed from part numbers, so EL-A1 becomes ELA1. The row without a
            // quantity gives no line, and the CB-1, CB-2 row gives one line per part number with
            // quantity 2. No test line appears. Lines come out as cells, connectors, accessories,
            // then stand, not in row order.
            Assert.Equal(new[]
            {
                $"ELA1;SBH 11 - cell;24;T;F;C;{Today};;3;",
                $"CB1;Connector between blocks;2;;;;{Today};;3;",
                $"CB2;Connector between blocks;2;;;;{Today};;3;",
                $"EL25;Cosse 25;4;;;;{Today};;3;",
                $"ST1;Stand 2-1;2;T;F;C;{Today};;3;"
            }, File.ReadAllLines(fullPath));
        }

        [Fact]
        public void ExportRowTo3MGlobal_WritesAllPartListsWithLineNumbersAndTests()
        {
            // A fresh-wet part list with no stand and two tests: an unchecked one with quantity 1
            // and one with quantity 0.
            var freshWet = new PartList
            {
                OrderPartListReference = "PL2026-0043",
                PartListNumber = 2,
                BattSysLabel = "BS-12",
                BattSysQuantity = 1,
                ConfigurationString = "12 x SPH 20",
                EquippedElementQuantity = 12,
                ChargeStateReference = StateOfCharge.FreshWet,
                Details = new List<PartListRow> { Cells("EL-B1", "SPH 20 - cell", 12, 2) },
                PartlistTest = new List<PartlistTest>
                {
                    new PartlistTest { Test = CapacityTest(), Quantity = 1, PartListNumber = 2, LineNumber = 2 },
                    new PartlistTest { Test = new Test { TestPartNumber = "T-INS" }, Quantity = 0, PartListNumber = 2, LineNumber = 3 }
                }
            };
            var configs = new List<Configuration> { new Configuration { PartList = DryChargedPartList() }, new Configuration { PartList = freshWet } };
            string fullPath = null;

            // The global export names its file after the project reference and writes each
            // configuration's part list in turn.
            Service().ExportRowTo3MGlobal(new CultureInfo("en-US"), new Project { ProjectReference = "PRJ-001" }, _workDir, configs, ref fullPath);

            Assert.Equal(Path.Combine(_workDir, "PRJ-001_Partlist_All.txt"), fullPath);
            // Each part list opens with a header line built from its battery system label,
            // configuration string and battery system quantity. The ninth field holds that
            // quantity, 2 then 1. Two trailing fields add part list number and line number, the
            // latter empty on the header. Under en-US the accessory keeps End lug 25. The quantity
            // 0 test gives no line, while the unchecked capacity test does.
            Assert.Equal(new[]
            {
                $"BS24;24 x SBH 11;2;;;;{Today};;2;;1;",
                $"ELA1;SBH 11 - cell;24;T;F;C;{Today};;2;;1;1",
                $"CB1;Connector between blocks;2;;;;{Today};;2;;1;3",
                $"CB2;Connector between blocks;2;;;;{Today};;2;;1;3",
                $"EL25;End lug 25;4;;;;{Today};;2;;1;5",
                $"ST1;Stand 2-1;2;T;F;C;{Today};;2;;1;2",
                $"TCAP;Capacity test;1;;;;{Today};;2;;1;6",
                $"BS12;12 x SPH 20;1;;;;{Today};;1;;2;",
                $"ELB1;SPH 20 - cell;12;N;F;D;{Today};;1;;2;1",
                $"TCAP;Capacity test;1;;;;{Today};;1;;2;2"
            }, File.ReadAllLines(fullPath));
        }

        /// <summary>
        /// Each state of charge maps to a charge letter and a delivery letter, used in both the
        /// line and the file name; null leaves both empty.
        /// </summary>
        [Theory]
        [InlineData(StateOfCharge.DryCharged, "F", "C")]
        [InlineData(StateOfCharge.FreshWet, "F", "D")]
        [InlineData(StateOfCharge.RefreshedWet, "W", "D")]
        [InlineData(null, "", "")]
        public void Construct3MData_MarksTheCellsWithTheStateOfCharge(StateOfCharge? state, string charge, string delivery)
        {
            var partList = new PartList { OrderPartListReference = "PL2026-0042", EquippedElementQuantity = 24, ChargeStateReference = state, Details = new List<PartListRow> { Cells("EL-A1", "SBH 11 - cell", 24) } };
            var sb = new StringBuilder();
            string fileName = null;

            // Results come back through the two ref arguments: lines are appended to sb and
            // fileName is set.
            Service().Construct3MData(new CultureInfo("en-US"), partList, 1, ref sb, ref fileName, false, false);

            Assert.Equal($"ELA1;SBH 11 - cell;24;N;{charge};{delivery};{Today};;1;" + Environment.NewLine, sb.ToString());
            // For DryCharged this is 24xSBH11_NFC_1_PL2026.txt; the fourth field reads N here,
            // whereas the stand-carrying part list above is marked T.
            Assert.Equal($"24xSBH11_N{charge}{delivery}_1_PL2026.txt", fileName);
        }

        [Fact]
        public void GetTranslationDictionnary_TranslatesEachKeyForTheUserInterfaceCulture()
        {
            // The database resource manager is installed as the shared translation provider. The
            // finally block restores it and the thread's UI culture so later tests see neither
            // change.
            RefDataServices refSrv = TestDatabase.Create();
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                TranslationManager.Instance.TranslationProvider = refSrv.GetDBResourceManager();
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");

                Dictionary<string, string> french = Service().GetTranslationDictionnary();
                Assert.Equal(35 + 3 * 21, french.Count);
                Assert.Equal("Chassis", french["Stand"]);
                // Without a translation, the key itself.
                Assert.Equal("Oil", french["Oil"]);
                Assert.Equal("End lug-IP2X Sol", french["End lug-IP2X Sol"]);

                // The dictionary follows the UI culture at call time: under en-US, Stand stays
                // Stand.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Stand", Service().GetTranslationDictionnary()["Stand"]);
            }
            finally
            {
                TranslationManager.Instance.TranslationProvider = null;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void Ord_Ur01_IsTheDateAndThePartListId()
        {
            // The date format here is yyMMdd, unlike the yyyyMMdd date in the export lines.
            string date = DateTime.Now.ToString("yyMMdd");

            // The id is padded to at least two digits (7 gives 07, 123 stays 123). The project
            // reference makes no difference, whether null or set.
            Assert.Equal(date + "07", Service().Ord_Ur01(new Project { ProjectReference = null }, new PartList { OrderPartListID = 7 }));
            Assert.Equal(date + "123", Service().Ord_Ur01(new Project { ProjectReference = "PRJ-2026-01" }, new PartList { OrderPartListID = 123 }));
        }
    }
}
