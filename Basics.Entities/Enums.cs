/*
 * Named value sets used by the entities and the rest of the program. Members without an explicit
 * number take 0, 1, 2 and so on in declaration order, so inserting or reordering a member shifts
 * every later number, which matters wherever a value is kept as its number. PriceList pins its
 * numbers, and PriceTarget is a flag set whose values combine.
 */
using System;

namespace Basics.Entities
{
    public enum Brand { Basics }

    public enum LicenceType { Evaluation, Full, Expired, Invalid, Local }

    public enum LicenceStatus { Created, Giving, OffLine, Expired }

    public enum RequestSource { Online, Offline }

    public enum ActivationOperation { RequestActivation, RequestAccountCreation, CheckLicence, Renew }

    public enum TraceType { Sizing, PartList, Licence }

    public enum SystemType { Starting, IEEE, Photovoltaic, PhotovoltaicE, Block, TCOAnalyser, SingleStand, BatterySystem, BatteryRoom, ART }

    public enum LayoutType { Row, Step, MultiTierCell, TwinMultitiersExhaustCenter }

    public enum LayoutDirectionType { Horizontal, Vertical }

    public enum BatterySupport { None, Stand, FullEnclosure }

    public enum EndLugPositions { DoubleEndLugLeft, DoubleEndLugRight, EndLugLeft, EndLugRight }

    public enum Placement { Wall, Center }

    /// <summary>
    /// ModuleBasicsHelper.ParseEnum reads this enum by name and ignores case, so tco gives Tco,
    /// while an unknown name throws.
    /// </summary>
    public enum ModuleBasicsEnum { IEEE, Tco }

    public enum PriceList { None = 0, Lowest = 1, Highest = 2 }

    /// <summary>
    /// Powers of two let values combine: Accessory | Stant is 5, and None is the empty set.
    /// </summary>
    [Flags]
    public enum PriceTarget { None = 0, Accessory = 1, EquippedElements = 2, Stant = 4 }

    public enum DischargeType { EndingTime, Uniform, Fixed, VariableT, VariableI, PCon, Ups, PhotovoltaicE }

    public enum IEEEChargeMethod { Floating, Boost }

    public enum StartingChargeMethod { Floating, Boost }

    public enum DropinCable { None, C2Meters, Specific }

    public enum BooleanEnum { No, Yes }

    public enum StateOfCharge { DryCharged, FreshWet, RefreshedWet }

    public enum PartListRowType { DeliveryBatteries, ForwardAsAccountSold, AccessorySection, TestsSection }

    /// <summary>
    /// String (4) and STRING (6) differ only in case, so a case-insensitive parse cannot tell them
    /// apart.
    /// </summary>
    public enum TerminalConnectionType { Cable, HoleByHole, CoverKit, FlexibleCable, String, LUG, STRING, TPCOVERKIT }
}
