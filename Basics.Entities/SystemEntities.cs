/*
 * Plain data classes for sizing cases, with no logic of their own. A Project holds a list of
 * SystemData, each system holds a collection of Configurations, and a configuration can carry a
 * PartList of rows, accessories and tests. Subclasses of SystemData add the inputs of one kind of
 * sizing: IEEE with load profiles, photovoltaic on top of IEEE, and engine starting, while the
 * layout and TCO kinds add no fields. Collections that start empty are created with their object;
 * the others stay null until a caller assigns them. Nullable numbers let an unset input be told
 * apart from zero.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Arcade.ObjectModel;

namespace Basics.Entities
{
    // Sizing cases, their configurations and load profiles.

    public class Project : EntityBase
    {
        public string ProjectIdentifier { get; set; }
        public string ProjectName { get; set; }
        public string ProjectReference { get; set; }
        public string CustomerName { get; set; }
        public string EndUserName { get; set; }
        public string OpportunityID { get; set; }
        public CRMApplication ProjectApplication { get; set; }
        public Country ProjectInstallationCountry { get; set; }
        public CRMMarket EndUserMarket { get; set; }
        public CRMSegment ProjectSegment { get; set; }
        /// <summary>
        /// Created empty with the project, so systems can be added and enumerated without a null
        /// check. Program builds a Project with only ProjectReference set and passes it to the
        /// export, so the other fields can be null there.
        /// </summary>
        public List<SystemData> Systems { get; set; } = new List<SystemData>();
    }

    /// <summary>
    /// Common part of every sizing case. SystemType is not fixed by the subclass, so whoever
    /// creates the case has to set it, as Program does for SystemStarting.
    /// </summary>
    public class SystemData : EntityBase
    {
        public SystemType SystemType { get; set; }
        /// <summary>
        /// The collection type comes from Arcade.ObjectModel. It starts empty, so a new case has a
        /// collection to add configurations to rather than null.
        /// </summary>
        public EntityCollection<Configuration> Configurations { get; set; } = new EntityCollection<Configuration>();
        /// <summary>
        /// The sort column and its direction are kept as free strings, and nothing here checks
        /// their values.
        /// </summary>
        public string SortedColumn { get; set; }
        public string SortedDirection { get; set; }
    }

    /// <summary>
    /// SystemLayout and SystemTco add no fields: they share the SystemData shape and differ only by
    /// their type, which code can test with is or a type switch.
    /// </summary>
    public class SystemLayout : SystemData
    {
    }

    public class SystemTco : SystemData
    {
    }

    public class SystemIEEE : SystemData
    {
        /// <summary>
        /// Nullable, so null means no discharge type chosen. Non-nullable enums such as SystemType
        /// default to their zero member instead.
        /// </summary>
        public DischargeType? DischargeType { get; set; }
        public string DischargeTypeReference { get; set; }
        public bool DischargeTypeVNominalEnabled { get; set; }
        /// <summary>
        /// The voltage limits exist twice, as absolute values and as Pc values, and each pair has
        /// its own flag below. The two flags are independent booleans, so nothing here stops both
        /// or neither from being set.
        /// </summary>
        public double? MinimumSystemVoltage { get; set; }
        public double? MaximumSystemVoltage { get; set; }
        public double? MinimumSystemVoltagePc { get; set; }
        public double? MaximumSystemVoltagePc { get; set; }
        public double? NominalSystemVoltage { get; set; }
        public bool SystemVoltageEnabled { get; set; }
        public bool SystemVoltagePcEnabled { get; set; }
        public double? NominalTemperature { get; set; }
        public double? MinimalTemperature { get; set; }
        public double? MaximalTemperature { get; set; }
        public double? StateOfChargeRate { get; set; }
        public double? DesignMargin { get; set; }
        public double? AgingFactor { get; set; }
        public bool TemperatureCompensation { get; set; }
        public bool Automatic { get; set; }
        public IEEEChargeMethod? ChargeMethod { get; set; }
        public bool IsKvaDisplayed { get; set; }
        public bool IsWithoutFullChargeVisible { get; set; }
        /// <summary>
        /// Unlike LoadProfiles below, CellRanges starts null. An ObservableCollection raises change
        /// events when items are added or removed, for any listener bound to it.
        /// </summary>
        public ObservableCollection<CellRange> CellRanges { get; set; }
        /// <summary>
        /// Each IEEE case starts with an empty list. The sequence is carried by LoadProfileOrder on
        /// each item, and nothing here sorts the list by it.
        /// </summary>
        public List<LoadProfile> LoadProfiles { get; set; } = new List<LoadProfile>();
    }

    /// <summary>
    /// Derives from SystemIEEE, so a photovoltaic case also carries all the IEEE voltages,
    /// temperatures, cell ranges and load profiles, plus the fields below.
    /// </summary>
    public class SystemPhoto : SystemIEEE
    {
        public double? LoadExtensionInFuture { get; set; }
        public double? PhotovoltaicAgingFactor { get; set; }
        public double? PhotovoltaicDesignFactor { get; set; }
        public string PhotovoltaicNominalVoltageValue { get; set; }
        public double? MinimumLoadVoltagePc { get; set; }
        public double? MaximumLoadVoltagePc { get; set; }
        public double? MinimumLoadVoltage { get; set; }
        public double? MaximumLoadVoltage { get; set; }
        public double? CriticalMonthDailyDuration { get; set; }
        public double? CriticalMonthTimeChargingFully { get; set; }
        public double? CriticalMonthBatteryRechargeEfficiency { get; set; }
        /// <summary>
        /// TemperatureValue sits among the critical-month fields and Tem_TemperatureValue among the
        /// typical-month ones. They are separate objects, and either may be null.
        /// </summary>
        public Temperature TemperatureValue { get; set; }
        public double? TypicalMonthDailyDuration { get; set; }
        public double? TypicalMonthTimeChargingFullyD { get; set; }
        public double? TypicalMonthBatteryRechargeEfficiency { get; set; }
        public Temperature Tem_TemperatureValue { get; set; }
        public BooleanEnum IsAgingFactor { get; set; }
        public double? DodDearatingFactor { get; set; }
        public double? InverterEfficiency { get; set; }
        public double? DCDCConverterEfficiency { get; set; }
        public bool UseDoDFactor { get; set; }
    }

    /// <summary>
    /// Engine starting case. Program creates one, sets SystemType itself, and fills the rest
    /// through SystemServices calls.
    /// </summary>
    public class SystemStarting : SystemData
    {
        public bool Initialized { get; set; }
        public bool Forced { get; set; }
        /// <summary>
        /// Program reads Manufacturer, MotorModel, SizingStandard and OilType right after the
        /// service calls without null checks, so they must be set by then or its output lines
        /// throw.
        /// </summary>
        public Manufacturer Manufacturer { get; set; }
        public MotorModel MotorModel { get; set; }
        public MotorType MotorType { get; set; }
        public SizingStandard SizingStandard { get; set; }
        public EngineDisplacementUnit DisplacementUnit { get; set; }
        public double? Displacement { get; set; }
        public double? StartingPower { get; set; }
        public double? DisplacementStartingPower { get; set; }
        public StarterMotorVoltage StarterMotorVoltage { get; set; }
        public StarterMotorsNumber StarterMotorsNumber { get; set; }
        public double? StarterMotorEfficiency { get; set; }
        /// <summary>
        /// BaseCrankingCurrent exists both here and on MotorModel, and Program prints both values:
        /// the model's and the case's.
        /// </summary>
        public int? BaseCrankingCurrent { get; set; }
        public StartingChargeMethod? StartingChargeMethod { get; set; }
        public OilType OilType { get; set; }
        public double? OilTemperature { get; set; }
        public double? OilTemperatureMin { get; set; }
        public double? OilTemperatureMax { get; set; }
        public double? BatteryTemperature { get; set; }
        public double? TotalCrankingTime { get; set; }
        public double? BatteryStateOfCharge { get; set; }
        /// <summary>
        /// NumberOfCells is nullable, and Program falls back to 0 with ?? when it builds the part
        /// list. NbCellsList and NbNominalSystemVoltageList start null.
        /// </summary>
        public int? NumberOfCells { get; set; }
        public List<int> NbCellsList { get; set; }
        public double? NominalSystemVoltagePc { get; set; }
        public List<double> NbNominalSystemVoltageList { get; set; }
        public double? ContinuousLoadBeforeStarting { get; set; }
        public DropinCable DropinCable { get; set; }
        public bool With2MetersCables { get; set; }
        public bool WithTwoMetersCable { get; set; }
        public bool WithSpecificCable { get; set; }
        public double? CableLength { get; set; }
        public double? CableArea { get; set; }
        public double? VoltageDropCoefficient { get; set; }
        public double? MinimumCellVoltageNoCable { get; set; }
        public double? MinimumCellVoltageEdition { get; set; }
        public double? MinimumDropCellVoltage { get; set; }
        public double? MinimumCellVoltage { get; set; }
    }

    public class LoadProfile : EntityBase
    {
        public int LoadProfileOrder { get; set; }
        public bool IsNew { get; set; }
        public bool IsPasted { get; set; }
        public bool IsIEEE { get; set; }
        public bool IsPHOTO_E { get; set; }
        /// <summary>
        /// These two flags are separate booleans kept next to the nullable KVA, CosPhi and
        /// efficiency values, so an unset value is not read as zero.
        /// </summary>
        public bool IsUpsKVAEfficiencyCosPhiEnabled { get; set; }
        public bool IsUpsPowerEnabled { get; set; }
        public double? KVA { get; set; }
        public double? CosPhi { get; set; }
        public double? UPSSizingStandardEfficiency { get; set; }
        public double? LoadProfileCurrent { get; set; }
        public double? LoadProfilePower { get; set; }
        public double? LoadProfileDailyEnergyNeed { get; set; }
    }

    public class Configuration : EntityBase
    {
        /// <summary>
        /// Element and CellRange are separate references, and nothing here checks that the element
        /// belongs to the range. The link between them is the RangePartNumber that both carry in
        /// the reference data.
        /// </summary>
        public Element Element { get; set; }
        public CellRange CellRange { get; set; }
        public int CellsNumber { get; set; }
        public StandModel StandModel { get; set; }
        public BatterySupport SupportType { get; set; }
        public WiringPrinciple WiringPrinciple { get; set; }
        public Connector WorkingConnector { get; set; }
        /// <summary>
        /// Three connection slots share the CellCellVariant type and are told apart only by the
        /// property used.
        /// </summary>
        public CellCellVariant TerminalConnection { get; set; }
        public CellCellVariant StringConnection { get; set; }
        public CellCellVariant ConnectorBetweenRow { get; set; }
        public LayoutType LayoutType { get; set; }
        /// <summary>
        /// Starts null here, unlike the lists inside PartList itself.
        /// </summary>
        public PartList PartList { get; set; }
        public bool HasWarning { get; set; }
        public bool Floating { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// Prices are double while Ratio is decimal, so arithmetic mixing them needs an explicit
        /// conversion.
        /// </summary>
        public double CellsPrice { get; set; }
        public double StandPriceIncludingCell { get; set; }
        public decimal Ratio { get; set; }
        public bool IsRatioVisible { get; set; }
        /// <summary>
        /// These are separate copies held on each configuration, not references to the owning
        /// Project, so a change to one is not seen by the other.
        /// </summary>
        public string ProjectName { get; set; }
        public string ProjectReference { get; set; }
        public string Customer { get; set; }
        public bool IsServiceModuleConfig { get; set; }
        public bool IsServiceModuleConfigEnabled { get; set; }
        public bool IsServiceModuleEnabled { get; set; }
    }

    /// <summary>
    /// Repeats several inputs of SystemIEEE on each configuration. Its LoadProfiles list starts
    /// null, unlike the list on SystemIEEE.
    /// </summary>
    public class ConfigurationIEEE : Configuration
    {
        public double? NominalSystemVoltage { get; set; }
        public double? NominalTemperature { get; set; }
        public double? MinimalTemperature { get; set; }
        public double? MaximalTemperature { get; set; }
        public double? DesignMargin { get; set; }
        public double? AgingFactor { get; set; }
        public string DischargeTypeReference { get; set; }
        public DischargeType? DischargeType { get; set; }
        public IEEEChargeMethod? ChargeMethod { get; set; }
        public double? StateOfChargeRate { get; set; }
        public double? BatteryToppingUp { get; set; }
        public double? IEEEUPSToppingUpInterval { get; set; }
        public bool Automatic { get; set; }
        public bool TemperatureCompensation { get; set; }
        public List<LoadProfile> LoadProfiles { get; set; }
    }

    /// <summary>
    /// ConfigurationPhotovoltaic and ConfigurationStarting add no fields; they mark the kind of
    /// configuration by type only.
    /// </summary>
    public class ConfigurationPhotovoltaic : Configuration
    {
    }

    public class ConfigurationStarting : Configuration
    {
    }

    /// <summary>
    /// Six independent booleans. Nothing here ties IsFloating to CellRangeHasFloating, or
    /// IsFullyCharged to CellRangeHasFullyCharged.
    /// </summary>
    public class PerformanceCurveModule : EntityBase
    {
        public CellRange CellRange { get; set; }
        public bool IsFloatingEnabled { get; set; }
        public bool IsFloating { get; set; }
        public bool IsFullyCharged { get; set; }
        public bool CellRangeHasFloating { get; set; }
        public bool CellRangeHasFullyCharged { get; set; }
    }

    /// <summary>
    /// A plain pair of strings that, like ComboBind and LinkDocument, does not derive from
    /// EntityBase.
    /// </summary>
    public class TcoStandardReference
    {
        public string TcoStandardOperationReference { get; set; }
        public string StandardReference { get; set; }
    }

    /// <summary>One choice of a connection option list.</summary>
    public class ComboBind
    {
        /// <summary>
        /// Value is an int while the part numbers and designation are strings. Accessory is a
        /// reference that stays null unless assigned.
        /// </summary>
        public int Value { get; set; }
        public string Text { get; set; }
        public string Data { get; set; }
        public string PartNumber { get; set; }
        public string SecondPartNumber { get; set; }
        public string Designation { get; set; }
        public Accessory Accessory { get; set; }
    }

    /// <summary>A document link as the document service answers it in JSON.</summary>
    public class LinkDocument
    {
        public string DocumentType { get; set; }
        public string Language { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Kept as a string, not a Uri, so nothing checks the address when it is set.
        /// </summary>
        public string URL { get; set; }
    }

    public class PartList : EntityBase
    {
        /// <summary>
        /// OrderPartListID is a required int, while PartListNumber is nullable. Rows and tests
        /// carry their own PartListNumber and LineNumber, and Program sets the row's to 1.
        /// </summary>
        public int OrderPartListID { get; set; }
        public string OrderPartListReference { get; set; }
        public int? PartListNumber { get; set; }
        public string BattSysLabel { get; set; }
        public int BattSysQuantity { get; set; }
        public string ConfigurationString { get; set; }
        public int EquippedElementQuantity { get; set; }
        /// <summary>
        /// Nullable, so a part list may have no charge state. Program sets FreshWet.
        /// </summary>
        public StateOfCharge? ChargeStateReference { get; set; }
        /// <summary>
        /// All three lists start empty, so an export can enumerate them without a null check.
        /// Program replaces Details with a one-row list.
        /// </summary>
        public List<PartListRow> Details { get; set; } = new List<PartListRow>();
        public List<Accessory> PartListAccessories { get; set; } = new List<Accessory>();
        public List<PartlistTest> PartlistTest { get; set; } = new List<PartlistTest>();
    }

    public class PartListRow : EntityBase
    {
        public PartListRowType Type { get; set; }
        public int? PartListNumber { get; set; }
        public int? LineNumber { get; set; }
        public string PartNumber { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Two separate counts: Program sets only Quantity, which leaves QuantitySaisie at 0.
        /// </summary>
        public int Quantity { get; set; }
        public int QuantitySaisie { get; set; }
        public bool IsStand { get; set; }
    }

    public class PartlistTest : EntityBase
    {
        public Test Test { get; set; }
        public bool IsTestchecked { get; set; }
        /// <summary>
        /// A double here, whereas PartListRow's Quantity is an int.
        /// </summary>
        public double Quantity { get; set; }
        public int? PartListNumber { get; set; }
        public int? LineNumber { get; set; }
    }
}
