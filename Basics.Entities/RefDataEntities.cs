/*
 * Plain data classes for the rows of the reference database. Each one derives from EntityBase, so
 * it can be shallow-cloned or deep-copied through XML; its auto-properties store values without
 * raising PropertyChanged, and a shallow Clone also keeps the event's subscribers. Nullable types
 * (int?, double?, bool?) allow an empty value, while plain value types start at 0 or false.
 * Reference and List properties link rows to each other and stay null until they are set. Several
 * classes hold both a key value and the linked object, with nothing in the class keeping the two
 * in step.
 */
using System;
using System.Collections.Generic;

namespace Basics.Entities
{
    // Entities of the reference database (mapped by RefDataContext.OnModelCreating).

    public class BrandInfo : EntityBase
    {
        public string BrandCode { get; set; }
        public string BrandName { get; set; }
        public string EmailLicenseManager { get; set; }
        /// <summary>
        /// Held as a string, so nothing here limits it to one character.
        /// </summary>
        public string ExtensionSuffixChar { get; set; }

        /// <summary>
        /// Puts the code first and the name in parentheses: code B and name Basics give B (Basics);
        /// a null part is joined as empty text, so a null code gives " (Basics)".
        /// </summary>
        public override string ToString()
        {
            return BrandCode + " (" + BrandName + ")";
        }
    }

    public class Parameter : EntityBase
    {
        /// <summary>
        /// A code and value pair, both text, so a number or flag stored here has to be parsed by
        /// whoever reads it.
        /// </summary>
        public string ParCode { get; set; }
        public string ParValue { get; set; }
    }

    public class Translation : EntityBase
    {
        public int TranslationID { get; set; }
        /// <summary>
        /// TranslationID is separate from the key, so nothing in this class makes a TranslationKey
        /// and CultureName pair unique; that rests on the data and the mapping.
        /// </summary>
        public string TranslationKey { get; set; }
        public string CultureName { get; set; }
        public string TranslationValue { get; set; }
    }

    public class Language : EntityBase
    {
        public string LanguageReference { get; set; }
        /// <summary>
        /// CellDataSheet.LanguageTag carries the same name as a plain string, not a link to this
        /// class.
        /// </summary>
        public string LanguageTag { get; set; }
        public string LanguageDesignation { get; set; }
        /// <summary>
        /// The same Designation and DesignationL2 pair of names recurs on PackedType, Test,
        /// Accessory, WiringPrinciple, MotorType, StarterMotorsNumber and TcoOperationFrequency.
        /// </summary>
        public string LanguageDesignationL2 { get; set; }
    }

    public class Country : EntityBase
    {
        public string CountryCode { get; set; }
        public string Name { get; set; }
    }

    public class Profile : EntityBase
    {
        public int ProfileID { get; set; }
        public string ProfileName { get; set; }
        /// <summary>
        /// Every flag is a plain bool, so a Profile built in code starts with all flags false until
        /// they are set.
        /// </summary>
        public bool CustomerProfile { get; set; }
        public bool GallaviaProfile { get; set; }
        public bool NoGallaviaProfile { get; set; }
        public bool IsPriceVisible { get; set; }
        public bool IsRatioHidden { get; set; }
        public bool HasAccessPartList { get; set; }
        public bool HasAccessExportM3 { get; set; }
        public bool HasAccessBlocsAndConnectors { get; set; }
        public bool HasAccessBasicsWeb { get; set; }
        public bool HasAccessBasicsPartListWeb { get; set; }
    }

    public class ModuleBasics : EntityBase
    {
        public int ModuleId { get; set; }
    }

    public class CellProfileModuleFilterRow : EntityBase
    {
        /// <summary>
        /// Module is text and not an enum; ModuleBasicsHelper.ParseEnum turns it into a
        /// ModuleBasicsEnum, ignoring case and throwing for an unknown name.
        /// </summary>
        public string Module { get; set; }
        /// <summary>
        /// Holds a number, not a Profile object.
        /// </summary>
        public int Profile { get; set; }
        public string PartNumber { get; set; }
    }

    public class BrankApplication : EntityBase
    {
        public int BrankApplicationID { get; set; }
    }

    public class CellRange : EntityBase
    {
        /// <summary>
        /// Element has a RangePartNumber string of its own, and the Elements list is a separate
        /// property; nothing in these classes fills one from the other.
        /// </summary>
        public string RangePartNumber { get; set; }
        public string RangeCode { get; set; }
        public string RangeCodeLink { get; set; }
        public string BrandReference { get; set; }
        /// <summary>
        /// Active is a plain bool, while the Is and Display flags below are bool?, where null means
        /// unset and is distinct from false; GetValueOrDefault reads null as false.
        /// </summary>
        public bool Active { get; set; }
        public string KtChargingReference { get; set; }
        public string ElectrolyteTypeReference { get; set; }
        public int? DesignResponsible { get; set; }
        public bool? IsPhotovoltaic { get; set; }
        public bool? IsVentilation { get; set; }
        /// <summary>
        /// The ventilation values are double?, so an absent value is null rather than 0, and
        /// reading Value on a null one throws InvalidOperationException.
        /// </summary>
        public double? VentilationFloatingMinVoltage { get; set; }
        public double? VentilationFloatingMaxVoltage { get; set; }
        public double? VentilationBoostMinVoltage { get; set; }
        public double? VentilationBoostMaxVoltage { get; set; }
        public double? VentilationCommissioningValue { get; set; }
        public double? Ventilationfs { get; set; }
        public double? VentilationIfloat { get; set; }
        public double? VentilationIgas { get; set; }
        public double? VentilationIboost { get; set; }
        public double? VentilationRecombinationRateFloat { get; set; }
        public double? VentilationRecombinationRateBoost { get; set; }
        public double? VentilationRecombinationRateCommis { get; set; }
        public double? VentilationFullyCharged150V20C { get; set; }
        public double? VentilationFullyCharged155V20C { get; set; }
        public double? VentilationFullyCharged160V20C { get; set; }
        public bool? DisplayPerformaneceCC { get; set; }
        public bool? DisplayPerformaneceCP { get; set; }
        public double? HeatDissipationIfl { get; set; }
        public double? HeatDissipationRv { get; set; }
        public double? VentilationFloatCurrentA { get; set; }
        public double? VentilationFloatCurrentB { get; set; }
        /// <summary>
        /// Nothing here checks that MinimumSizingTime is at most MaximumSizingTime.
        /// </summary>
        public double? MaximumSizingTime { get; set; }
        public double? MinimumSizingTime { get; set; }
        public double? EnvironCO2Constant { get; set; }
        public double? EnvironCO2Usephase { get; set; }
        public string AvailableEnvironment { get; set; }
        public double? L0 { get; set; }
        public double? T0 { get; set; }
        public double? T1 { get; set; }
        public int? CellsPerBlock { get; set; }
        public int? CellsNumberConstant { get; set; }
        public double? StateOfChargeDefaultValue { get; set; }
        public double? PhotoVoltaicEndOfLifeCapacity { get; set; }
        public double? PhotoVoltaicBatteryRechargeInefficiency { get; set; }
        public double? PhotoVoltaicSizingTimeLimit { get; set; }
        public double? MaxDoD { get; set; }
        /// <summary>
        /// BrankApplication is held only as an object, with no id property beside it, unlike
        /// KtCharging, which also has KtChargingReference.
        /// </summary>
        public BrankApplication BrankApplication { get; set; }
        /// <summary>
        /// KtChargingReference holds the key text and KtCharging the linked row; setting one does
        /// not update the other.
        /// </summary>
        public KtCharging KtCharging { get; set; }
        /// <summary>
        /// Null until it is set; a shallow Clone shares this list with the original, while Copy
        /// rebuilds it.
        /// </summary>
        public List<Element> Elements { get; set; }
    }

    public class Element : EntityBase
    {
        /// <summary>
        /// The same EquippedElementPartNumber string also appears on Block, Connector,
        /// CellCellVariant, CellDataSheet, Price and ElementStandModel, which ties their rows to an
        /// element by matching text.
        /// </summary>
        public string EquippedElementPartNumber { get; set; }
        public string EquippedElementDesignation { get; set; }
        public string RangePartNumber { get; set; }
        public string Range { get; set; }
        public string FactoryReference { get; set; }
        public double B1Weight { get; set; }
        public double B1Length { get; set; }
        public string TerminalType { get; set; }
        public int TerminalsNumber { get; set; }
        public int? LoadCodeRef { get; set; }
        public int? PictureId { get; set; }
        public int? WiringPrincipleId { get; set; }
        /// <summary>
        /// PictureId and WiringPrincipleId are int?, so an element may have neither, and the
        /// Picture and WiringPrinciple objects stay null until they are set.
        /// </summary>
        public Picture Picture { get; set; }
        public WiringPrinciple WiringPrinciple { get; set; }
        public List<Block> Blocks { get; set; }
        public List<ElementStandModel> ElementStandModels { get; set; }
        public List<Connector> Connectors { get; set; }
        public List<CellCellVariant> CellCellVariants { get; set; }
        /// <summary>
        /// The two label strings are stored beside the bool, and no code here derives one from the
        /// other.
        /// </summary>
        public bool IsFloating { get; set; }
        public string IsFloatingLabel { get; set; }
        public string IsFullyChargedLabel { get; set; }
        /// <summary>
        /// ContainerMaterial and VentType are held as objects only, with no key property on
        /// Element.
        /// </summary>
        public ContainerMaterial ContainerMaterial { get; set; }
        public string BlockHandle { get; set; }
        public VentType VentType { get; set; }
        public string VariantBlock { get; set; }
        public double VariantBlocksLength { get; set; }
        /// <summary>
        /// IsSelected is a plain bool on the row object itself, as on MotorModel, so a Clone starts
        /// with the same selection as its original.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    public class Block : EntityBase
    {
        public string PartNumber { get; set; }
        public string EquippedElementPartNumber { get; set; }
        /// <summary>
        /// A plain int that is 0 on a new object, so an unset index and index 0 look the same.
        /// </summary>
        public int BlockIndex { get; set; }
    }

    public class Connector : EntityBase
    {
        public string EquippedElementPartNumber { get; set; }
        /// <summary>
        /// Unlike the int? of Element and ElementStandModel, this is a plain int, so a connector
        /// always carries a number, 0 when unset.
        /// </summary>
        public int WiringPrincipleId { get; set; }
        public string Handle { get; set; }
        public WiringPrinciple WiringPrinciple { get; set; }
        public double? EndLugArea { get; set; }
        public double? CableArea { get; set; }
        public int? TerminalPlate { get; set; }
        public string CollectingBarCoverPartNumber { get; set; }
        /// <summary>
        /// The cable connector strings come in three pairs, a Step and a Floor one each for InsIns,
        /// InsOuts and OutsOuts, plus BetweenTiers; each is optional text.
        /// </summary>
        public string CableConnectorInsInsStep { get; set; }
        public string CableConnectorInsOutsStep { get; set; }
        public string CableConnectorOutsOutsStep { get; set; }
        public string CableConnectorInsInsFloor { get; set; }
        public string CableConnectorInsOutsFloor { get; set; }
        public string CableConnectorOutsOutsFloor { get; set; }
        public string CableConnectorBetweenTiers { get; set; }
    }

    public class CellVariant : EntityBase
    {
        public string CellVariantId { get; set; }
        public string CellVariantTypeId { get; set; }
    }

    public class CellVariantType : EntityBase
    {
        public string CellVariantTypeId { get; set; }
    }

    public class CellCellVariant : EntityBase
    {
        public int CellCellVariantId { get; set; }
        public string CellVariantId { get; set; }
        /// <summary>
        /// CellVariantTypeId is repeated here, although CellVariant also holds one, and nothing
        /// checks that the two agree.
        /// </summary>
        public string CellVariantTypeId { get; set; }
        public string EquippedElementPartNumber { get; set; }
        public bool stdCell { get; set; }
        public CellVariant CellVariant { get; set; }
    }

    public class CellDataSheet : EntityBase
    {
        public string EquippedElementPartNumber { get; set; }
        public Element Element { get; set; }
        public string SpareParts { get; set; }
        public string Image4Cells { get; set; }
        public string Performances { get; set; }
        public string PerformancesCP { get; set; }
        /// <summary>
        /// KtFactor here is a string property, not the KtFactor class, and KtFactorCP sits beside
        /// it like PerformancesCP beside Performances.
        /// </summary>
        public string KtFactor { get; set; }
        public string KtFactorCP { get; set; }
        public CellRange CellRange { get; set; }
        public string LanguageTag { get; set; }
        public bool MultiPaging { get; set; }
    }

    public class SunPerformance : EntityBase
    {
        public int SunPerdId { get; set; }
    }

    public class Picture : EntityBase
    {
        public int PictureId { get; set; }
    }

    public class Price : EntityBase
    {
        public int PriceId { get; set; }
        public int PriceListId { get; set; }
        /// <summary>
        /// A row can carry an accessory id, an element part number and a stand part number; nothing
        /// in the class says how many of them are set.
        /// </summary>
        public int? AccesssoryId { get; set; }
        public string EquippedElementPartNumber { get; set; }
        public string StandPartNumber { get; set; }
        /// <summary>
        /// CPriceValue is text and PriceValue a double, and nothing keeps the two equal.
        /// </summary>
        public string CPriceValue { get; set; }
        public double PriceValue { get; set; }
    }

    public class PackedType : EntityBase
    {
        public string PackedTypeReference { get; set; }
        public string PackedTypeDesignation { get; set; }
        public string PackedTypeDesignationL2 { get; set; }
        public int PackedTypeOrder { get; set; }
    }

    public class ChargeState : EntityBase
    {
        public string ChargeStateReference { get; set; }
    }

    public class Competitor : EntityBase
    {
        public string Reference { get; set; }
        /// <summary>
        /// An int rather than a bool, so readers compare it to a number, and nothing limits it to 0
        /// and 1.
        /// </summary>
        public int IsCompetitor { get; set; }
    }

    public class Accessory : EntityBase
    {
        public int AccesssoryID { get; set; }
        public string AccesssoryPartnumber { get; set; }
        public string AccesssoryDesignation { get; set; }
        public string AccesssoryDesignationL2 { get; set; }
        public string AccessoryTypeReference { get; set; }
        public string DesignResponsibleList { get; set; }
        public string PictureURL { get; set; }
        /// <summary>
        /// Both bounds are optional, and nothing checks that MinValue is at most MaxValue.
        /// </summary>
        public double? MaxValue { get; set; }
        public double? MinValue { get; set; }
        public AccessoryType AccessoryType { get; set; }
        public int? AccesssoryIDWith { get; set; }
        public int? OrderPartListID { get; set; }
        /// <summary>
        /// The four quantities are separate ints, and nothing here computes TotalQuantity or
        /// SubTotalPrice from the others.
        /// </summary>
        public int Quantity { get; set; }
        public int AccessoryQuantity { get; set; }
        public int? LineNumber { get; set; }
        public int? PartListNumber { get; set; }
        public int TotalQuantity { get; set; }
        public int BattSysQuantity { get; set; }
        /// <summary>
        /// This Price is a double? property, not the Price class.
        /// </summary>
        public double? Price { get; set; }
        public double? SubTotalPrice { get; set; }
        public int? OrderID { get; set; }
    }

    public class AccessoryType : EntityBase
    {
        public string AccessoryTypeReference { get; set; }
    }

    public class Test : EntityBase
    {
        public int TestID { get; set; }
        public string TestPartNumber { get; set; }
        public string TestDesignation { get; set; }
        public string TestDesignationL2 { get; set; }
    }

    public class Documentation : EntityBase
    {
        public int DocumentationId { get; set; }
        /// <summary>
        /// Links Language and CellRange as objects only, with no key properties for them.
        /// </summary>
        public Language Language { get; set; }
        public CellRange CellRange { get; set; }
    }

    public class Linkedtofactory : EntityBase
    {
        /// <summary>
        /// Both fields are strings whose names match Test.TestPartNumber and
        /// ManufacturedFactory.ManufacturedFactoryReference.
        /// </summary>
        public string TestPartNumber { get; set; }
        public string ManufacturedFactoryReference { get; set; }
    }

    public class ManufacturedFactory : EntityBase
    {
        public int ManufacturedFactoryId { get; set; }
        /// <summary>
        /// StandPartNumber and LoadCode also appear on StandLength, which keeps a list of
        /// ManufacturedFactory rows.
        /// </summary>
        public string StandPartNumber { get; set; }
        public int LoadCode { get; set; }
        public string ManufacturedFactoryReference { get; set; }
        public string FactoryReference { get; set; }
    }

    public class StandModel : EntityBase
    {
        public string StandModelPartNumber { get; set; }
        /// <summary>
        /// The three int? ids sit beside the objects Picture, Picture_2 and Picture_3; nothing
        /// links each id to its object in code.
        /// </summary>
        public int? PictureID_1 { get; set; }
        public int? PictureID_2 { get; set; }
        public int? PictureID_3 { get; set; }
        public Picture Picture { get; set; }
        public Picture Picture_2 { get; set; }
        public Picture Picture_3 { get; set; }
        public bool IsManufacturerDataLoaded { get; set; }
        public int NbRowsDisplay { get; set; }
        public string EQRackLoadIdentificationStandModel { get; set; }
        public string RackLoadIdentificationStandModel { get; set; }
        public bool Seismic { get; set; }
        public string StepRowString { get; set; }
        /// <summary>
        /// Null until it is set, and shared with the original by a shallow Clone.
        /// </summary>
        public List<StandLength> StandModelLength { get; set; }
    }

    public class StandLength : EntityBase
    {
        public string StandPartNumber { get; set; }
        public int LoadCode { get; set; }
        public string StandModelPartNumber { get; set; }
        public double Length { get; set; }
        public double CellInstallationLenght { get; set; }
        public List<ManufacturedFactory> ManufacturedFactories { get; set; }
        /// <summary>
        /// The three order ids are int?, so a stand length with none of them set has null in each.
        /// </summary>
        public int? OrderPartListID { get; set; }
        public int? OrderPartListStandLengthID { get; set; }
        public int? OrderID { get; set; }
    }

    public class ElementStandModel : EntityBase
    {
        public int ElementStandModelId { get; set; }
        public string EquippedElementPartNumber { get; set; }
        public string StandModelPartNumber { get; set; }
        public int? WiringPrincipleId { get; set; }
        public StandModel StandModel { get; set; }
        public WiringPrinciple WiringPrinciple { get; set; }
    }

    public class StandEQRacksLoad : EntityBase
    {
        public string IdentificationRL { get; set; }
        public string IdentificationStandModel { get; set; }
        /// <summary>
        /// These bounds are decimal, while Acceleration.AccelerationValue is double; C# has no
        /// implicit conversion between the two, so comparing them needs a cast.
        /// </summary>
        public decimal RackLengthCalculated { get; set; }
        public int LoadCode { get; set; }
        /// <summary>
        /// Nothing here checks that LoadFrom is at most LoadTo or says whether the bounds are
        /// inclusive.
        /// </summary>
        public decimal LoadFrom { get; set; }
        public decimal LoadTo { get; set; }
        public decimal MinAccelerationValue { get; set; }
        public decimal MaxAccelerationValue { get; set; }
    }

    public class StandRacksLoad : EntityBase
    {
        public string IdentificationRL { get; set; }
        public string IdentificationStandModel { get; set; }
        public int LoadCode { get; set; }
        /// <summary>
        /// Carries the same load bounds as StandEQRacksLoad, without the acceleration values.
        /// </summary>
        public decimal LoadFrom { get; set; }
        public decimal LoadTo { get; set; }
    }

    public class Acceleration : EntityBase
    {
        public double AccelerationValue { get; set; }
        public string AccelerationDesignation { get; set; }
    }

    public class StandLegDistance : EntityBase
    {
        public int StandLegDistanceId { get; set; }
    }

    public class StandModelType : EntityBase
    {
        public int StandModelTypeId { get; set; }
    }

    public class StandModelVariant : EntityBase
    {
        public int StandModelVariantId { get; set; }
    }

    public class StandModelVariantStandModel : EntityBase
    {
        /// <summary>
        /// Holds a stand model name, while other classes refer to stand models by
        /// StandModelPartNumber.
        /// </summary>
        public string StandModelName { get; set; }
        public int StandModelVariantId { get; set; }
        public StandModelVariant StandModelVariant { get; set; }
    }

    public class StandPlacement : EntityBase
    {
        public int StandPlacementID { get; set; }
    }

    public class StandTypeCell : EntityBase
    {
        public int StandTypeCellID { get; set; }
    }

    public class LayoutStartEndPosition : EntityBase
    {
        public int LayoutPositionID { get; set; }
    }

    public class LayoutDirection : EntityBase
    {
        public string LayoutDirectionReference { get; set; }
        /// <summary>
        /// A string that shares its name with the LayoutDirectionType enum but holds text, not an
        /// enum value.
        /// </summary>
        public string LayoutDirectionType { get; set; }
    }

    public class WiringPrinciple : EntityBase
    {
        public int WiringPrincipleId { get; set; }
        public string WiringPrincipleDesignation { get; set; }
        public string WiringPrincipleDesignationL2 { get; set; }
        public string Comment { get; set; }
        public bool Crosswise { get; set; }
        /// <summary>
        /// Three separate cell counts per row, each 0 on a new object.
        /// </summary>
        public int NbrOfCellsPerRowCompact { get; set; }
        public int NbrOfCellsPerRowSeismic { get; set; }
        public int NbrOfCellsPerRowStandard { get; set; }
        public string DefaultStartPosition { get; set; }
        public string DefaultStartPositionRight { get; set; }
        public string NextTier { get; set; }
        public bool IsFrontAccess { get; set; }
        public string ConnectorBetweenRowOnFloor { get; set; }
        public string TierVerticalDirectionDefault { get; set; }
        public string FirstTierHorizontalDirection { get; set; }
        /// <summary>
        /// Three LayoutDirection objects sit beside direction strings such as
        /// TierVerticalDirectionDefault, and nothing keeps the two forms in step.
        /// </summary>
        public LayoutDirection VerticalDirection { get; set; }
        public LayoutDirection HorizontalDirection { get; set; }
        public LayoutDirection HorizontalAlternateDirection { get; set; }
    }

    public class ContainerMaterial : EntityBase
    {
        public string ContainerMaterialType { get; set; }
    }

    public class VentType : EntityBase
    {
        public int VentTypeID { get; set; }
    }

    public class ContainerProtection : EntityBase
    {
        public string ContainerProtectionType { get; set; }
    }

    public class BLCDocumentType : EntityBase
    {
        public int BLCDocumentTypeId { get; set; }
        /// <summary>
        /// Null until it is set; BLCDocumentTypeSecProfile holds the same relation as a pair of
        /// BLCDocumentTypeId and ProfileID.
        /// </summary>
        public List<Profile> Profiles { get; set; }
    }

    public class BLCDocumentTypeSecProfile : EntityBase
    {
        public int BLCDocumentTypeId { get; set; }
        public int ProfileID { get; set; }
    }

    public class BLCModelParameter : EntityBase
    {
        public string Partnumber { get; set; }
        public string ModelComponent { get; set; }
        public string Thread { get; set; }
        public double? Area { get; set; }
        public double? Lenght { get; set; }
        public string EndLugType { get; set; }
        /// <summary>
        /// The drip tray sizes are plain doubles, 0 when unset, while Area and Lenght are nullable.
        /// </summary>
        public double DripTrayLength { get; set; }
        public double DripTrayWidth { get; set; }
    }

    public class BLCStandParametersView : EntityBase
    {
        public string StandModelPartNumber { get; set; }
        public string ModelComponent { get; set; }
        public string Partnumber { get; set; }
    }

    public class BLCStandParameters : EntityBase
    {
        public int StandLegDistanceId { get; set; }
    }

    public class TerminalPlate : EntityBase
    {
        public int TerminalPlateID { get; set; }
        public string TerminalPlateNegPN { get; set; }
        public string TerminalPlatePosPN { get; set; }
        /// <summary>
        /// HoleDiameter is double? here but a plain double on TerminalPlateCoverKit.
        /// </summary>
        public double? HoleDiameter { get; set; }
        public int NbrHoles { get; set; }
    }

    public class Terminal : EntityBase
    {
        public string TerminalPartNumber { get; set; }
    }

    public class TerminalPlateCoverKit : EntityBase
    {
        public string TerminalPlateCoverKitPN { get; set; }
        public int TerminalsNumber { get; set; }
        public double HoleDiameter { get; set; }
        public int NbrOfEndLug { get; set; }
        /// <summary>
        /// A plain double here, while Connector.EndLugArea is double?.
        /// </summary>
        public double EndLugArea { get; set; }
        public string TerminalThread { get; set; }
    }

    public class CRMApplication : EntityBase
    {
        public int ApplicationId { get; set; }
        /// <summary>
        /// The CRM classes each pair an int id with a designation string.
        /// </summary>
        public string ApplicationDesignation { get; set; }
    }

    public class CRMMarket : EntityBase
    {
        public int MarketId { get; set; }
        public string MarketDesignation { get; set; }
    }

    public class CRMSegment : EntityBase
    {
        public int SegmentId { get; set; }
        public string SegmentDesignation { get; set; }
    }

    public class CRMSegmentApplication : EntityBase
    {
        public int SegmentApplicationId { get; set; }
    }

    public class ElectrolyteType : EntityBase
    {
        public string ElectrolyteTypeReference { get; set; }
        public string Cold { get; set; }
        public string Warm { get; set; }
    }

    public class Electrolyte : EntityBase
    {
        public string ElectrolytePartNumber { get; set; }
        /// <summary>
        /// Electrolyte links an ElectrolyteType object, while CellRange refers to it only by
        /// ElectrolyteTypeReference text.
        /// </summary>
        public ElectrolyteType ElectrolyteType { get; set; }
    }

    public class Oil : EntityBase
    {
        public string OilPartNumber { get; set; }
    }

    public class OilType : EntityBase
    {
        /// <summary>
        /// References read from older files can go through OldOilTypeReferenceMapper.Get, which
        /// returns the current reference, or null when the reference is unknown.
        /// </summary>
        public string OilTypeReference { get; set; }
        /// <summary>
        /// The temperature is an int, while the minimum and maximum are doubles.
        /// </summary>
        public int OilTypeTemperature { get; set; }
        public bool Active { get; set; }
        public double OilTypeMinTemprature { get; set; }
        public double OilTypeMaxTemprature { get; set; }
    }

    public class StartingCoefficient : EntityBase
    {
        public string StartingCoefficientReference { get; set; }
        // Coefficients of the cranking current polynomial, from the constant term up.
        public double Coefficient0 { get; set; }
        public double Coefficient1 { get; set; }
        public double Coefficient2 { get; set; }
        /// <summary>
        /// Four coefficients give at most a cubic: Coefficient0 = 1, Coefficient1 = 2 and the rest
        /// 0 give 1 + 2 × 3 = 7 at 3.
        /// </summary>
        public double Coefficient3 { get; set; }
    }

    public class Manufacturer : EntityBase
    {
        public string StartingManufacturerReference { get; set; }
        public string StartingManufacturerDesignation { get; set; }
        public bool ManufacturerPersonal { get; set; }
        /// <summary>
        /// If a listed MotorModel points back through StartingManufacturer, the objects form a
        /// cycle; Copy through XmlSerializer then throws, while Clone only copies the references.
        /// </summary>
        public List<MotorModel> MotorModels { get; set; }
    }

    public class MotorModel : EntityBase
    {
        public int MotorModelId { get; set; }
        public string StartingManufacturerReference { get; set; }
        public string StartingModelReference { get; set; }
        public string MotorTypeReference { get; set; }
        /// <summary>
        /// Displacement, Voltage, BaseCurrent and Number hold text that readers must parse;
        /// BaseCrankingCurrent is the only double here.
        /// </summary>
        public string Displacement { get; set; }
        public string DisplacementUnit { get; set; }
        public string Voltage { get; set; }
        public string BaseCurrent { get; set; }
        public string Number { get; set; }
        public double? BaseCrankingCurrent { get; set; }
        public MotorType MotorType { get; set; }
        public bool IsSelected { get; set; }
        public Manufacturer StartingManufacturer { get; set; }
        /// <summary>
        /// These designations are stored on the model beside the linked objects, and nothing
        /// refreshes them when those objects change.
        /// </summary>
        public string StartingManufacturerDesignation { get; set; }
        public EngineDisplacementUnit EngineDisplacementUnit { get; set; }
        public StarterMotorsNumber StarterMotorsNumber { get; set; }
        public string StarterMotorsNumberDesignation { get; set; }
        public StarterMotorVoltage StarterMotorVoltage { get; set; }
    }

    public class MotorType : EntityBase
    {
        public string MotorTypeReference { get; set; }
        public string MotorTypeDesignation { get; set; }
        public string MotorTypeDesignationL2 { get; set; }
    }

    public class StarterMotorVoltage : EntityBase
    {
        /// <summary>
        /// The voltage is a decimal, and SizingStandardCellNumber shares its name with the int? on
        /// SizingStandard.
        /// </summary>
        public decimal StarterMotorVoltageValue { get; set; }
        public string StarterMotorVoltageDesignation { get; set; }
        public int SizingStandardCellNumber { get; set; }
    }

    public class StarterMotorsNumber : EntityBase
    {
        public string StarterMotorsNumberReference { get; set; }
        public string StarterMotorsNumberDesignation { get; set; }
        public string StarterMotorsNumberDesignationL2 { get; set; }
    }

    public class EngineDisplacementUnit : EntityBase
    {
        public string EngineDisplacementUnitReference { get; set; }
    }

    public class SizingStandard : EntityBase
    {
        public string SizingStandardReference { get; set; }
        public string SizingStandardReferenceEquivalent { get; set; }
        public int SizingStandardOrder { get; set; }
        /// <summary>
        /// A string that shares its name with the StartingChargeMethod enum but holds text.
        /// </summary>
        public string StartingChargeMethod { get; set; }
        public double? SizingStandardOilTemperature { get; set; }
        public string OilTypeReference { get; set; }
        public double SizingStandardBatteryTemperature { get; set; }
        public double? CrankTime { get; set; }
        public double? SizingStandardEfficiency { get; set; }
        public double? Charge { get; set; }
        /// <summary>
        /// The flag and the nullable cell count sit beside
        /// StarterMotorVoltage.SizingStandardCellNumber; which one applies is decided outside this
        /// class.
        /// </summary>
        public bool UseMotorVoltageCellsNumber { get; set; }
        public int? SizingStandardCellNumber { get; set; }
        public double? NominalSystemVoltagePc { get; set; }
        public double? ContinousLoadBeforeStarting { get; set; }
        public string StarterMotorsNumberReference { get; set; }
        public StarterMotorsNumber StarterMotorsNumber { get; set; }
        public OilType OilType { get; set; }
    }

    public class BackUpTime : EntityBase
    {
        public string BackUpTimeReference { get; set; }
    }

    public class Temperature : EntityBase
    {
        public int TemperatureValue { get; set; }
    }

    public class OverCharge : EntityBase
    {
        public string OverChargeReference { get; set; }
        public int Temp { get; set; }
        public double KOvrCh { get; set; }
    }

    public class TempFactor : EntityBase
    {
        public string TempFactorReference { get; set; }
    }

    public class KRate : EntityBase
    {
        public string KRateReference { get; set; }
    }

    public class PhotovoltaicNominalVoltage : EntityBase
    {
        public string PhotovoltaicNominalVoltageValue { get; set; }
    }

    public class KtCharging : EntityBase
    {
        public string KtChargingReference { get; set; }
        /// <summary>
        /// Both lists are null until they are set.
        /// </summary>
        public List<KtFactor> KtFactors { get; set; }
        public List<TemperatureFactor> TemperatureFactors { get; set; }
    }

    public class KtFactor : EntityBase
    {
        public int KtFactorId { get; set; }
        public string KtChargingReference { get; set; }
        public string Type { get; set; }
        public double? Kt { get; set; }
        public double? KtWithoutFloating { get; set; }
    }

    public class TemperatureFactor : EntityBase
    {
        public int TemperatureFtId { get; set; }
    }

    public class TcoOperationType : EntityBase
    {
        public string TcoOperationTypeReference { get; set; }
        public int TcoOperationTypeOrder { get; set; }
    }

    public class TcoOperationFrequency : EntityBase
    {
        public string TcoOperationFrequencyReference { get; set; }
        public string TcoOperationFrequencyDesignation { get; set; }
        public string TcoOperationFrequencyDesignationL2 { get; set; }
        public int TcoOperationFrequencyOrder { get; set; }
    }

    public class TcoInterventionCost : EntityBase
    {
        public string TcoInterventionCostReference { get; set; }
    }

    public class TcoOperation : EntityBase
    {
        public int TcoOperationID { get; set; }
        public string TcoOperationTypeReference { get; set; }
    }

    public class TcoStandardOperation : EntityBase
    {
        public string TcoStandardOperationReference { get; set; }
    }

    public class TcoStandardOperationDetail : EntityBase
    {
        public int TcoStandardOperationDetailID { get; set; }
        public string TcoStandardOperationReference { get; set; }
        public string StandardReference { get; set; }
        public TcoOperation TcoOperation { get; set; }
    }

    public class ServiceTime : EntityBase
    {
        public string ServiceTimeReference { get; set; }
    }

    public class ServiceTimeStorage : EntityBase
    {
        public int ServiceTimeStorageId { get; set; }
    }

    public class PackingBoxe : EntityBase
    {
        public string PackingBoxeReference { get; set; }
    }

    public class PackingItemQuantity : EntityBase
    {
        public int PackingItemQuantityId { get; set; }
    }

    public class StandAloneTrace : EntityBase
    {
        public int IdTrace { get; set; }
        /// <summary>
        /// A new trace has Guid.Empty here until an id is assigned.
        /// </summary>
        public Guid UserTraceId { get; set; }
        /// <summary>
        /// Both are plain DateTime values, so an unset one reads as DateTime.MinValue, whereas
        /// UpdateDate below is nullable and reads as null.
        /// </summary>
        public DateTime TraceDate { get; set; }
        public DateTime CreationDate { get; set; }
        public string Brandreference { get; set; }
        /// <summary>
        /// A string that shares its name with the TraceType enum but holds text.
        /// </summary>
        public string TraceType { get; set; }
        public string TraceData { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string PCName { get; set; }
        public string DomainName { get; set; }
        /// <summary>
        /// TraceStatus is a plain int, and IsTraceToSend starts false on a new trace.
        /// </summary>
        public int TraceStatus { get; set; }
        public bool IsTraceToSend { get; set; }
        public string BaSiCsVersion { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string ProjectReference { get; set; }
        public int? ProjectApplication { get; set; }
        public string ProjectInstallationCountry { get; set; }
        public string ProjectCustomerReference { get; set; }
        public string EndUserName { get; set; }
        public string OpportunityID { get; set; }
        public int? EndUserMarket { get; set; }
        public int? EndUserBusiness { get; set; }
        public int? ExtractionStatus { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateUser { get; set; }
    }
}
