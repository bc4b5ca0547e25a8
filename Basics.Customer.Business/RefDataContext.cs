/*
 * Holds reference data in settable properties for the business services to read and filter, plus
 * the option lists those services compute back into it. Only ModuleBrankApplications starts with
 * an instance; every other property is null until assigned, so code reading a list must run after
 * that list is loaded. The cable and string connection methods read LstBLCModelParameters and
 * LstAccessories. The merge methods add to LstMotorModels and LstManufacturers, and
 * FillManufacturerStandLength completes the stand lengths reached through LstStandModels. The
 * option methods overwrite the lists at the end of the class.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Arcade.ObjectModel;
using Basics.Entities;

namespace Basics.Customer.Business
{
    /// <summary>
    /// Reference data loaded by RefDataServices.LoadRefData and shared by the business services, with the option
    /// lists that the RefDataServices option methods compute.
    /// </summary>
    public class RefDataContext
    {
        public List<Parameter> LstParameters { get; set; }
        public List<LayoutDirection> LstLayoutDirection { get; set; }
        public List<LayoutDirection> LstHorizontalDirection { get; set; }
        public List<LayoutDirection> LstVerticalDirection { get; set; }
        public List<WiringPrinciple> LstWiringPrinciples { get; set; }
        /// <summary>
        /// Links between an equipped element part number and a cell variant. GetListStringConnexion
        /// and GetListTerminalConnexion select from it by the variant's CellVariantTypeId.
        /// </summary>
        public List<CellCellVariant> LstCellCellVariants { get; set; }
        public List<StandModelVariantStandModel> LstStandModelVariantsStandModel { get; set; }
        /// <summary>
        /// Matched by StandPartNumber when FillStandModelManufacturer completes a stand length that
        /// has no factories yet.
        /// </summary>
        public List<ManufacturedFactory> LstManufacturedFactories { get; set; }
        public List<StandLength> LstStandLengths { get; set; }
        /// <summary>
        /// FillManufacturerStandLength walks this list, fills each model's lengths with factories
        /// and sets IsManufacturerDataLoaded on the model.
        /// </summary>
        public List<StandModel> LstStandModels { get; set; }
        public List<CellVariant> LstCellVariants { get; set; }
        public List<CellVariantType> LstCellVariantTypes { get; set; }
        public List<StandModelType> LstStandModelTypes { get; set; }
        public List<StandModelVariant> LstStandModelVariants { get; set; }
        public List<KtCharging> LstKtCharging { get; set; }
        public List<int> LstModuleBasics { get; set; }
        public List<BrankApplication> BrankApplications { get; set; }
        /// <summary>
        /// This is the only property initialized here, so it can be filled by key without first
        /// creating the dictionary. Each HashSet holds a given BrankApplication at most once per
        /// module, under that type's equality.
        /// </summary>
        public Dictionary<ModuleBasicsEnum, HashSet<BrankApplication>> ModuleBrankApplications { get; set; } = new Dictionary<ModuleBasicsEnum, HashSet<BrankApplication>>();
        public List<Element> LstElements { get; set; }
        public Dictionary<ModuleBasicsEnum, HashSet<string>> LstCellProfileModuleFilterRows { get; set; }
        public List<CellRange> LstCellRangeCompetitors { get; set; }
        public List<CellRange> LstFPBRange { get; set; }
        public List<CellRange> LstCellRange { get; set; }
        public List<CellRange> LstCellRangePhoto { get; set; }
        public Dictionary<ModuleBasicsEnum, List<CellRange>> LstCellRangeAll { get; set; }
        public Dictionary<ModuleBasicsEnum, List<CellRange>> LstCellRange2 { get; set; }
        /// <summary>
        /// These have the same element types as the lists returned by GetListSystemType,
        /// GetListLayoutType, GetPlacementList and GetEndLugPositionList.
        /// </summary>
        public List<SystemType> LstSystemType { get; set; }
        public List<SystemType> LstFiltredSystemType { get; set; }
        public List<LayoutType> LstLayoutType { get; set; }
        public ObservableCollection<Placement> LstPlacements { get; set; }
        public ObservableCollection<EndLugPositions> LstEndLugPositions { get; set; }
        public List<Profile> LstProfile { get; set; }
        public List<Competitor> LstCompetitors { get; set; }
        public List<Competitor> LstAllCompetitors { get; set; }
        public List<float> LstFinalVoltage { get; set; }
        public List<AccessoryType> LstAccessoryTypes { get; set; }
        /// <summary>
        /// Accessories are matched to model parameter rows by AccesssoryPartnumber and narrowed by
        /// DesignResponsibleList against the cell range's DesignResponsible. The first match
        /// supplies the option picture and, for end lugs, the attached Accessory.
        /// </summary>
        public List<Accessory> LstAccessories { get; set; }
        public List<Test> LstTests { get; set; }
        public List<Linkedtofactory> LstLinkedtofactories { get; set; }
        public List<StandLegDistance> LstStandLegDistances { get; set; }
        public List<BLCDocumentType> LstBLCDocumentTypes { get; set; }
        public List<BLCDocumentTypeSecProfile> LstBLCDocumentTypeSecProfiles { get; set; }
        public List<CellDataSheet> LstCellDataSheets { get; set; }
        public List<SunPerformance> LstSunPerformances { get; set; }
        public List<Acceleration> LstAccelerations { get; set; }
        public List<Translation> LstTranslations { get; set; }
        public List<Language> LstLanguages { get; set; }
        public List<PackedType> LstPackedTypes { get; set; }
        public List<ChargeState> LstChargeStates { get; set; }
        public List<EngineDisplacementUnit> LstEngineDisplacementUnits { get; set; }
        public List<StarterMotorVoltage> LstStarterMotorVoltages { get; set; }
        public List<StartingCoefficient> LstStartingCoefficients { get; set; }
        public List<StarterMotorsNumber> LstStarterMotorsNumbers { get; set; }
        public List<SizingStandard> LstSizingStandards { get; set; }
        public List<SizingStandard> LstSizingStandardsAlternative { get; set; }
        public List<MotorType> LstMotorTypes { get; set; }
        /// <summary>
        /// MergeUserMotorModels appends the user's own motor models to this collection, so after a
        /// merge it mixes reference models and personal ones.
        /// </summary>
        public EntityCollection<MotorModel> LstMotorModels { get; set; }
        public EntityCollection<MotorModel> LstUserMotorModels { get; set; }
        /// <summary>
        /// MergeUserManufacturers adds a personal manufacturer only when no entry already has its
        /// StartingManufacturerReference, so each reference appears here once after a merge.
        /// </summary>
        public EntityCollection<Manufacturer> LstManufacturers { get; set; }
        public List<BackUpTime> LstBackUpTimes { get; set; }
        public List<Temperature> LstTemperatures { get; set; }
        public List<OilType> LstOilTypes { get; set; }
        public List<OilType> LstOilTypesNames { get; set; }
        public List<PhotovoltaicNominalVoltage> LstPhotoNominalVoltages { get; set; }
        public List<OverCharge> LstOverCharges { get; set; }
        public List<TempFactor> LstTempFactors { get; set; }
        public List<KtFactor> LstKtFactors { get; set; }
        public List<TemperatureFactor> LstTemperatureFactors { get; set; }
        public List<KtCharging> LstKtChargings { get; set; }
        public List<Oil> LstOils { get; set; }
        public List<ElectrolyteType> LstElectrolyteTypes { get; set; }
        public List<Electrolyte> LstElectrolytes { get; set; }
        public List<KRate> LstKRates { get; set; }
        public List<Documentation> LstDocumentations { get; set; }
        public List<StandPlacement> LstStandPlacements { get; set; }
        public List<LayoutStartEndPosition> LstLayoutStartEndPositions { get; set; }
        public List<ContainerMaterial> LstContainerMaterials { get; set; }
        public List<VentType> VentTypes { get; set; }
        public List<ContainerProtection> ContainerProtections { get; set; }
        public List<TcoOperation> LstTcoOperations { get; set; }
        public List<TcoOperationFrequency> LstTcoOperationFrequencys { get; set; }
        public List<TcoOperationFrequency> LstTcoOperationFrequencyMultilangue { get; set; }
        public List<TcoOperationType> LstTcoOperationTypes { get; set; }
        public List<TcoInterventionCost> LstTcoInterventionCosts { get; set; }
        public List<TcoStandardOperation> LstTcoStandardOperations { get; set; }
        public List<TcoStandardOperationDetail> LstTcoStandardOperationDetails { get; set; }
        public List<TcoStandardReference> TcoStandardReferences { get; set; }
        public List<ServiceTime> LstServiceTimes { get; set; }
        public List<ServiceTimeStorage> LstServiceTimeStorages { get; set; }
        /// <summary>
        /// The same element type as the RefDataPrices list that GetPrice filters by price list and
        /// target and then decrypts.
        /// </summary>
        public List<Price> LstRefPrices { get; set; }
        public List<PackingBoxe> LstPackingBoxes { get; set; }
        public List<PackingItemQuantity> LstPackingItemQuantities { get; set; }
        public List<StandEQRacksLoad> LstStandEQRacksLoads { get; set; }
        public List<StandRacksLoad> LstStandRacksLoads { get; set; }
        /// <summary>
        /// Each row describes a cable or connection model by ModelComponent, Thread, Lenght, Area,
        /// EndLugType and Partnumber. Lenght and Area are nullable. Every cable and end lug option
        /// query starts from this list, filtering it either by these fields or by the working
        /// connector's part numbers.
        /// </summary>
        public List<BLCModelParameter> LstBLCModelParameters { get; set; }
        public List<TerminalPlate> LstTerminalPlates { get; set; }
        public List<Terminal> LstTerminals { get; set; }
        public List<TerminalPlateCoverKit> LstTerminalPlateCoverKits { get; set; }
        public List<CRMApplication> LstCRMApplication { get; set; }
        public List<CRMMarket> LstCRMMarket { get; set; }
        public List<CRMSegment> LstCRMSegment { get; set; }
        public List<CRMSegmentApplication> LstCRMSegmentApplication { get; set; }
        public List<Country> LstCountry { get; set; }
        public List<BLCStandParametersView> LstViewBLCStandParameters { get; set; }
        public List<BLCStandParameters> LstBLCStandParameters { get; set; }
        public List<StandTypeCell> LstStandTypeCells { get; set; }

        // Option lists filled by the RefDataServices option methods.
        public List<CellCellVariant> LstTerminalConnexion { get; set; }
        public List<ComboBind> LstTerminalConnexionArea { get; set; }
        public List<ComboBind> LstTerminalConnexionCableLength { get; set; }
        public List<ComboBind> LstTerminalConnexionHoleDiameter { get; set; }
        public List<ComboBind> LstTerminalConnexionEndLugQuantity { get; set; }
        /// <summary>
        /// GetListStringConnexion replaces this with the element's StringConnectionOption variants
        /// on each call.
        /// </summary>
        public List<CellCellVariant> LstStringConnexion { get; set; }
        /// <summary>
        /// Written by both GetStringEndLugListArea and GetStringListCableArea, each of which clears
        /// it before filling. It therefore holds the result of whichever ran last, sorted by
        /// integer area.
        /// </summary>
        public List<ComboBind> LstStringConnexionArea { get; set; }
        public List<ComboBind> LstStringConnexionCableLength { get; set; }
        public List<ComboBind> LstStringConnexionHoleDiameter { get; set; }
        public List<ComboBind> LstStringConnexionEndLugQuantity { get; set; }
        public List<CellCellVariant> LstTerminalAccess { get; set; }
        /// <summary>
        /// Both connection variant lists, like the other option lists here, stay null until a
        /// service method assigns them.
        /// </summary>
        public List<CellCellVariant> LstConnectorBetweenRow { get; set; }
    }
}
