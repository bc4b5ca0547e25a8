/*
 * Seeds a reference database for tests and returns the services object that reads it. Services
 * builds a RefDataServices for the Basics brand with an empty SecureString. Path and Create both
 * take the database location from that object. Create makes the folder, deletes any old database
 * and its ".tmp" companion, and then calls Fill. Fill writes every table through a single
 * MainDataRepository, which is disposed when the using block ends, so the rows are written before
 * Create returns the services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Basics.Customer.Business;
using Basics.Customer.DataAccess.RefData;
using Basics.Entities;

namespace Basics.Tests
{
    /// <summary>
    /// Builds the reference database of the Basics brand at the place the services read it, through the
    /// code's own repository, with a handful of rows in each list the tests use.
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// Each call returns a new RefDataServices, so callers that call Services more than once
        /// get separate objects that read the same DatabasePath.
        /// </summary>
        public static RefDataServices Services()
        {
            // The SecureString is empty and is not filled, so the services get no password text.
            // Only the brand decides where the database lives.
            return new RefDataServices(new SecureString(), Brand.Basics);
        }

        /// <summary>
        /// This builds a whole new RefDataServices just to read DatabasePath. Callers that use Path
        /// often may want to keep the value in a local.
        /// </summary>
        public static string Path => Services().DatabasePath;

        /// <summary>Creates a new database; padded to pass the 5,000,000-byte check when large is set.</summary>
        public static RefDataServices Create(bool large = false, string brandCode = "Basics")
        {
            var services = Services();
            // Backslashes become forward slashes before GetDirectoryName, so a path written with
            // Windows separators still splits on any platform. The folder has to exist before
            // File.Delete runs, because File.Delete throws when the folder is absent but does
            // nothing when only the file is absent.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(services.DatabasePath.Replace('\\', '/')));
            // Removing the old file first means Fill writes into an empty database instead of
            // adding rows on top of a previous run's rows.
            File.Delete(services.DatabasePath);
            // Any ".tmp" file left at the same path is removed as well, so the services never see
            // a leftover from an earlier run.
            File.Delete(services.DatabasePath + ".tmp");
            // The brand code passed here is written into BrandInfo. The services were still built
            // for Brand.Basics, so a different code gives a database whose brand row differs from
            // the brand the services were made for.
            Fill(services.DatabasePath, large, brandCode);
            return services;
        }

        /// <summary>
        /// The file path is given directly, so a caller can seed a database at some other location
        /// without going through Create.
        /// </summary>
        public static void Fill(string file, bool large, string brandCode)
        {
            // The second argument is an empty string. Every Create and AddRange below runs inside
            // this using block, and the repository is disposed when the block exits.
            using (var repo = new MainDataRepository(file, string.Empty))
            {
                repo.Create(new BrandInfo { BrandCode = brandCode, BrandName = "BaSiCs", EmailLicenseManager = "licences@example.com", ExtensionSuffixChar = "s" });
                // The width parameter holds a number, while the height parameter holds non-numeric
                // text. PADDING holds 5,200,000 'x' characters when large is true, and an empty
                // string otherwise.
                repo.AddRange(new List<Parameter>
                {
                    new Parameter { ParCode = "1", ParValue = "3.6.0" },
                    new Parameter { ParCode = "2", ParValue = "2026-01-15" },
                    new Parameter { ParCode = "DB_GEN_DATE_BASICS", ParValue = "2026-02-01" },
                    new Parameter { ParCode = "IMAGE_WIDTH_RDLC", ParValue = "900" },
                    new Parameter { ParCode = "IMAGE_HEIGTH_RDLC", ParValue = "tall" },
                    new Parameter { ParCode = "PADDING", ParValue = large ? new string('x', 5200000) : "" }
                });
                // Two profiles set GallaviaProfile and one sets CustomerProfile. The IDs 1, 3 and
                // 7 are not consecutive, so code that uses position in the list would give
                // different results from code that looks up by ID.
                repo.AddRange(new List<Profile>
                {
                    new Profile { ProfileID = 1, ProfileName = "Administrator", GallaviaProfile = true },
                    new Profile { ProfileID = 3, ProfileName = "Salesman", GallaviaProfile = true },
                    new Profile { ProfileID = 7, ProfileName = "Small customer", CustomerProfile = true }
                });
                // Only the module IDs are set. No other field of these rows is given a value.
                repo.AddRange(new List<ModuleBasics> { new ModuleBasics { ModuleId = 1 }, new ModuleBasics { ModuleId = 2 } });
                // Profile 7 gets three rows, split over two module values, and profile 1 gets one.
                // BLK-B1 appears under both profiles, so a filter has to look at the profile and
                // the module together to pick one row.
                repo.AddRange(new List<CellProfileModuleFilterRow>
                {
                    new CellProfileModuleFilterRow { Module = "IEEE", Profile = 7, PartNumber = "BLK-A1" },
                    new CellProfileModuleFilterRow { Module = "Tco", Profile = 7, PartNumber = "BLK-B1" },
                    new CellProfileModuleFilterRow { Module = "Tco", Profile = 7, PartNumber = "BLK-A2" },
                    new CellProfileModuleFilterRow { Module = "IEEE", Profile = 1, PartNumber = "BLK-B1" }
                });
                // The application row is created before the ranges, and the same instance is set
                // on CR-A only. The other ranges have no application.
                var application = new BrankApplication { BrankApplicationID = 1 };
                repo.Create(application);
                // Three active Basics ranges are the expected hits. CR-OLD is inactive and CR-X
                // has a different BrandReference, so both give negative cases for filters on
                // Active and on brand. FPB-1 has no KT charging reference.
                repo.AddRange(new List<CellRange>
                {
                    new CellRange { RangePartNumber = "CR-A", RangeCode = "SBH", RangeCodeLink = "sbh", BrandReference = "Basics", Active = true, IsPhotovoltaic = true, KtChargingReference = "KT1", DesignResponsible = 1, BrankApplication = application },
                    new CellRange { RangePartNumber = "CR-B", RangeCode = "SPH", BrandReference = "Basics", Active = true, KtChargingReference = "KT2", DesignResponsible = 2 },
                    new CellRange { RangePartNumber = "FPB-1", RangeCode = "FPB", BrandReference = "Basics", Active = true },
                    new CellRange { RangePartNumber = "CR-OLD", RangeCode = "OLD", BrandReference = "Basics", Active = false },
                    new CellRange { RangePartNumber = "CR-X", RangeCode = "XXX", BrandReference = "Other", Active = true }
                });
                // EL-A1 and EL-B1 point to CR-A and CR-B and share factory F1. EL-Z points to
                // CR-Z, and no CellRange row has that part number, so lookups from an element to
                // its range have a case with no match.
                repo.AddRange(new List<Element>
                {
                    new Element { EquippedElementPartNumber = "EL-A1", EquippedElementDesignation = "SBH 11", RangePartNumber = "CR-A", Range = "SBH", FactoryReference = "F1", B1Weight = 30, B1Length = 100, TerminalType = "M10", TerminalsNumber = 2, WiringPrincipleId = 1 },
                    new Element { EquippedElementPartNumber = "EL-B1", EquippedElementDesignation = "SPH 20", RangePartNumber = "CR-B", Range = "SPH", FactoryReference = "F1", B1Weight = 50, B1Length = 100, TerminalType = "M8", TerminalsNumber = 2, WiringPrincipleId = 2 },
                    new Element { EquippedElementPartNumber = "EL-Z", RangePartNumber = "CR-Z", Range = "ZZZ", WiringPrincipleId = 1 }
                });
                // The blocks are inserted out of index order, with index 2 before index 1. A query
                // that needs blocks in BlockIndex order has to sort them itself.
                repo.AddRange(new List<Block>
                {
                    new Block { PartNumber = "BLK-A2", EquippedElementPartNumber = "EL-A1", BlockIndex = 2 },
                    new Block { PartNumber = "BLK-A1", EquippedElementPartNumber = "EL-A1", BlockIndex = 1 },
                    new Block { PartNumber = "BLK-B1", EquippedElementPartNumber = "EL-B1", BlockIndex = 3 }
                });
                // Two directions are Horizontal and one is Vertical. Both wiring principles below
                // refer to LEFT and UP, so both of those references resolve.
                repo.AddRange(new List<LayoutDirection>
                {
                    new LayoutDirection { LayoutDirectionReference = "LEFT", LayoutDirectionType = "Horizontal" },
                    new LayoutDirection { LayoutDirectionReference = "RIGHT", LayoutDirectionType = "Horizontal" },
                    new LayoutDirection { LayoutDirectionReference = "UP", LayoutDirectionType = "Vertical" }
                });
                // Principle 1 keeps its second-language designation and uses the Flexible
                // between-row connector. Principle 2 is crosswise with front access and a default
                // start position, and it has neither a second-language designation nor a
                // connector.
                repo.AddRange(new List<WiringPrinciple>
                {
                    new WiringPrinciple { WiringPrincipleId = 1, WiringPrincipleDesignation = "Standard", WiringPrincipleDesignationL2 = "Standard FR", NextTier = "SAME", FirstTierHorizontalDirection = "LEFT", TierVerticalDirectionDefault = "UP", ConnectorBetweenRowOnFloor = "Flexible" },
                    new WiringPrinciple { WiringPrincipleId = 2, WiringPrincipleDesignation = "Crosswise", NextTier = "OPPOSITE", FirstTierHorizontalDirection = "LEFT", TierVerticalDirectionDefault = "UP", Crosswise = true, IsFrontAccess = true, DefaultStartPosition = "EndLugLeft" }
                });
                // Seven variant IDs are spread over four type IDs. BatteryTerminalAccess has two
                // variants and ConnectorBetweenRow has three.
                repo.AddRange(new List<CellVariant>
                {
                    new CellVariant { CellVariantId = "Cable", CellVariantTypeId = "BatteryConnectionOption" },
                    new CellVariant { CellVariantId = "LUG", CellVariantTypeId = "StringConnectionOption" },
                    new CellVariant { CellVariantId = "FrontAccess", CellVariantTypeId = "BatteryTerminalAccess" },
                    new CellVariant { CellVariantId = "TopAccess", CellVariantTypeId = "BatteryTerminalAccess" },
                    new CellVariant { CellVariantId = "RigidConnector", CellVariantTypeId = "ConnectorBetweenRow" },
                    new CellVariant { CellVariantId = "Flexible", CellVariantTypeId = "ConnectorBetweenRow" },
                    new CellVariant { CellVariantId = "Conventional", CellVariantTypeId = "ConnectorBetweenRow" }
                });
                // IDs are given out by hand and go up one per row, so CellCellVariantId stays
                // unique across the loop and the two rows added after it.
                int id = 1;
                var variants = new List<CellCellVariant>();
                // Each entry has the form "variant:type" with one colon. Split(':') puts the
                // variant in parts[0] and the type in parts[1].
                foreach (var pair in new[] { "Cable:BatteryConnectionOption", "LUG:StringConnectionOption", "FrontAccess:BatteryTerminalAccess", "TopAccess:BatteryTerminalAccess", "RigidConnector:ConnectorBetweenRow", "Flexible:ConnectorBetweenRow" })
                {
                    var parts = pair.Split(':');
                    // The loop runs six times, so EL-A1 gets IDs 1 to 6, all standard. After the
                    // loop, id equals 7.
                    variants.Add(new CellCellVariant { CellCellVariantId = id++, CellVariantId = parts[0], CellVariantTypeId = parts[1], EquippedElementPartNumber = "EL-A1", stdCell = true });
                }
                // Conventional goes only to EL-B1, with ID 7, and id then becomes 8.
                variants.Add(new CellCellVariant { CellCellVariantId = id++, CellVariantId = "Conventional", CellVariantTypeId = "ConnectorBetweenRow", EquippedElementPartNumber = "EL-B1", stdCell = true });
                // id is used here without being incremented, so this row gets ID 8. EL-A1 now has
                // Cable twice, once with stdCell true and once with stdCell false, so a query on
                // variant alone gives two rows for this element.
                variants.Add(new CellCellVariant { CellCellVariantId = id, CellVariantId = "Cable", CellVariantTypeId = "BatteryConnectionOption", EquippedElementPartNumber = "EL-A1", stdCell = false });
                repo.AddRange(variants);
                // SM-1 has an EQ rack-load ID and Seismic set. SM-2 has neither. Both share RL1 as
                // their rack-load ID.
                repo.AddRange(new List<StandModel>
                {
                    new StandModel { StandModelPartNumber = "SM-1", EQRackLoadIdentificationStandModel = "EQ1", RackLoadIdentificationStandModel = "RL1", Seismic = true, StepRowString = "Step" },
                    new StandModel { StandModelPartNumber = "SM-2", RackLoadIdentificationStandModel = "RL1", StepRowString = "Row" }
                });
                // SM-1 has lengths for load codes 1 and 2. SM-2 has load code 1 only. Each row's
                // installation length is shorter than its total length.
                repo.AddRange(new List<StandLength>
                {
                    new StandLength { StandPartNumber = "ST-1", LoadCode = 1, StandModelPartNumber = "SM-1", Length = 1000, CellInstallationLenght = 900 },
                    new StandLength { StandPartNumber = "ST-2", LoadCode = 2, StandModelPartNumber = "SM-1", Length = 1500, CellInstallationLenght = 1400 },
                    new StandLength { StandPartNumber = "ST-3", LoadCode = 1, StandModelPartNumber = "SM-2", Length = 1000, CellInstallationLenght = 950 }
                });
                // Each factory row matches a stand and load code pair from the list above. ST-1
                // and ST-2 map to F1, which is the factory of both elements, and ST-3 maps to F2.
                repo.AddRange(new List<ManufacturedFactory>
                {
                    new ManufacturedFactory { StandPartNumber = "ST-1", LoadCode = 1, ManufacturedFactoryReference = "F1" },
                    new ManufacturedFactory { StandPartNumber = "ST-2", LoadCode = 2, ManufacturedFactoryReference = "F1" },
                    new ManufacturedFactory { StandPartNumber = "ST-3", LoadCode = 1, ManufacturedFactoryReference = "F2" }
                });
                // Both rows belong to EQ1. The load ranges 0–400 and 400–800 share the bound 400,
                // so the comparison used at that bound decides which row is picked. For example, a
                // load of 400 falls in E1 only if LoadTo is inclusive.
                repo.AddRange(new List<StandEQRacksLoad>
                {
                    new StandEQRacksLoad { IdentificationRL = "E1", IdentificationStandModel = "EQ1", RackLengthCalculated = 1000, LoadCode = 1, LoadFrom = 0, LoadTo = 400, MinAccelerationValue = 0.1m, MaxAccelerationValue = 0.5m },
                    new StandEQRacksLoad { IdentificationRL = "E2", IdentificationStandModel = "EQ1", RackLengthCalculated = 1500, LoadCode = 2, LoadFrom = 400, LoadTo = 800, MinAccelerationValue = 0.5m, MaxAccelerationValue = 1m }
                });
                // These rows use the same 400 boundary as the EQ ranges above, but under the RL1
                // ID that both stand models share.
                repo.AddRange(new List<StandRacksLoad>
                {
                    new StandRacksLoad { IdentificationRL = "R1", IdentificationStandModel = "RL1", LoadCode = 1, LoadFrom = 0, LoadTo = 400 },
                    new StandRacksLoad { IdentificationRL = "R2", IdentificationStandModel = "RL1", LoadCode = 2, LoadFrom = 400, LoadTo = 800 }
                });
                // Only EL-A1 is linked to a stand model, namely SM-1 with principle 1. EL-B1 has
                // no such link.
                repo.Create(new ElementStandModel { EquippedElementPartNumber = "EL-A1", StandModelPartNumber = "SM-1", WiringPrincipleId = 1 });
                // KT1 and KT2 are the charging references used by CR-A and CR-B.
                repo.AddRange(new List<KtCharging> { new KtCharging { KtChargingReference = "KT1" }, new KtCharging { KtChargingReference = "KT2" } });
                // KT1 has one CC factor. KT2 has a CC factor with KtWithoutFloating set to 0 and a
                // CP factor with Kt left at its default. This gives zero and unset values for the
                // KT calculations to deal with.
                repo.AddRange(new List<KtFactor>
                {
                    new KtFactor { KtFactorId = 1, KtChargingReference = "KT1", Type = "CC", Kt = 1.1, KtWithoutFloating = 1.2 },
                    new KtFactor { KtFactorId = 2, KtChargingReference = "KT2", Type = "CC", Kt = 1.1, KtWithoutFloating = 0 },
                    new KtFactor { KtFactorId = 3, KtChargingReference = "KT2", Type = "CP", KtWithoutFloating = 1.3 }
                });
                // Part numbers repeat under different type references. TP-N is both HoleByHole and
                // STRING, and TPC-2 is both CoverKit and TPCOVERKIT. Lookups therefore need the
                // type as well as the part number. DesignResponsibleList separates values with
                // semicolons, so EL-25 serves responsibles 1 and 2, and EL-50 serves only 2. IC-1
                // has no picture.
                repo.AddRange(new List<Accessory>
                {
                    new Accessory { AccesssoryID = 1, AccesssoryPartnumber = "EL-25", AccesssoryDesignation = "End lug 25", AccessoryTypeReference = "Cable", DesignResponsibleList = "1;2", PictureURL = "el25.png" },
                    new Accessory { AccesssoryID = 2, AccesssoryPartnumber = "EL-50", AccesssoryDesignation = "End lug 50", AccessoryTypeReference = "Cable", DesignResponsibleList = "2", PictureURL = "el50.png" },
                    new Accessory { AccesssoryID = 3, AccesssoryPartnumber = "TP-N", AccesssoryDesignation = "Terminal plate", AccessoryTypeReference = "HoleByHole", DesignResponsibleList = "1", PictureURL = "tp.png" },
                    new Accessory { AccesssoryID = 4, AccesssoryPartnumber = "LUG-1", AccesssoryDesignation = "Lug", AccessoryTypeReference = "LUG", DesignResponsibleList = "1", PictureURL = "lug.png" },
                    new Accessory { AccesssoryID = 5, AccesssoryPartnumber = "IC-1", AccesssoryDesignation = "IntelliConnect", AccessoryTypeReference = "IntelliConnect", DesignResponsibleList = "1" },
                    new Accessory { AccesssoryID = 6, AccesssoryPartnumber = "TPC-2", AccesssoryDesignation = "Cover kit", AccessoryTypeReference = "CoverKit", DesignResponsibleList = "1", PictureURL = "kit.png" },
                    new Accessory { AccesssoryID = 7, AccesssoryPartnumber = "TP-N", AccesssoryDesignation = "String plate", AccessoryTypeReference = "STRING", DesignResponsibleList = "1", PictureURL = "sp.png" },
                    new Accessory { AccesssoryID = 8, AccesssoryPartnumber = "TPC-2", AccesssoryDesignation = "String cover kit", AccessoryTypeReference = "TPCOVERKIT", DesignResponsibleList = "1", PictureURL = "skit.png" },
                    new Accessory { AccesssoryID = 9, AccesssoryPartnumber = "FC-1", AccesssoryDesignation = "Flexible 500", AccessoryTypeReference = "FlexibleCable", DesignResponsibleList = "1", PictureURL = "fc1.png" },
                    new Accessory { AccesssoryID = 10, AccesssoryPartnumber = "FC-2", AccesssoryDesignation = "Flexible 800", AccessoryTypeReference = "FlexibleCable", DesignResponsibleList = "1", PictureURL = "fc2.png" },
                    new Accessory { AccesssoryID = 11, AccesssoryPartnumber = "FC-3", AccesssoryDesignation = "Flexible end", AccessoryTypeReference = "FlexibleCable", DesignResponsibleList = "1", PictureURL = "fc3.png" }
                });
                // The single cover kit has two terminals, hole 10 and thread M10. These match
                // EL-A1's TerminalsNumber, its M10 terminal type, and terminal plate 1's hole
                // diameter.
                repo.Create(new TerminalPlateCoverKit { TerminalPlateCoverKitPN = "TPC-2", TerminalsNumber = 2, HoleDiameter = 10, NbrOfEndLug = 2, EndLugArea = 35, TerminalThread = "M10" });
                // EL-16 and STR-1 have model parameters but no Accessory row. The three flexible
                // cables differ by length or area, and FC-3 is the only one with the End lug type.
                repo.AddRange(new List<BLCModelParameter>
                {
                    new BLCModelParameter { Partnumber = "EL-25", ModelComponent = "Cable", Thread = "M10", Area = 25, Lenght = 300, EndLugType = "Straight" },
                    new BLCModelParameter { Partnumber = "EL-50", ModelComponent = "Cable", Thread = "M10", Area = 50, Lenght = 300, EndLugType = "Straight" },
                    new BLCModelParameter { Partnumber = "EL-16", ModelComponent = "Cable", Thread = "M10", Area = 16, Lenght = 300, EndLugType = "Straight" },
                    new BLCModelParameter { Partnumber = "LUG-1", ModelComponent = "LUG", Thread = "M10", Area = 35, Lenght = 250 },
                    new BLCModelParameter { Partnumber = "STR-1", ModelComponent = "String", Thread = "M10", Area = 50 },
                    new BLCModelParameter { Partnumber = "FC-1", ModelComponent = "FlexibleCable", Thread = "M10", Area = 25, Lenght = 500, EndLugType = "Straight" },
                    new BLCModelParameter { Partnumber = "FC-2", ModelComponent = "FlexibleCable", Thread = "M10", Area = 25, Lenght = 800, EndLugType = "Straight" },
                    new BLCModelParameter { Partnumber = "FC-3", ModelComponent = "FlexibleCable", Thread = "M10", Area = 35, Lenght = 800, EndLugType = "End" }
                });
                // Both plates share the negative and positive part numbers and differ only by hole
                // diameter, 10 or 12. The diameter is what tells them apart.
                repo.AddRange(new List<TerminalPlate>
                {
                    new TerminalPlate { TerminalPlateID = 1, TerminalPlateNegPN = "TP-N", TerminalPlatePosPN = "TP-P", HoleDiameter = 10, NbrHoles = 4 },
                    new TerminalPlate { TerminalPlateID = 2, TerminalPlateNegPN = "TP-N", TerminalPlatePosPN = "TP-P", HoleDiameter = 12, NbrHoles = 4 }
                });
                // View exists in the neutral cultures en and fr. Stand exists only in the specific
                // culture fr-FR, so lookups that move between neutral and specific culture names
                // meet both cases.
                repo.AddRange(new List<Translation>
                {
                    new Translation { TranslationID = 1, TranslationKey = "View", CultureName = "en", TranslationValue = "View" },
                    new Translation { TranslationID = 2, TranslationKey = "View", CultureName = "fr", TranslationValue = "Voir" },
                    new Translation { TranslationID = 3, TranslationKey = "Stand", CultureName = "fr-FR", TranslationValue = "Chassis" }
                });
                // XX has no language tag, unlike EN and FR, so code that reads tags meets a row
                // where the tag is not set.
                repo.AddRange(new List<Language>
                {
                    new Language { LanguageReference = "EN", LanguageTag = "en-US", LanguageDesignation = "English", LanguageDesignationL2 = "Anglais" },
                    new Language { LanguageReference = "FR", LanguageTag = "fr-FR", LanguageDesignation = "French", LanguageDesignationL2 = "Francais" },
                    new Language { LanguageReference = "XX", LanguageDesignation = "No tag" }
                });
                // The rows are inserted in reverse PackedTypeOrder, and only Box has a
                // second-language designation. Sorting has to use the order field, not the
                // insertion order.
                repo.AddRange(new List<PackedType>
                {
                    new PackedType { PackedTypeReference = "2", PackedTypeDesignation = "Pallet", PackedTypeOrder = 2 },
                    new PackedType { PackedTypeReference = "1", PackedTypeDesignation = "Box", PackedTypeDesignationL2 = "Carton", PackedTypeOrder = 1 }
                });
                // UC is named Unknown and sits between the two real countries.
                repo.AddRange(new List<Country>
                {
                    new Country { CountryCode = "FR", Name = "France" },
                    new Country { CountryCode = "UC", Name = "Unknown" },
                    new Country { CountryCode = "DE", Name = "Germany" }
                });
                // IsCompetitor is numeric here, 1 for C1 and 0 for C2.
                repo.AddRange(new List<Competitor>
                {
                    new Competitor { Reference = "C1", IsCompetitor = 1 },
                    new Competitor { Reference = "C2", IsCompetitor = 0 }
                });
                // The two temperatures each match the Temp of one overcharge row below.
                repo.AddRange(new List<Temperature> { new Temperature { TemperatureValue = 25 }, new Temperature { TemperatureValue = 5 } });
                // Each temperature has its own overcharge factor, 1.1 at 25 and 1.25 at 5.
                repo.AddRange(new List<OverCharge>
                {
                    new OverCharge { OverChargeReference = "O25", Temp = 25, KOvrCh = 1.1 },
                    new OverCharge { OverChargeReference = "O5", Temp = 5, KOvrCh = 1.25 }
                });
                // Reference "0" is named Unknown. Only D has a second-language designation.
                repo.AddRange(new List<MotorType>
                {
                    new MotorType { MotorTypeReference = "0", MotorTypeDesignation = "Unknown" },
                    new MotorType { MotorTypeReference = "D", MotorTypeDesignation = "Diesel", MotorTypeDesignationL2 = "Gazole" }
                });
                // Only the references are set. Unit "0" is the one the motor models use.
                repo.AddRange(new List<EngineDisplacementUnit>
                {
                    new EngineDisplacementUnit { EngineDisplacementUnitReference = "0" },
                    new EngineDisplacementUnit { EngineDisplacementUnitReference = "1" },
                    new EngineDisplacementUnit { EngineDisplacementUnitReference = "2" }
                });
                // Each voltage carries its own cell count, 10 for 12 and 20 for 24.
                repo.AddRange(new List<StarterMotorVoltage>
                {
                    new StarterMotorVoltage { StarterMotorVoltageValue = 12, StarterMotorVoltageDesignation = "12", SizingStandardCellNumber = 10 },
                    new StarterMotorVoltage { StarterMotorVoltageValue = 24, StarterMotorVoltageDesignation = "24", SizingStandardCellNumber = 20 }
                });
                // The reference "2" has no second-language designation.
                repo.AddRange(new List<StarterMotorsNumber>
                {
                    new StarterMotorsNumber { StarterMotorsNumberReference = "1", StarterMotorsNumberDesignation = "One", StarterMotorsNumberDesignationL2 = "Un" },
                    new StarterMotorsNumber { StarterMotorsNumberReference = "2", StarterMotorsNumberDesignation = "Two" }
                });
                // Each manufacturer row has a reference and a designation, and both motor models
                // below use the reference CAT.
                repo.AddRange(new List<Manufacturer>
                {
                    new Manufacturer { StartingManufacturerReference = "CAT", StartingManufacturerDesignation = "Caterpillar" },
                    new Manufacturer { StartingManufacturerReference = "MAN", StartingManufacturerDesignation = "MAN" }
                });
                // Displacement, unit, voltage and number are strings here, not numbers. Model 2
                // has no motor type and is the only one with a base current.
                repo.AddRange(new List<MotorModel>
                {
                    new MotorModel { MotorModelId = 1, StartingManufacturerReference = "CAT", StartingModelReference = "C18", MotorTypeReference = "D", Displacement = "18", DisplacementUnit = "0", Voltage = "24", Number = "2" },
                    new MotorModel { MotorModelId = 2, StartingManufacturerReference = "CAT", StartingModelReference = "C32", Displacement = "32", DisplacementUnit = "0", Voltage = "24", BaseCurrent = "1500", Number = "1" }
                });
                // STD1 uses the oil reference SAE30, while the oil rows below are written SAE 30
                // with a space, and STD2 uses UNKNOWN. Charge methods come in three casings. STD1B
                // names STD1 as its equivalent. Only STD2 sets a cell number directly, and only
                // STD1 sets UseMotorVoltageCellsNumber.
                repo.AddRange(new List<SizingStandard>
                {
                    new SizingStandard { SizingStandardReference = "STD1", SizingStandardOrder = 1, StartingChargeMethod = "floating", OilTypeReference = "SAE30", SizingStandardOilTemperature = -10, SizingStandardBatteryTemperature = -17.8, CrankTime = 30, SizingStandardEfficiency = 55, Charge = 80, UseMotorVoltageCellsNumber = true, NominalSystemVoltagePc = 75, ContinousLoadBeforeStarting = 5, StarterMotorsNumberReference = "1" },
                    new SizingStandard { SizingStandardReference = "STD2", SizingStandardOrder = 2, StartingChargeMethod = "Boost", OilTypeReference = "UNKNOWN", SizingStandardBatteryTemperature = 0, SizingStandardCellNumber = 19, NominalSystemVoltagePc = 80, StarterMotorsNumberReference = "2" },
                    new SizingStandard { SizingStandardReference = "STD1B", SizingStandardReferenceEquivalent = "STD1", SizingStandardOrder = 3, StartingChargeMethod = "Floating", StarterMotorsNumberReference = "1" }
                });
                // SAE 30 appears twice, at oil temperatures -10 and 0, so the reference alone does
                // not pick one row. SAE 50 is inactive, which gives a row for filters on Active to
                // exclude.
                repo.AddRange(new List<OilType>
                {
                    new OilType { OilTypeReference = "SAE 30", OilTypeTemperature = -10, Active = true, OilTypeMinTemprature = -10, OilTypeMaxTemprature = 30 },
                    new OilType { OilTypeReference = "SAE 30", OilTypeTemperature = 0, Active = true, OilTypeMinTemprature = 0, OilTypeMaxTemprature = 35 },
                    new OilType { OilTypeReference = "SAE 40", OilTypeTemperature = 0, Active = true, OilTypeMinTemprature = 5, OilTypeMaxTemprature = 45 },
                    new OilType { OilTypeReference = "SAE 50", OilTypeTemperature = 0, Active = false, OilTypeMinTemprature = 10, OilTypeMaxTemprature = 50 }
                });
                // One coefficient row, with reference "0-2", holds three coefficients: 100, 20 and
                // 0.5.
                repo.Create(new StartingCoefficient { StartingCoefficientReference = "0-2", Coefficient0 = 100, Coefficient1 = 20, Coefficient2 = 0.5 });
                // Two operations share the FinancialConsideration type and one is Maintenance, so
                // grouping by type gives counts of two and one.
                repo.AddRange(new List<TcoOperation>
                {
                    new TcoOperation { TcoOperationID = 1, TcoOperationTypeReference = "FinancialConsideration" },
                    new TcoOperation { TcoOperationID = 2, TcoOperationTypeReference = "FinancialConsideration" },
                    new TcoOperation { TcoOperationID = 3, TcoOperationTypeReference = "Maintenance" }
                });
                // Inserted in reverse order like the packed types. Monthly has order 1 and no
                // second-language designation.
                repo.AddRange(new List<TcoOperationFrequency>
                {
                    new TcoOperationFrequency { TcoOperationFrequencyReference = "Y", TcoOperationFrequencyDesignation = "Yearly", TcoOperationFrequencyDesignationL2 = "Annuel", TcoOperationFrequencyOrder = 2 },
                    new TcoOperationFrequency { TcoOperationFrequencyReference = "M", TcoOperationFrequencyDesignation = "Monthly", TcoOperationFrequencyOrder = 1 }
                });
                // Rows 1 and 2 differ only in letter case, so a comparison that ignores case
                // matches both and one that respects case matches only one. Row 3 shares OP1 but
                // has a different standard.
                repo.AddRange(new List<TcoStandardOperationDetail>
                {
                    new TcoStandardOperationDetail { TcoStandardOperationDetailID = 1, TcoStandardOperationReference = "OP1", StandardReference = "IEEE" },
                    new TcoStandardOperationDetail { TcoStandardOperationDetailID = 2, TcoStandardOperationReference = "op1", StandardReference = "ieee" },
                    new TcoStandardOperationDetail { TcoStandardOperationDetailID = 3, TcoStandardOperationReference = "OP1", StandardReference = "IEC" }
                });
            }
        }
    }
}
