/*
 * Exercises the option lists that RefDataServices builds for a battery configuration. The tests
 * run against fixture data loaded once into LoadedContext and shared by every test in the class.
 * Many service calls return nothing and instead fill a list on the RefDataContext passed in, so
 * each test makes a call and then reads that list back. Later calls in the same test show the list
 * is replaced, not appended to. Helpers look up fixture elements and stands by part number and
 * build a Configuration around element EL-A1. The remaining tests cover translations, layout and
 * system type filters, end lug positions, database countries and resources, range access by
 * profile, and price decryption.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using Basics.Customer.Business;
using Basics.Entities;
using Xunit;

namespace Basics.Tests
{
    public class OptionListTests : IClassFixture<LoadedContext>
    {
        /// <summary>
        /// This is the fixture's shared context, so list fields written by one test stay visible to
        /// the next. Each assertion therefore reads a list right after the call that fills it.
        /// </summary>
        private readonly RefDataContext _rc;
        /// <summary>
        /// Built anew for each test, since xUnit creates one class instance per test method.
        /// </summary>
        private readonly RefDataServices _services = TestDatabase.Services();
        /// <summary>
        /// These preferences carry only a language tag; with no dimension unit set, the English one
        /// yields lengths labelled in mm, as the string length test shows.
        /// </summary>
        private readonly Preference _english = new Preference { IetfLanguageTag = "en-US" };
        private readonly Preference _french = new Preference { IetfLanguageTag = "fr-FR" };

        public OptionListTests(LoadedContext data)
        {
            _rc = data.Context;
        }

        /// <summary>
        /// Single throws when a part number is missing or duplicated, so a changed fixture fails
        /// here rather than in an assertion.
        /// </summary>
        private Element Element(string partNumber) => _rc.LstElements.Single(e => e.EquippedElementPartNumber == partNumber);
        private StandModel Stand(string partNumber) => _rc.LstStandModels.Single(s => s.StandModelPartNumber == partNumber);
        /// <summary>
        /// Reduces stand lengths to their part numbers so whole sequences, order included, can be
        /// compared with Assert.Equal.
        /// </summary>
        private static string[] Parts(IEnumerable<StandLength> lengths) => lengths.Select(l => l.StandPartNumber).ToArray();

        /// <summary>
        /// designResponsible feeds the CellRange: the terminal accessory test expects an accessory
        /// for 1 and none for 3. Both connections are taken from EL-A1's own variants, and First
        /// throws if the element lacks a Cable or LUG variant.
        /// </summary>
        private Configuration Config(int designResponsible = 1)
        {
            var element = Element("EL-A1");
            return new Configuration
            {
                Element = element,
                CellRange = new CellRange { DesignResponsible = designResponsible },
                TerminalConnection = element.CellCellVariants.First(c => c.CellVariantId == "Cable"),
                StringConnection = element.CellCellVariants.First(c => c.CellVariantId == "LUG"),
                WorkingConnector = new Connector { EndLugArea = 20, CableArea = 20, TerminalPlate = 1 }
            };
        }

        [Fact]
        public void StandLengthsFollowTheElementLoadAndFactory()
        {
            // The same stand SM-1 gives a different stand length for each element, while stand
            // SM-2 gives none for EL-A1.
            Assert.Equal(new[] { "ST-1" }, Parts(_services.GetListStandlength(Element("EL-A1"), Stand("SM-1"), _rc)));
            Assert.Equal(new[] { "ST-2" }, Parts(_services.GetListStandlength(Element("EL-B1"), Stand("SM-1"), _rc)));
            Assert.Empty(_services.GetListStandlength(Element("EL-A1"), Stand("SM-2"), _rc));

            // The seismic variant also filters on acceleration: 0.3 keeps ST-1, while 0.8 leaves
            // no length.
            Assert.Equal(new[] { "ST-1" }, Parts(RefDataServices.GetListStandlengthSiesmic(Element("EL-A1"), 0.3m, Stand("SM-1"), _rc)));
            Assert.Empty(RefDataServices.GetListStandlengthSiesmic(Element("EL-A1"), 0.8m, Stand("SM-1"), _rc));
        }

        [Fact]
        public void PartListStandLengthsAndLoadCodesFollowTheRackLoads()
        {
            // With a null load code every length is returned, ST-1 then ST-2; load code 2 narrows
            // the result to ST-2.
            Assert.Equal(new[] { "ST-1", "ST-2" }, Parts(_services.GetListStandlengthSiesmicPartList(Element("EL-A1"), Stand("SM-1"), null, _rc)));
            Assert.Equal(new[] { "ST-2" }, Parts(_services.GetListStandlengthSiesmicPartList(Element("EL-A1"), Stand("SM-1"), 2, _rc)));
            Assert.Empty(_services.GetListStandlengthSiesmicPartList(Element("EL-A1"), Stand("SM-2"), null, _rc));
            // A null stand returns null rather than an empty sequence, so callers must handle both
            // results.
            Assert.Null(_services.GetListStandlengthSiesmicPartList(Element("EL-A1"), null, null, _rc));

            // The load codes offered depend on the stand: two for SM-1, six for SM-2.
            Assert.Equal(new[] { 1, 2 }, _services.GetListLoadCode(Element("EL-A1"), Stand("SM-1"), _rc));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, _services.GetListLoadCode(Element("EL-A1"), Stand("SM-2"), _rc));

            // Acceleration is matched on the first argument, the stand and the load code; load
            // code 2 has no match on SM-1 and yields null.
            Assert.Equal(0.1, _services.GetAcceleration(1000, Stand("SM-1"), 1, _rc).AccelerationValue);
            Assert.Null(_services.GetAcceleration(1000, Stand("SM-1"), 2, _rc));
        }

        [Fact]
        public void ElementLoadCodeComesFromTheSeismicOrTheStandardRackLoads()
        {
            // This overload writes its result into element.LoadCodeRef, and an element carrying
            // only a FactoryReference is enough for the lookup.
            var element = new Element { FactoryReference = "F1" };
            // With an explicit load code of 2 on SM-1, LoadCodeRef becomes 2.
            _services.GetListLoadCode(Stand("SM-1"), 2, element, _rc);
            Assert.Equal(2, element.LoadCodeRef);

            // With no load code on SM-2, factory F1 ends with 2 while factory F2 below gets 1, so
            // the result differs by factory.
            _services.GetListLoadCode(Stand("SM-2"), null, element, _rc);
            Assert.Equal(2, element.LoadCodeRef);

            var otherFactory = new Element { FactoryReference = "F2" };
            _services.GetListLoadCode(Stand("SM-2"), null, otherFactory, _rc);
            Assert.Equal(1, otherFactory.LoadCodeRef);
        }

        [Fact]
        public void TerminalConnectionOptionsComeFromParametersAndAccessories()
        {
            var config = Config();

            // Fills _rc.LstTerminalConnexion; only the Cable variant is offered for EL-A1.
            _services.GetListTerminalConnexion(Element("EL-A1"), _rc);
            Assert.Equal("Cable", _rc.LstTerminalConnexion.Single().CellVariantId);
            Assert.Equal("EL-25", _services.GetTerminalConnectionAccessory(config, _rc).AccesssoryPartnumber);
            // Design responsibility 3 finds no terminal accessory, giving null.
            Assert.Null(_services.GetTerminalConnectionAccessory(Config(3), _rc));

            // Fills LstTerminalConnexionArea with one item. Its Text joins part number, area and
            // thread, and its Data names the image file.
            _services.GetEndLugListArea(config, _rc, _english, "EL-50");
            var endLug = _rc.LstTerminalConnexionArea.Single();
            Assert.Equal(25, endLug.Value);
            Assert.Equal("EL-25 : A=25 (mm²) : M10", endLug.Text);
            Assert.Equal("el25.png", endLug.Data);

            // Reuses LstTerminalConnexionArea: the end lug entry is replaced by cable areas 25 and
            // 50, not added to.
            _services.GetListCableArea(config, _rc, _english);
            Assert.Equal(new[] { 25, 50 }, _rc.LstTerminalConnexionArea.Select(c => c.Value).ToArray());

            // Lengths are converted to the preferred unit: 300 mm / 25.4 = 11.811, shown with two
            // decimals as 11.81 (in).
            _services.GetListCableLength(config, _rc, new Preference { PrefDimensionUnit = Arcade.Tools.UnitLength.Inch, PrefSquareUnit = Arcade.Tools.UnitSquare.SquareInch }, 25);
            var length = _rc.LstTerminalConnexionCableLength.Single();
            Assert.Equal(300, length.Value);
            Assert.Equal("11.81 (in)", length.Text);

            // A parameter row of the same area without a length is skipped; centimetres are labelled as such.
            var withoutLength = new RefDataContext { LstBLCModelParameters = _rc.LstBLCModelParameters.Append(new BLCModelParameter { Partnumber = "EL-25", ModelComponent = "Cable", Thread = "M10", Area = 25 }).ToList(), LstAccessories = _rc.LstAccessories };
            // In centimetres the same 300 mm length becomes 30 (cm).
            _services.GetListCableLength(config, withoutLength, new Preference { PrefDimensionUnit = Arcade.Tools.UnitLength.CM }, 25);
            Assert.Equal("30 (cm)", withoutLength.LstTerminalConnexionCableLength.Single().Text);
        }

        [Fact]
        public void TerminalPlateOptionsComeFromPlatesAndCoverKits()
        {
            var config = Config();

            // Yields a single hole diameter, 10, whose designation lists both plate part numbers
            // before the plate name.
            _services.GetListHoleDiameter(config, _rc, _english);
            var hole = _rc.LstTerminalConnexionHoleDiameter.Single();
            Assert.Equal(10, hole.Value);
            Assert.Equal("TP-N, TP-P - Terminal plate", hole.Designation);

            // Diameter 10 with quantity 2 gives one cover kit entry, whose expected text keeps a
            // double space before the unit. Diameter 12 empties the list rather than leaving the
            // previous entry.
            _services.GetListHoleDiameterArea(config, _rc, _english, 10, 2);
            Assert.Equal("Terminal plate cover kit 2x35  (mm²)", _rc.LstTerminalConnexionArea.Single().Text);
            _services.GetListHoleDiameterArea(config, _rc, _english, 12, 2);
            Assert.Empty(_rc.LstTerminalConnexionArea);

            // Quantities are looked up by diameter: 10 gives 2 end lugs, while 99 gives an empty
            // list.
            _services.GetListHoleDiameterQuantity(config, _rc, _english, 10);
            Assert.Equal(2, _rc.LstTerminalConnexionEndLugQuantity.Single().Value);
            _services.GetListHoleDiameterQuantity(config, _rc, _english, 99);
            Assert.Empty(_rc.LstTerminalConnexionEndLugQuantity);
        }

        [Fact]
        public void FlexibleCableOptionsFollowLengthAreaAndEndLugType()
        {
            var config = Config();
            // Flexible cable lookups read the layout and the connector part numbers already set on
            // WorkingConnector, so these assignments decide the results below.
            config.LayoutType = LayoutType.MultiTierCell;
            config.WorkingConnector.CableConnectorInsInsFloor = "FC-1";

            // Length 600 and area 25 for Ins-Outs give FC-2 at 800 mm; the designation ends with a
            // trailing space.
            var lengths = _services.GetCablesLengthData(config, _rc, _english, 600, 25, "Ins-Outs");
            Assert.Equal("Ins-Outs : FC-2 L=800 (mm) A=25 (mm²) ", lengths.Single().Designation);
            // With length 0, Ins-Ins still returns a 500 default, while Outs-Outs returns none.
            Assert.Equal(new[] { 500 }, _services.GetDefaultCablesLengthData(config, _rc, _english, 0, 25, "Ins-Ins").Select(c => c.Value).ToArray());
            Assert.Empty(_services.GetDefaultCablesLengthData(config, _rc, _english, 0, 25, "Outs-Outs"));
            Assert.Equal(new[] { 25 }, _services.GetCablesAreaData(config, _rc, _english, 600).Select(c => c.Value).ToArray());

            // Setting the Ins-Outs floor connector to FC-3 removes the Ins-Outs length and moves
            // the offered area from 25 to 35.
            config.WorkingConnector.CableConnectorInsOutsFloor = "FC-3";
            Assert.Empty(_services.GetCablesLengthData(config, _rc, _english, 600, 25, "Ins-Outs"));
            Assert.Equal(new[] { 35 }, _services.GetCablesAreaData(config, _rc, _english, 600).Select(c => c.Value).ToArray());
        }

        [Fact]
        public void StringConnectionOptionsComeFromParametersAndAccessories()
        {
            var config = Config();

            // Fills _rc.LstStringConnexion; only LUG is offered.
            _services.GetListStringConnexion(Element("EL-A1"), _rc);
            Assert.Equal("LUG", _rc.LstStringConnexion.Single().CellVariantId);
            Assert.Equal("LUG-1", _services.GetStringConnectionAccessory(config, _rc).AccesssoryPartnumber);

            _services.GetStringEndLugListArea(config, _rc, _english, "");
            Assert.Equal("LUG-1 : A=35 (mm²) : M10", _rc.LstStringConnexionArea.Single().Designation);
            // Once a collecting bar cover part number is set, the end lug area list comes back
            // empty.
            config.WorkingConnector.CollectingBarCoverPartNumber = "CB";
            _services.GetStringEndLugListArea(config, _rc, _english, "");
            Assert.Empty(_rc.LstStringConnexionArea);

            // The string cable area text carries no unit, unlike the terminal end lug text.
            _services.GetStringListCableArea(config, _rc, _english);
            Assert.Equal("STR-1 : A=50 : M10", _rc.LstStringConnexionArea.Single().Designation);

            _services.GetStringListCableLength(config, _rc, _english, 35);
            Assert.Equal("250 (mm)", _rc.LstStringConnexionCableLength.Single().Text);
            var withoutLength = new RefDataContext { LstBLCModelParameters = _rc.LstBLCModelParameters.Append(new BLCModelParameter { Partnumber = "LUG-1", ModelComponent = "LUG", Thread = "M10", Area = 35 }).ToList(), LstAccessories = _rc.LstAccessories };
            // In metres the 250 mm length is shown as 0.25 (m). The appended parameter row without
            // a length is again skipped, leaving one entry.
            _services.GetStringListCableLength(config, withoutLength, new Preference { PrefDimensionUnit = Arcade.Tools.UnitLength.Meter }, 35);
            Assert.Equal("0.25 (m)", withoutLength.LstStringConnexionCableLength.Single().Text);

            // Uses the same plates as the terminal case, but the designation names the string
            // plate.
            _services.GetStringListHoleDiameter(config, _rc, _english);
            Assert.Equal("TP-N, TP-P - String plate", _rc.LstStringConnexionHoleDiameter.Single().Designation);

            _services.GetStringListHoleDiameterArea(config, _rc, _english, 10, 2);
            Assert.Equal("String plate cover kit 2x35  (mm²)", _rc.LstStringConnexionArea.Single().Text);

            // As for terminal plates, diameter 10 gives 2 end lugs and an unknown diameter empties
            // the list.
            _services.GetStringListHoleDiameterQuantity(config, _rc, _english, 10);
            Assert.Equal(2, _rc.LstStringConnexionEndLugQuantity.Single().Value);
            _services.GetStringListHoleDiameterQuantity(config, _rc, _english, 99);
            Assert.Empty(_rc.LstStringConnexionEndLugQuantity);
        }

        [Fact]
        public void TerminalAccessAndRowConnectorsDependOnSupportAndStand()
        {
            // Stand support narrows terminal access to TopAccess, while no support offers two
            // variants.
            _services.GetListTerminalAccess(Element("EL-A1"), _rc, BatterySupport.Stand);
            Assert.Equal("TopAccess", _rc.LstTerminalAccess.Single().CellVariantId);
            _services.GetListTerminalAccess(Element("EL-A1"), _rc, BatterySupport.None);
            Assert.Equal(2, _rc.LstTerminalAccess.Count);

            // SM-1 allows only the Flexible connector between rows, while SM-2 allows two.
            _services.GetListConnectorsBetweenRow(Element("EL-A1"), _rc, Stand("SM-1"));
            Assert.Equal("Flexible", _rc.LstConnectorBetweenRow.Single().CellVariantId);
            _services.GetListConnectorsBetweenRow(Element("EL-A1"), _rc, Stand("SM-2"));
            Assert.Equal(2, _rc.LstConnectorBetweenRow.Count);
        }

        [Fact]
        public void ReferenceListsAreTranslatedIntoTheUserLanguage()
        {
            // Each reference list is translated row by row for the preference language; the
            // expected French results mix French and English values.
            Assert.Equal(new[] { "Anglais", "Francais" }, _services.TranslateLanguage(_rc.LstLanguages, _french).Select(l => l.LanguageDesignation).ToArray());
            Assert.Equal(new[] { "English", "French" }, _services.TranslateLanguage(_rc.LstLanguages, _english).Select(l => l.LanguageDesignation).ToArray());
            Assert.Equal(new[] { "Carton", "Pallet" }, _services.TranslatePackType(_rc.LstPackedTypes, _french).Select(p => p.PackedTypeDesignation).ToArray());
            Assert.Equal(new[] { "Monthly", "Annuel" }, _services.TranslateOperationFrequency(_rc.LstTcoOperationFrequencys, _french).Select(f => f.TcoOperationFrequencyDesignation).ToArray());
            // A null list gives an empty result rather than an exception.
            Assert.Empty(_services.TranslateOperationFrequency(null, _french));
            Assert.Equal("Standard FR", _services.TranslateWiringPrinciple(_rc.LstWiringPrinciples, _french)[0].WiringPrincipleDesignation);
            Assert.Equal("Gazole", _services.TranslateMotorTypes(_rc.LstMotorTypes, _french).Single(m => m.MotorTypeReference == "D").MotorTypeDesignation);
            Assert.Equal(new[] { "Un", "Two" }, _services.TranslateStarterMotorsNumbers(_rc.LstStarterMotorsNumbers, _french).Select(s => s.StarterMotorsNumberDesignation).ToArray());
        }

        [Fact]
        public void LayoutAndSystemTypeListsAreFiltered()
        {
            // Both flags set give four layouts. Clearing the first flag removes Row, and clearing
            // both leaves only the two multi-tier layouts.
            Assert.Equal(4, _services.GetListLayoutType(true, true).Count);
            Assert.DoesNotContain(LayoutType.Row, _services.GetListLayoutType(false, true));
            Assert.Equal(new[] { LayoutType.MultiTierCell, LayoutType.TwinMultitiersExhaustCenter }, _services.GetListLayoutType(false, false).ToArray());

            // ART is offered only to a profile with part list access.
            var partList = new Profile { HasAccessPartList = true };
            Assert.DoesNotContain(SystemType.ART, _services.GetListSystemType(new Profile(), false));
            Assert.Contains(SystemType.ART, _services.GetListSystemType(partList, false));
            // With the second flag set, BatteryRoom is removed, while SingleStand stays when no
            // project is given.
            var filtered = _services.GetListSystemType(partList, true);
            Assert.DoesNotContain(SystemType.BatteryRoom, filtered);
            Assert.Contains(SystemType.SingleStand, filtered);
            // Once a project is given, SingleStand appears only if that project already has a
            // SingleStand system.
            Assert.DoesNotContain(SystemType.SingleStand, _services.GetListSystemType(partList, true, new Project()));
            var project = new Project();
            project.Systems.Add(new SystemLayout { SystemType = SystemType.SingleStand });
            Assert.Contains(SystemType.SingleStand, _services.GetListSystemType(partList, true, project));
        }

        [Fact]
        public void EndLugPositionsFollowTheWiringPrinciple()
        {
            // Without a wiring principle both positions are double. Crosswise switches both to
            // single ones, and a default start of EndLugLeft makes only the left one single.
            Assert.Equal(new[] { EndLugPositions.DoubleEndLugLeft, EndLugPositions.DoubleEndLugRight }, RefDataServices.GetEndLugPositionList().ToArray());
            Assert.Equal(new[] { EndLugPositions.EndLugLeft, EndLugPositions.EndLugRight }, RefDataServices.GetEndLugPositionList(new WiringPrinciple { Crosswise = true }).ToArray());
            Assert.Equal(new[] { EndLugPositions.EndLugLeft, EndLugPositions.DoubleEndLugRight }, RefDataServices.GetEndLugPositionList(new WiringPrinciple { DefaultStartPosition = "EndLugLeft" }).ToArray());
            Assert.Equal(new[] { Placement.Wall, Placement.Center }, _services.GetPlacementList().ToArray());
        }

        [Fact]
        public void CountriesAndDatabaseTranslationsAreReadFromTheDatabase()
        {
            // Create builds the database that countries and resources are read from. The service's
            // country order is not asserted, so the test sorts the codes.
            TestDatabase.Create();
            Assert.Equal(new[] { "DE", "FR" }, _services.GetCountries().Select(c => c.CountryCode).OrderBy(c => c).ToArray());

            var resources = _services.GetDBResourceManager();
            // fr-FR has a translation and en-GB returns View. Stand under fr-CA returns null, so
            // there is no fallback from fr-CA to fr-FR for that key.
            Assert.Equal("Voir", resources.GetString("View", new CultureInfo("fr-FR")));
            Assert.Equal("View", resources.GetString("View", new CultureInfo("en-GB")));
            Assert.Equal("Chassis", resources.GetString("Stand", new CultureInfo("fr-FR")));
            Assert.Null(resources.GetString("Stand", new CultureInfo("fr-CA")));
        }

        [Fact]
        public void CellRangeAccessDependsOnTheRangeTypeAndProfile()
        {
            var salesman = new Profile { ProfileName = "Salesman" };
            var adv = new Profile { ProfileName = "ADV" };
            var customer = new Profile { ProfileName = "Small customer" };

            // STANDARD is granted to the small customer profile and CONCURENT only to Salesman.
            // OLD and ADV are granted to ADV, while SOPHISTICATED for a customer and an unknown
            // range type are refused.
            Assert.True(_services.GrantCellRangeAccess("STANDARD", customer));
            Assert.True(_services.GrantCellRangeAccess("CONCURENT", salesman));
            Assert.False(_services.GrantCellRangeAccess("CONCURENT", adv));
            Assert.True(_services.GrantCellRangeAccess("OLD", adv));
            Assert.False(_services.GrantCellRangeAccess("SOPHISTICATED", customer));
            Assert.True(_services.GrantCellRangeAccess("ADV", adv));
            Assert.False(_services.GrantCellRangeAccess("ADV", salesman));
            Assert.False(_services.GrantCellRangeAccess("OTHER", salesman));
        }

        [Fact]
        public void PricesOfATargetAreDecrypted()
        {
            // The same SecureString is passed as both keys. Crypt encrypts through that service's
            // own helper, so GetPrice can decrypt what it wrote.
            var key = new SecureString();
            foreach (char c in "price-key") key.AppendChar(c);
            var security = new SecurityServices(key, key, Brand.Basics, new BrandInfo { BrandCode = "Basics", ExtensionSuffixChar = "s" });
            string Crypt(double value) => security.CryptPrice(security.GetEncryptionHelper(), value);
            // Three prices sit on the Highest list, one per target kind, and one on the Lowest
            // list checks list filtering; price 3 has no encrypted value.
            var prices = new List<Price>
            {
                new Price { PriceId = 1, PriceListId = (int)PriceList.Highest, AccesssoryId = 1, CPriceValue = Crypt(12.5) },
                new Price { PriceId = 2, PriceListId = (int)PriceList.Highest, EquippedElementPartNumber = "EL-A1", CPriceValue = Crypt(300) },
                new Price { PriceId = 3, PriceListId = (int)PriceList.Highest, StandPartNumber = "ST-1" },
                new Price { PriceId = 4, PriceListId = (int)PriceList.Lowest, AccesssoryId = 2, CPriceValue = Crypt(9) }
            };

            Assert.Equal(new[] { 12.5 }, _services.GetPrice(PriceList.Highest, PriceTarget.Accessory, security, prices).Select(p => p.PriceValue));
            Assert.Equal(new[] { 300.0 }, _services.GetPrice(PriceList.Highest, PriceTarget.EquippedElements, security, prices).Select(p => p.PriceValue));
            // A price without an encrypted value comes back as -1.
            Assert.Equal(new[] { -1.0 }, _services.GetPrice(PriceList.Highest, PriceTarget.Stant, security, prices).Select(p => p.PriceValue));
            // Target None keeps every Highest-list price, 1 to 3, and drops the Lowest-list price
            // 4.
            Assert.Equal(new[] { 1, 2, 3 }, _services.GetPrice(PriceList.Highest, PriceTarget.None, security, prices).Select(p => p.PriceId));
        }
    }
}
