/*
 * Checks how RefDataServices loads reference data into a RefDataContext for a given profile and
 * preference, against a database that TestDatabase.Create builds for each load. The tests read the
 * context's lists and per-module dictionaries. They then call FillUserRefData and
 * FillManufacturerStandLength on a context that is already loaded, since both work on lists the
 * load filled. One test writes a motor model file into the user's application data folder and
 * removes it again, so it touches the real user profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Arcade.Tools;
using Basics.Customer.Business;
using Basics.Entities;
using Xunit;

namespace Basics.Tests
{
    public class RefDataLoadTests
    {
        /// <summary>
        /// Profile 7, flagged as a customer profile; the helper below and the tests that only need
        /// a customer to load as both use it.
        /// </summary>
        public static readonly Profile SmallCustomer = new Profile { ProfileID = 7, ProfileName = "Small customer", CustomerProfile = true };

        /// <summary>
        /// Loads as SmallCustomer with no second profile; a null preference becomes en-US, so
        /// callers that do not care about language get English lists.
        /// </summary>
        public static RefDataContext Load(Preference preference = null)
        {
            return TestDatabase.Create().LoadRefData(SmallCustomer, null, preference ?? new Preference { IetfLanguageTag = "en-US" });
        }

        /// <summary>
        /// The per-user file that FillUserRefData reads its extra motor models from, under the
        /// roaming application data folder.
        /// </summary>
        private static string UserMotorModelsFile =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Basics", "basics.mmds");

        [Fact]
        public void LoadRefDataFiltersCellRangesAndElements()
        {
            // A profile without module rows: no module filter touches the elements' blocks.
            var rc = TestDatabase.Create().LoadRefData(new Profile { ProfileID = 3, ProfileName = "Salesman" }, null, new Preference { IetfLanguageTag = "en-US" });

            // Only three range codes survive the profile's filter, in this order; the competitor
            // links, photo and FPB lists follow the same filtered ranges.
            Assert.Equal(new[] { "FPB", "SBH", "SPH" }, rc.LstCellRange.Select(c => c.RangeCode).ToArray());
            Assert.Equal(5, rc.LstCellRangeCompetitors.Count);
            Assert.Equal("FPB-1", rc.LstFPBRange.Single().RangePartNumber);
            Assert.Equal("CR-A", rc.LstCellRangePhoto.Single().RangePartNumber);
            // The list is sorted first, so the check does not depend on the order in which the
            // elements are read.
            Assert.Equal(new[] { "EL-A1", "EL-B1" }, rc.LstElements.Select(e => e.EquippedElementPartNumber).OrderBy(p => p).ToArray());

            // The element of range CR-A comes back with its blocks, wiring principle and stand
            // models attached, and the range with its charging reference, not just keys.
            var element = rc.LstCellRange.Single(c => c.RangePartNumber == "CR-A").Elements.Single();
            Assert.Equal(new[] { "BLK-A1", "BLK-A2" }, element.Blocks.Select(b => b.PartNumber).ToArray());
            Assert.Equal("Standard", element.WiringPrinciple.WiringPrincipleDesignation);
            Assert.Equal("SM-1", element.ElementStandModels.Single().StandModel.StandModelPartNumber);
            Assert.Equal("KT1", rc.LstCellRange.Single(c => c.RangePartNumber == "CR-A").KtCharging.KtChargingReference);
            // With no module rows for the profile, no per-module range list is built.
            Assert.Empty(rc.LstCellRange2);
        }

        [Fact]
        public void LoadRefDataKeepsPerModuleTheRangesOfTheProfileBlocks()
        {
            // Profile 7 has module rows for IEEE and Tco, which is what fills the per-module
            // dictionary checked next.
            var rc = Load();

            Assert.Equal(new[] { ModuleBasicsEnum.IEEE, ModuleBasicsEnum.Tco }, rc.LstCellRange2.Keys.OrderBy(k => k).ToArray());
            var ieee = rc.LstCellRange2[ModuleBasicsEnum.IEEE].Single();
            Assert.Equal("CR-A", ieee.RangePartNumber);
            Assert.Equal("BLK-A1", ieee.Elements.Single().Blocks.Single().PartNumber);
            // EL-A1 holds BLK-A1 (IEEE) and BLK-A2 (Tco): each module keeps its own block, the loaded element both
            var tco = rc.LstCellRange2[ModuleBasicsEnum.Tco];
            Assert.Equal(new[] { "CR-A", "CR-B" }, tco.Select(c => c.RangePartNumber).ToArray());
            Assert.Equal("BLK-A2", tco[0].Elements.Single().Blocks.Single().PartNumber);
            Assert.Equal(new[] { "BLK-A1", "BLK-A2" }, rc.LstElements.Single(e => e.EquippedElementPartNumber == "EL-A1").Blocks.Select(b => b.PartNumber).ToArray());
            // The unfiltered per-module list keeps all four ranges of IEEE, while the filtered one
            // above keeps a single range.
            Assert.Equal(4, rc.LstCellRangeAll[ModuleBasicsEnum.IEEE].Count);
            // The range's application is also listed among the Tco module's applications.
            Assert.Contains(ieee.BrankApplication, rc.ModuleBrankApplications[ModuleBasicsEnum.Tco]);
        }

        [Fact]
        public void LoadRefDataFillsTheReferenceLists()
        {
            // Loaded in French with an administrator as the second profile, so the lists checked
            // below are those of a fr-FR preference.
            var rc = TestDatabase.Create().LoadRefData(SmallCustomer, new Profile { ProfileName = "Administrator" }, new Preference { IetfLanguageTag = "fr-FR" });

            // The profile list holds the customer's profile 7 together with profile 1.
            Assert.Equal(new[] { 1, 7 }, rc.LstProfile.Select(p => p.ProfileID).OrderBy(i => i).ToArray());
            Assert.Equal(new[] { "EN", "FR" }, rc.LstLanguages.Select(l => l.LanguageReference).ToArray());
            Assert.Equal(new[] { "1", "2" }, rc.LstPackedTypes.Select(p => p.PackedTypeReference).ToArray());
            // One competitor is kept for the profile, out of the two in the full list.
            Assert.Equal("C1", rc.LstCompetitors.Single().Reference);
            Assert.Equal(2, rc.LstAllCompetitors.Count);
            // Three oil type rows, in this order of minimum temperature, against two entries in
            // the name list below.
            Assert.Equal(new[] { -10.0, 0, 5 }, rc.LstOilTypes.Select(o => o.OilTypeMinTemprature).ToArray());
            Assert.Equal(new[] { "SAE 30", "SAE 40" }, rc.LstOilTypesNames.Select(o => o.OilTypeReference).ToArray());
            Assert.Equal(new[] { "STD1", "STD2" }, rc.LstSizingStandards.Select(s => s.SizingStandardReference).ToArray());
            Assert.Equal("1", rc.LstSizingStandards[0].StarterMotorsNumber.StarterMotorsNumberReference);
            Assert.Equal("STD1B", rc.LstSizingStandardsAlternative.Single().SizingStandardReference);
            // The charging list starts with an "All" entry ahead of the two references.
            Assert.Equal(new[] { "All", "KT1", "KT2" }, rc.LstKtCharging.Select(k => k.KtChargingReference).ToArray());
            Assert.Equal(new[] { 5, 25 }, rc.LstTemperatures.Select(t => t.TemperatureValue).ToArray());
            Assert.Equal(2, rc.TcoStandardReferences.Count);
            // Under fr-FR, one frequency designation is in French and the other stays in English.
            Assert.Equal(new[] { "Monthly", "Annuel" }, rc.LstTcoOperationFrequencyMultilangue.Select(f => f.TcoOperationFrequencyDesignation).ToArray());
            Assert.Equal(new[] { "FR", "DE", "UC" }, rc.LstCountry.Select(c => c.CountryCode).ToArray());
            Assert.Equal(new[] { "LEFT", "RIGHT" }, rc.LstHorizontalDirection.Select(d => d.LayoutDirectionReference).ToArray());
            Assert.Equal("UP", rc.LstVerticalDirection.Single().LayoutDirectionReference);
            // Each wiring principle resolves its alternate horizontal direction to an entry of the
            // horizontal direction list.
            Assert.Equal("LEFT", rc.LstWiringPrinciples.Single(w => w.WiringPrincipleId == 1).HorizontalAlternateDirection.LayoutDirectionReference);
            Assert.Equal("RIGHT", rc.LstWiringPrinciples.Single(w => w.WiringPrincipleId == 2).HorizontalAlternateDirection.LayoutDirectionReference);
            // The module list and the final voltages are plain values, compared element by element
            // in order.
            Assert.Equal(new[] { 1, 2 }, rc.LstModuleBasics);
            Assert.Equal(new[] { 1f, 1.05f, 1.1f, 1.14f }, rc.LstFinalVoltage);
            Assert.Equal(2, rc.LstStandEQRacksLoads.Count);
            Assert.Equal(2, rc.LstStandModels.Count);
            // Stand model lengths come with their manufacturing factories; the same factory can be
            // listed for several lengths, hence Distinct.
            Assert.Equal(new[] { "F1" }, rc.LstStandModels.Single(s => s.StandModelPartNumber == "SM-1").StandModelLength.SelectMany(l => l.ManufacturedFactories).Select(f => f.ManufacturedFactoryReference).Distinct().ToArray());
            Assert.Equal(new[] { "C18", "C32" }, rc.LstManufacturers.Single(m => m.StartingManufacturerReference == "CAT").MotorModels.Select(m => m.StartingModelReference).ToArray());
            // User motor models stay empty until FillUserRefData runs.
            Assert.Empty(rc.LstUserMotorModels);
        }

        [Fact]
        public void LoadRefDataAgentLoadsParametersAndTranslations()
        {
            // The agent load takes only a profile and fills a narrower context: parameters,
            // translations and languages.
            var rc = TestDatabase.Create().LoadRefDataAgent(SmallCustomer);

            Assert.Contains(rc.LstParameters, p => p.ParCode == "1");
            Assert.Equal(3, rc.LstTranslations.Count);
            Assert.Equal(2, rc.LstLanguages.Count);
            // Elements are not loaded at all, so the list stays null rather than empty.
            Assert.Null(rc.LstElements);
        }

        [Fact]
        public void FillUserRefDataMergesTheUserMotorModels()
        {
            // The context is loaded before the user file exists, so only FillUserRefData can bring
            // its models in.
            var rc = Load();
            string folder = Path.GetDirectoryName(UserMotorModelsFile);
            // Remembered so that the finally block removes the folder only when this test created
            // it.
            bool newFolder = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            // One model of a manufacturer absent from the database, and one extra model of a
            // manufacturer that already exists.
            XmlHelper.SerializeToFile(new List<MotorModel>
            {
                new MotorModel { StartingManufacturerReference = "VOLVO", StartingModelReference = "D13", Displacement = "13", DisplacementUnit = "0" },
                new MotorModel { StartingManufacturerReference = "CAT", StartingModelReference = "MY-C9", Displacement = "9", DisplacementUnit = "0" }
            }, UserMotorModelsFile);
            // The finally block removes the file even when FillUserRefData throws, so later runs
            // and other tests do not pick it up.
            try
            {
                new RefDataServices(new System.Security.SecureString(), Brand.Basics).FillUserRefData(rc);
            }
            finally
            {
                // Under Mono a second spelling of the settings folder would hide the first one's files.
                File.Delete(UserMotorModelsFile);
                // Only a folder this test created is removed; a folder that already existed may
                // hold other user files.
                if (newFolder) Directory.Delete(folder);
            }

            Assert.Equal(2, rc.LstUserMotorModels.Count);
            // VOLVO is new to the list, so a manufacturer is created for it and flagged personal.
            var volvo = rc.LstManufacturers.Single(m => m.StartingManufacturerReference == "VOLVO");
            Assert.True(volvo.ManufacturerPersonal);
            Assert.Equal("D13", volvo.MotorModels.Single().StartingModelReference);
            // CAT already existed, so its model is merged into that manufacturer instead of a
            // second CAT entry being added.
            Assert.Equal(1, rc.LstManufacturers.Count(m => m.StartingManufacturerReference == "CAT"));
            Assert.Contains(rc.LstManufacturers.Single(m => m.StartingManufacturerReference == "CAT").MotorModels, m => m.StartingModelReference == "MY-C9");
        }

        [Fact]
        public void FillManufacturerStandLengthMarksEveryStandModel()
        {
            var rc = Load();
            var services = TestDatabase.Services();
            // ST-3's factories are emptied so that the fill below has something to restore.
            var length = rc.LstStandModels.SelectMany(s => s.StandModelLength).Single(l => l.StandPartNumber == "ST-3");
            length.ManufacturedFactories = new List<ManufacturedFactory>();

            services.FillManufacturerStandLength(rc);

            // Every stand model is flagged, including those whose lengths were already filled.
            Assert.All(rc.LstStandModels, s => Assert.True(s.IsManufacturerDataLoaded));
            Assert.Equal("F2", length.ManufacturedFactories.Single().ManufacturedFactoryReference);
        }
    }
}
