/*
 * Builds a RefDataContext snapshot of reference data by opening one MainDataRepository on
 * DatabasePath with DatabasePassword, reading table after table into properties of the context,
 * and returning it. Several lists are derived from lists already loaded, such as the horizontal
 * and vertical directions, the filtered elements and the oil type names, so those steps depend on
 * the order of the assignments. Helper methods of RefDataServices receive the partly filled
 * context, and some also receive the open repository. Each query is materialized with ToList or
 * ToDictionary inside the using block, before the repository is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Basics.Entities;
using log4net;
using Basics.Resources;
using Basics.Customer.DataAccess.RefData;
using Basics.Customer.Business;
using System.Data;
using System.Data.SQLite;
using Arcade.ObjectModel;

namespace Basics.Customer.Business
{
    public partial class RefDataServices : BaseServices
    {
        /// <summary>
        /// Loads every reference list for one user. userProfile selects the module filter rows and
        /// the system types, originalUserProfile (when not null) decides which non-customer profile
        /// is listed, and prefUser drives the translation of TCO operation frequencies.
        /// </summary>
        public RefDataContext LoadRefData(Profile userProfile, Profile originalUserProfile, Preference prefUser)
        {
            string brand = _brand.ToString();
            // The repository lives only for this block, so any list still backed by a deferred
            // query would fail after the method returns.
            using (MainDataRepository dc = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                RefDataContext rc = new RefDataContext();
                rc.LstParameters = dc.All<Parameter>().ToList();
                rc.LstLayoutDirection = dc.All<LayoutDirection>().ToList();
                // Splits the layout directions already in memory by comparing the type text to the
                // enum name, ignoring case; a row typed "HORIZONTAL" lands in
                // LstHorizontalDirection.
                rc.LstHorizontalDirection = rc.LstLayoutDirection.Where(l => l.LayoutDirectionType.ToLower() == LayoutDirectionType.Horizontal.ToString().ToLower()).ToList();
                rc.LstVerticalDirection = rc.LstLayoutDirection.Where(l => l.LayoutDirectionType.ToLower() == LayoutDirectionType.Vertical.ToString().ToLower()).ToList();
                rc.LstWiringPrinciples = dc.AllIncluding<WiringPrinciple>(w => w.VerticalDirection, w => w.HorizontalDirection).ToList();
                // Runs after the direction lists and the wiring principles are set on rc, and
                // receives only rc.
                InitWiringPrincipleDirection(rc);
                rc.LstCellCellVariants = dc.AllIncluding<CellCellVariant>(c => c.CellVariant).ToList();
                rc.LstStandModelVariantsStandModel = dc.AllIncluding<StandModelVariantStandModel>(s => s.StandModelVariant).ToList();
                _log.Debug("Loading  : LstManufacturedFactories");
                rc.LstManufacturedFactories = (from l in dc.All<ManufacturedFactory>() select l).ToList();
                _log.Debug("Loading  : LstStandLengths");
                rc.LstStandLengths = dc.AllIncluding<StandLength>(sl => sl.ManufacturedFactories).ToList();
                _log.Debug("Loading  : LstStandModels");
                // The inner ToList runs the database query first, so FillStandModels is applied in
                // memory to each loaded StandModel with the open repository and the context as
                // filled so far; only the lists assigned above exist on rc at this point.
                rc.LstStandModels = (from s in dc.AllIncluding<StandModel>(sm => sm.StandModelLength, sm => sm.Picture, sm => sm.Picture_2, sm => sm.Picture_3).ToList()
                                     select FillStandModels(dc, rc, s)).ToList();
                rc.LstCellVariants = (from l in dc.All<CellVariant>() select l).ToList();
                rc.LstCellVariantTypes = (from l in dc.All<CellVariantType>() select l).ToList();
                rc.LstStandModelTypes = (from l in dc.All<StandModelType>() select l).ToList();
                rc.LstStandModelVariants = (from l in dc.All<StandModelVariant>() select l).ToList();
                rc.LstKtCharging = (from k in dc.AllIncluding<KtCharging>(k => k.KtFactors, k => k.TemperatureFactors) select k).ToList();
                // Puts a placeholder entry with reference "All" at index 0, so this list has one
                // more item than the table; LstKtChargings, loaded further down from the same
                // table, has no placeholder.
                rc.LstKtCharging.Insert(0, new KtCharging() { KtChargingReference = "All" });
                // Holds only the ModuleId values, not the entities.
                rc.LstModuleBasics = (from m in dc.All<ModuleBasics>() select m.ModuleId).ToList();
                rc.BrankApplications = (from l in dc.All<BrankApplication>() select l).ToList();
                // Each element goes through FillElements in memory; this list is replaced further
                // down by a copy filtered on cell ranges.
                rc.LstElements = (from e in dc.All<Element>().ToList()
                                  select FillElements(dc, rc, e)).ToList();
                // Keeps the filter rows of the current profile, groups them by module text, turns
                // each key into the enum with ModuleBasicsHelper.ParseEnum and collects the part
                // numbers into a set; rows (A,P1),(A,P1),(B,P3) give {A:{P1}, B:{P3}}. If two
                // module texts parse to the same enum value, ToDictionary throws
                // ArgumentException.
                rc.LstCellProfileModuleFilterRows = dc.All<CellProfileModuleFilterRow>().Where(r => r.Profile == userProfile.ProfileID).GroupBy(r => r.Module).ToDictionary(g => ModuleBasicsHelper.ParseEnum(g.Key), g => new HashSet<string>(from r in g select r.PartNumber));

                // Must run before the element filter below, which reads rc.LstCellRange.
                LoadCellRanges(dc, rc);
                rc.LstSystemType = GetListSystemType(userProfile, false);
                // Points to the same list object as LstSystemType, not a copy, until one of the
                // two properties is reassigned.
                rc.LstFiltredSystemType = rc.LstSystemType;
                rc.LstLayoutType = GetListLayoutType(true, true);
                rc.LstPlacements =  GetPlacementList();
                rc.LstEndLugPositions = GetEndLugPositionList();
                // Uses the original profile's name when one is given, otherwise the current
                // profile's name, lowercased for the comparison below.
                string profileName = originalUserProfile == null ? userProfile.ProfileName.ToLower() : originalUserProfile.ProfileName.ToLower();
                // Lists every customer profile plus the profile whose name matches, ignoring case.
                rc.LstProfile = dc.All<Profile>().Where(l => (l.CustomerProfile || l.ProfileName.ToLower() == profileName)).ToList();

                _log.Debug("Loading  : LstElements");
                // LstCompetitors keeps only rows flagged with 1, and LstAllCompetitors below keeps
                // every row.
                rc.LstCompetitors = dc.All<Competitor>().Where(l => l.IsCompetitor == 1).ToList();
                rc.LstAllCompetitors = dc.All<Competitor>().ToList();
                // A fixed list of four values, built in code rather than read from the database.
                rc.LstFinalVoltage = new List<float> { 1f, 1.05f, 1.1f, 1.14f };
                rc.LstAccessoryTypes = dc.All<AccessoryType>().ToList();
                rc.LstAccessories = dc.AllIncluding<Accessory>(a => a.AccessoryType).ToList();
                rc.LstTests = dc.All<Test>().ToList();
                rc.LstLinkedtofactories = dc.All<Linkedtofactory>().ToList();
                rc.LstStandLegDistances = dc.All<StandLegDistance>().ToList();
                rc.LstBLCDocumentTypes = dc.AllIncluding<BLCDocumentType>(dt => dt.Profiles).ToList();
                rc.LstBLCDocumentTypeSecProfiles = dc.All<BLCDocumentTypeSecProfile>().ToList();
                // Keeps only elements whose Range equals some RangeCode of rc.LstCellRange,
                // ignoring case; an element with Range "ab" stays if a range "AB" exists, and the
                // element list is empty if no cell ranges were loaded.
                rc.LstElements = rc.LstElements.Where(c => rc.LstCellRange.Any(p => p.RangeCode.ToLower() == c.Range.ToLower())).ToList();
                _log.Debug("Loading  : LstCellDataSheets");
                rc.LstCellDataSheets = dc.All<CellDataSheet>().ToList();
                _log.Debug("Loading  : LstSunPerformances");
                rc.LstSunPerformances = (from l in dc.All<SunPerformance>() select l).ToList();
                _log.Debug("Loading  : LstAccelerations");
                rc.LstAccelerations = dc.All<Acceleration>().ToList();
                _log.Debug("Loading  : LstTranslations");
                rc.LstTranslations = dc.All<Translation>().ToList();
                _log.Debug("Loading  : LstLanguages");
                // Leaves out languages whose tag is null or empty.
                rc.LstLanguages = dc.All<Language>().Where(l => !string.IsNullOrEmpty(l.LanguageTag)).ToList();
                _log.Debug("Loading  : LstPackedTypes");
                rc.LstPackedTypes = dc.All<PackedType>().OrderBy(c => c.PackedTypeOrder).ToList();
                _log.Debug("Loading  : LstChargeStates");
                rc.LstChargeStates = dc.All<ChargeState>().ToList();
                _log.Debug("Loading  : LstEngineDisplacementUnits");
                rc.LstEngineDisplacementUnits = dc.All<EngineDisplacementUnit>().ToList();
                _log.Debug("Loading  : LstStarterMotorVoltages");
                rc.LstStarterMotorVoltages = dc.All<StarterMotorVoltage>().ToList();
                _log.Debug("Loading  : LstStartingCoefficients");
                rc.LstStartingCoefficients = dc.All<StartingCoefficient>().ToList();
                _log.Debug("Loading  : LstStarterMotorsNumbers");
                rc.LstStarterMotorsNumbers = dc.All<StarterMotorsNumber>().ToList();

                _log.Debug("Loading  : LstSizingStandards");
                // Sizing standards are split by SizingStandardReferenceEquivalent: rows without
                // one go here and rows with one go to LstSizingStandardsAlternative, so each row
                // lands in exactly one of the two lists, both sorted by SizingStandardOrder.
                rc.LstSizingStandards = dc.AllIncluding<SizingStandard>(p => p.OilType, p => p.StarterMotorsNumber).Where(c => string.IsNullOrEmpty(c.SizingStandardReferenceEquivalent))
                    .OrderBy(p => p.SizingStandardOrder).ToList();
                rc.LstSizingStandardsAlternative = dc.AllIncluding<SizingStandard>(p => p.OilType, p => p.StarterMotorsNumber).Where(c => !string.IsNullOrEmpty(c.SizingStandardReferenceEquivalent))
                    .OrderBy(p => p.SizingStandardOrder).ToList();
                _log.Debug("Loading  : LstMotorTypes");
                rc.LstMotorTypes = (from l in dc.All<MotorType>() select l).ToList();
                _log.Debug("Loading  : LstMotorModels");
                // Motor models are sorted by StartingModelReference and wrapped in an
                // EntityCollection rather than kept as a plain list.
                rc.LstMotorModels = new EntityCollection<MotorModel>(dc.AllIncluding<MotorModel>(mm => mm.MotorType).OrderBy(mm => mm.StartingModelReference).ToList());
                _log.Debug("Loading  : LstManufacturers");
                rc.LstManufacturers = new EntityCollection<Manufacturer>((from l in dc.All<Manufacturer>() select l).ToList());
                _log.Debug("Loading  : LstBackUpTimes");
                rc.LstBackUpTimes = (from l in dc.All<BackUpTime>() select l).ToList();
                _log.Debug("Loading  : LstTemperatures");
                rc.LstTemperatures = dc.All<Temperature>().OrderBy(c => c.TemperatureValue).ToList();
                _log.Debug("Loading  : LstOilTypes");
                // Only active oil types are kept, sorted by their minimum temperature.
                rc.LstOilTypes = dc.All<OilType>().Where(o => o.Active).OrderBy(c => c.OilTypeMinTemprature).ToList();
                // Keeps one oil type per OilTypeReference, the first in temperature order; two
                // entries for reference X with minimums of -10 and 0 leave only the -10 one.
                rc.LstOilTypesNames = rc.LstOilTypes.GroupBy(o => o.OilTypeReference).Select(g => g.First()).ToList();
                _log.Debug("Loading  : LstPhotoNominalVoltages");
                rc.LstPhotoNominalVoltages = (from l in dc.All<PhotovoltaicNominalVoltage>() select l).ToList();
                _log.Debug("Loading  : LstOverCharges");
                rc.LstOverCharges = (from l in dc.All<OverCharge>() select l).ToList();
                _log.Debug("Loading  : LstTempFactors");
                rc.LstTempFactors = (from l in dc.All<TempFactor>() select l).ToList();
                _log.Debug("Loading  : LstKtFactors");
                rc.LstKtFactors = (from l in dc.All<KtFactor>() select l).ToList();
                _log.Debug("Loading  : LstTemperatureFactors");
                rc.LstTemperatureFactors = (from l in dc.All<TemperatureFactor>() select l).ToList();
                _log.Debug("Loading  : LstKtChargings");
                rc.LstKtChargings = dc.AllIncluding<KtCharging>(ktc => ktc.KtFactors, ktc => ktc.TemperatureFactors).ToList();
                _log.Debug("Loading  : LstOils");
                rc.LstOils = (from l in dc.All<Oil>() select l).ToList();
                _log.Debug("Loading  : LstElectrolyteTypes");
                rc.LstElectrolyteTypes = (from l in dc.All<ElectrolyteType>() select l).ToList();
                _log.Debug("Loading  : LstElectrolytes");
                rc.LstElectrolytes = dc.AllIncluding<Electrolyte>(e => e.ElectrolyteType).ToList();
                _log.Debug("Loading  : LstKRates");
                rc.LstKRates = dc.All<KRate>().ToList();
                _log.Debug("Loading  : LstDocumentations");
                rc.LstDocumentations = dc.All<Documentation>().ToList();
                _log.Debug("Loading  : FillUserRefData");
                _log.Debug("Loading  : LstStandModelTypes");
                rc.LstStandModelTypes = (from l in dc.All<StandModelType>() select l).ToList();
                _log.Debug("Loading  : LstStandPlacements");
                rc.LstStandPlacements = (from sp in dc.All<StandPlacement>() select sp).ToList();
                _log.Debug("Loading  : LstLayoutStartEndPositions");
                rc.LstLayoutStartEndPositions = (from lsep in dc.All<LayoutStartEndPosition>() select lsep).ToList();
                _log.Debug("Loading  : LstContainerMaterials");
                rc.LstContainerMaterials = dc.All<ContainerMaterial>().ToList();
                rc.VentTypes = dc.All<VentType>().ToList();
                rc.ContainerProtections = dc.All<ContainerProtection>().ToList();

                _log.Debug("Loading  : LstTcoOperations");
                rc.LstTcoOperations = (from t in dc.All<TcoOperation>() select t).ToList();
                _log.Debug("Loading  : LstTcoOperationFrequencys");
                rc.LstTcoOperationFrequencys = dc.All<TcoOperationFrequency>().OrderBy(c => c.TcoOperationFrequencyOrder).ToList();
                _log.Debug("Loading  : LstTcoOperationTypes");
                rc.LstTcoOperationTypes = dc.All<TcoOperationType>().OrderBy(c => c.TcoOperationTypeOrder).ToList();
                _log.Debug("Loading  : LstTcoInterventionCosts");
                rc.LstTcoInterventionCosts = dc.All<TcoInterventionCost>().ToList();
                _log.Debug("Loading  : LstTcoCellRangeOperations");
                rc.LstTcoStandardOperations = dc.All<TcoStandardOperation>().ToList();
                _log.Debug("Loading  : LstTcoStandardOperationDetails");
                rc.LstTcoStandardOperationDetails = (from t in dc.AllIncluding<TcoStandardOperationDetail>(t => t.TcoOperation) select t).ToList();
                // Collects the distinct pairs of operation reference and standard reference,
                // compared ignoring case, keeping the casing that is seen first; details (OpA,S1),
                // (opa,s1), (OpA,S2) give two entries. Each detail scans the whole list built so
                // far.
                foreach (TcoStandardOperationDetail tcoStandardOperationDetail in rc.LstTcoStandardOperationDetails)
                {
                    // The list is only created once there is at least one detail; with no details,
                    // TcoStandardReferences is left as it was.
                    if (rc.TcoStandardReferences == null)
                        rc.TcoStandardReferences = new List<TcoStandardReference>();
                    if (rc.TcoStandardReferences.FirstOrDefault(t => t.TcoStandardOperationReference.ToLower() == tcoStandardOperationDetail.TcoStandardOperationReference.ToLower()
                                && t.StandardReference.ToLower() == tcoStandardOperationDetail.StandardReference.ToLower()) == null)
                    {
                        TcoStandardReference tcoStandardReference = new TcoStandardReference();
                        tcoStandardReference.TcoStandardOperationReference = tcoStandardOperationDetail.TcoStandardOperationReference;
                        tcoStandardReference.StandardReference = tcoStandardOperationDetail.StandardReference;
                        rc.TcoStandardReferences.Add(tcoStandardReference);
                    }

                }

                _log.Debug("Loading  : LstServiceTimes");
                rc.LstServiceTimes = dc.All<ServiceTime>().ToList();
                _log.Debug("Loading  : LstServiceTimeStorages");
                rc.LstServiceTimeStorages = dc.All<ServiceTimeStorage>().ToList();
                _log.Debug("Loading  :LstRefPrices ");
                rc.LstRefPrices = dc.All<Price>().ToList();
                _log.Debug("Loading  : LstPackingBoxes");
                rc.LstPackingBoxes = dc.All<PackingBoxe>().ToList();
                _log.Debug("Loading  : LstPackagingItemQuantities");
                rc.LstPackingItemQuantities = dc.All<PackingItemQuantity>().ToList();
                // Needs the frequency list loaded and ordered above, so it cannot move before that
                // load; prefUser drives the translation.
                rc.LstTcoOperationFrequencyMultilangue = TranslateOperationFrequency(rc.LstTcoOperationFrequencys, prefUser);

                rc.LstStandEQRacksLoads = dc.All<StandEQRacksLoad>().ToList();

                rc.LstStandRacksLoads = dc.All<StandRacksLoad>().ToList();
                rc.LstBLCModelParameters = dc.All<BLCModelParameter>().ToList();
                rc.LstTerminalPlates = dc.All<TerminalPlate>().ToList();
                rc.LstTerminals = dc.All<Terminal>().ToList();
                rc.LstTerminalPlateCoverKits = dc.All<TerminalPlateCoverKit>().ToList();

                rc.LstCRMApplication = dc.All<CRMApplication>().OrderBy(p => p.ApplicationDesignation).ToList();
                rc.LstCRMMarket = dc.All<CRMMarket>().OrderBy(p => p.MarketDesignation).ToList();
                rc.LstCRMSegment = dc.All<CRMSegment>().OrderBy(p => p.SegmentDesignation).ToList();
                rc.LstCRMSegmentApplication = dc.All<CRMSegmentApplication>().ToList();
                // Countries are sorted by Name in memory, after ToList.
                rc.LstCountry = dc.All<Country>().ToList().OrderBy(c => c.Name).ToList();
                rc.LstViewBLCStandParameters = dc.All<BLCStandParametersView>().ToList();
                rc.LstBLCStandParameters = dc.All<BLCStandParameters>().ToList();
                // Receives the context after nearly every list is set; LstStandTypeCells is loaded
                // after this call, so that list is not yet on rc when FillUserRefData runs.
                FillUserRefData(rc);
                rc.LstStandTypeCells = dc.All<StandTypeCell>().ToList();
                // The repository is disposed when control leaves the using block, after this
                // return value is computed.
                return rc;
            }
        }
    }
}
