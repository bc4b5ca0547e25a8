/*
 * SystemServices brings a sizing case into a consistent state while it is being edited.
 * IntializeSystem seeds defaults for each system type. The public SIZ_UR*, Set*Voltage and
 * UpsLoadProfilePower methods are called after a single field changes; they recompute the
 * dependent fields and enable flags on the same entity. For starting systems the rules form a
 * chain: SIZ_UR08 copies motor-model data, SIZ_UR09 applies the sizing standard, and SIZ_UR15 then
 * runs oil limits, cranking current, cell count and minimum cell voltage in that order, because
 * each step reads what the one before it wrote. CalculRatio sorts configurations by a property
 * named in a string and scores each against the best value, while the stand methods build a
 * Configuration through ConfigurationService from reference lists and parameters in the shared
 * RefDataContext.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Threading;
using Basics.Entities;
using Basics.Resources;
using Basics.CoreServices;
using Arcade.Cryptography;
using Arcade.Tools;
using System.Reflection;
using System.ServiceModel.Channels;
using Basics.CoreServices.SizingServices;
using Basics.CoreServices.PartlistServices;
using Arcade.ObjectModel;

namespace Basics.Customer.Business
{
    /// <summary>
    /// Holds no state beyond the injected reference data and logger; methods mutate the entity
    /// passed in, so callers see most results through that entity's properties rather than through
    /// return values.
    /// </summary>
    public class SystemServices : BaseServices
    {
        #region CONSTANTS

        #endregion

        #region Parameters

        /// <summary>
        /// ParCode keys that ConfigureVirtualStand looks up through GetParameter for image sizes;
        /// the string values must match the stored codes exactly, spelling included, or the
        /// hard-coded defaults are used instead.
        /// </summary>
        public const string par_IMAGE_WIDTH_RDLC = "IMAGE_WIDTH_RDLC";
        public const string par_IMAGE_HEIGHT_RDLC = "IMAGE_HEIGTH_RDLC";
        public const string par_IMAGE_WIDTH_WPF = "IMAGE_WIDTH_WPF";
        public const string par_IMAGE_HEIGHT_WPF = "IMAGE_HEIGTH_WPF";

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Reference data service, used only to load the connectors between rows before
        /// SetConnectorBetweenRows picks one.
        /// </summary>
        private readonly RefDataServices _refDataServices;

        /// <summary>
        /// Debug traces marking entry to and exit from the initialisation and rule methods.
        /// </summary>
        private readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(SystemServices));

        /// <summary>
        /// Brand, brand info and reference context go to BaseServices, which supplies the _brand
        /// and _refDataContext used by almost every method below.
        /// </summary>
        public SystemServices(Brand brand, BrandInfo brandInfo, RefDataContext refDataContext,RefDataServices refDataServices)
            :base(brand, brandInfo, refDataContext)
        {
            _refDataServices = refDataServices;
        }

        /// <summary>
        /// Dispatches on the SystemType value rather than the runtime class and casts with as, so
        /// SystemType must match the object's actual class or the initializer receives null. Block
        /// and TCOAnalyser only log, and types without a case leave the system untouched.
        /// </summary>
        public void IntializeSystem<T>(T system) where T : SystemData
        {
            switch (system.SystemType)
            {
                case SystemType.Starting:
                    intializeSystemStarting(system as SystemStarting);
                    break;
                case SystemType.Photovoltaic:
                case SystemType.PhotovoltaicE:
                    intializeSystemPhoto(system as SystemPhoto);
                    break;
                case SystemType.Block:
                    intializeSystemLayout(system as SystemLayout);
                    break;
                case SystemType.IEEE:
                    intializeSystemIEEE(system as SystemIEEE);
                    break;
                case SystemType.TCOAnalyser:
                    intializeSystemTco(system as SystemTco);
                    break;
            }
        }

        /// <summary>
        /// Resets an IEEE case to starting values: the voltages are left empty for the user to fill
        /// in, all three temperatures are 20, state of charge is 100, design margin and aging
        /// factor are 1, automatic selection is on and charging is floating.
        /// </summary>
        private void intializeSystemIEEE(SystemIEEE systemIEEE)
        {
            _log.Debug("Start : intializeSystemIEEE");
            // Ending-time discharge means intializeLoadProfile seeds new profiles of this case
            // with no current and with power and daily energy at 0.
            systemIEEE.DischargeType = DischargeType.EndingTime;
            systemIEEE.MinimumSystemVoltage = null;
            systemIEEE.MaximumSystemVoltage = null;
            systemIEEE.SystemVoltageEnabled = true;
            systemIEEE.SystemVoltagePcEnabled = true;
            systemIEEE.NominalSystemVoltage = null;
            systemIEEE.NominalTemperature = 20.0;
            systemIEEE.MinimalTemperature = 20.0;
            systemIEEE.MaximalTemperature = 20.0;
            systemIEEE.StateOfChargeRate = 100.0;
            systemIEEE.DesignMargin = 1.0;
            systemIEEE.AgingFactor = 1.0;
            systemIEEE.TemperatureCompensation = false;
            systemIEEE.CellRanges = new EntityCollection<CellRange>();
            // Builds a new collection from the IEEE entry of the reference dictionary, so adding
            // or removing ranges on this case leaves the shared reference list as it is; the
            // CellRange objects themselves are shared.
            systemIEEE.CellRanges = new ObservableCollection<CellRange>(_refDataContext.LstCellRange2[ModuleBasicsEnum.IEEE]);
            systemIEEE.Automatic = true;
            systemIEEE.ChargeMethod = IEEEChargeMethod.Floating;
            _log.Debug("End   : intializeSystemIEEE");
        }

        /// <summary>
        /// Creates a seeded profile and inserts it at index, which must lie between 0 and the
        /// current count; with init the existing profiles are removed first, so index must then be
        /// 0. Renumbering afterwards makes LoadProfileOrder follow list position: inserting at
        /// index 1 among three profiles gives the new one order 2 and moves the later two to 3 and
        /// 4, replacing the provisional order 4 given during seeding.
        /// </summary>
        public LoadProfile CreateLoadProfile(SystemIEEE systemIEEE, int index, bool init = false)
        {
            LoadProfile loadProfile = new LoadProfile();
            if (init)
            {
                systemIEEE.LoadProfiles.Clear();
            }
            intializeLoadProfile(systemIEEE, loadProfile);
            systemIEEE.LoadProfiles.Insert(index, loadProfile);
            orderLoadProfile(systemIEEE);
            return loadProfile;
        }

        /// <summary>
        /// Inserts an existing profile at a position and renumbers all profiles, so orders remain
        /// 1..n in list order.
        /// </summary>
        public void AddLoadProfile(SystemIEEE systemIEEE, LoadProfile newLoadProfile, int index)
        {
            systemIEEE.LoadProfiles.Insert(index, newLoadProfile);
            orderLoadProfile(systemIEEE);
        }

        /// <summary>
        /// Appends without renumbering: the order is Count + 1, read before Add, which keeps the
        /// 1..n sequence only when the existing orders already run without gaps.
        /// </summary>
        public void AddLoadProfile(SystemIEEE systemIEEE, LoadProfile newLoadProfile)
        {
            newLoadProfile.LoadProfileOrder = systemIEEE.LoadProfiles.Count + 1;
            systemIEEE.LoadProfiles.Add(newLoadProfile);
        }

        /// <summary>
        /// Writes 1-based list positions into LoadProfileOrder, so after any insert the orders are
        /// 1, 2, 3 and so on, with no gaps or duplicates.
        /// </summary>
        private void orderLoadProfile(SystemIEEE systemIEEE)
        {
            for (int i = 1; i <= systemIEEE.LoadProfiles.Count; i++)
            {
                systemIEEE.LoadProfiles[i - 1].LoadProfileOrder = i;
            }
        }

        private void intializeSystemLayout(SystemLayout systemLayout)
        {
            _log.Debug("intializeSystemLayout : Nothing to do");
        }

        private void intializeSystemTco(SystemTco systemTco)
        {
            _log.Debug("intializeSystemTco : Nothing to do");
        }

        /// <summary>
        /// Seeds a new profile's flags and values from the system's type and discharge type. The
        /// provisional order is Count + 1 because the profile has not been added to the list yet.
        /// </summary>
        private void intializeLoadProfile(SystemIEEE systemIEEE, LoadProfile loadProfile)
        {
            int loadProfileOrder = systemIEEE.LoadProfiles.Count + 1;
            loadProfile.IsNew = true;
            loadProfile.LoadProfileOrder = loadProfileOrder;
            loadProfile.KVA = null;
            DischargeType? discharge = systemIEEE.DischargeType;
            bool isIEEE;
            // IsIEEE is true for IEEE cases unless the discharge is UPS, and for Photovoltaic
            // cases unless the discharge is PhotovoltaicE; every other system type, PhotovoltaicE
            // systems included, gets false.
            if (systemIEEE.SystemType == SystemType.IEEE && discharge != DischargeType.Ups)
            {
                isIEEE = true;
            }
            else if (systemIEEE.SystemType == SystemType.Photovoltaic)
            {
                isIEEE = discharge != DischargeType.PhotovoltaicE;
            }
            else
            {
                isIEEE = false;
            }
            loadProfile.IsIEEE = isIEEE;
            discharge = systemIEEE.DischargeType;
            // True whenever the discharge type is anything other than PhotovoltaicE, including
            // when it is unset.
            loadProfile.IsPHOTO_E = (discharge != DischargeType.PhotovoltaicE);
            // Both UPS input routes start enabled; UpsLoadProfilePower disables one of them once
            // the other is filled in.
            loadProfile.IsUpsKVAEfficiencyCosPhiEnabled = true;
            loadProfile.IsUpsPowerEnabled = true;
            discharge = systemIEEE.DischargeType;
            // Each discharge type leaves exactly one of current, power and daily energy null and
            // sets the other two to 0. Current is null for EndingTime and Uniform, power for
            // Fixed, VariableT, VariableI and PCon, and daily energy for PhotovoltaicE. An unset
            // or unlisted discharge type returns with the values the new LoadProfile already had.
            if (discharge.HasValue)
            {
                switch (discharge.GetValueOrDefault())
                {
                    default:
                        return;
                    case DischargeType.EndingTime:
                    case DischargeType.Uniform:
                        loadProfile.LoadProfileCurrent = null;
                        loadProfile.LoadProfilePower = 0.0;
                        loadProfile.LoadProfileDailyEnergyNeed = 0.0;
                        return;
                    case DischargeType.Fixed:
                    case DischargeType.VariableT:
                        loadProfile.LoadProfileCurrent = 0.0;
                        loadProfile.LoadProfilePower = null;
                        loadProfile.LoadProfileDailyEnergyNeed = 0.0;
                        return;
                    case DischargeType.VariableI:
                        loadProfile.LoadProfileCurrent = 0.0;
                        loadProfile.LoadProfilePower = null;
                        loadProfile.LoadProfileDailyEnergyNeed = 0.0;
                        return;
                    case DischargeType.PCon:
                        loadProfile.LoadProfileCurrent = 0.0;
                        loadProfile.LoadProfilePower = null;
                        loadProfile.LoadProfileDailyEnergyNeed = 0.0;
                        return;
                    // PhotovoltaicE breaks out of the switch instead of returning, which makes it
                    // the only case that reaches the assignments below.
                    case DischargeType.PhotovoltaicE:
                        break;
                }
                loadProfile.LoadProfileCurrent = 0.0;
                loadProfile.LoadProfilePower = 0.0;
                loadProfile.LoadProfileDailyEnergyNeed = null;
            }
        }

        /// <summary>
        /// Keeps the two ways of entering a UPS load exclusive: a direct power value, or kVA
        /// together with cos phi and efficiency. fromLoadProfilePower tells which side the user
        /// just edited. Nothing happens unless the system displays kVA inputs.
        /// </summary>
        public void UpsLoadProfilePower(SystemIEEE currentSystem, LoadProfile profile, bool fromLoadProfilePower)
        {
            if (!currentSystem.IsKvaDisplayed)
            {
                return;
            }
            // Power was edited: if the power field is disabled the edit is ignored. A value locks
            // and clears the kVA trio, and clearing the power unlocks the trio again.
            if (fromLoadProfilePower)
            {
                if (!profile.IsUpsPowerEnabled)
                {
                    return;
                }
                if (profile.LoadProfilePower.HasValue)
                {
                    if (profile.IsUpsKVAEfficiencyCosPhiEnabled)
                    {
                        profile.IsUpsKVAEfficiencyCosPhiEnabled = false;
                    }
                    profile.KVA = null;
                    profile.CosPhi = null;
                    profile.UPSSizingStandardEfficiency = null;
                    return;
                }
                if (!profile.IsUpsKVAEfficiencyCosPhiEnabled)
                {
                    profile.IsUpsKVAEfficiencyCosPhiEnabled = true;
                }
            }
            else
            {
                // The trio was edited: power is derived and its field locked only when all three
                // values are present. Otherwise any stale power is cleared and the power field is
                // unlocked.
                if (!profile.IsUpsKVAEfficiencyCosPhiEnabled)
                {
                    return;
                }
                if (profile.KVA.HasValue)
                {
                    if (profile.CosPhi.HasValue)
                    {
                        if (profile.UPSSizingStandardEfficiency.HasValue)
                        {
                            if (profile.IsUpsPowerEnabled)
                            {
                                profile.IsUpsPowerEnabled = false;
                            }
                            // Power is derived only for a non-zero efficiency, since decimal
                            // division by zero throws. Example: 10 kVA, cos phi 0.8 and efficiency
                            // 0.9 give 10 * 0.8 / 0.9 = 8.888..., stored as 8.889.
                            if (profile.UPSSizingStandardEfficiency != 0.0)
                            {
                                // The product and the quotient are computed in decimal and
                                // converted back to double only for rounding to three places.
                                decimal kva = (decimal)profile.KVA.GetValueOrDefault();
                                decimal cosPhi = (decimal)profile.CosPhi.GetValueOrDefault();
                                decimal activePower = kva * cosPhi;
                                decimal efficiency = (decimal)profile.UPSSizingStandardEfficiency.GetValueOrDefault();
                                profile.LoadProfilePower = Math.Round((double)(activePower / efficiency), 3);
                                return;
                            }
                            // With zero efficiency the power becomes 0. A pasted profile also gets
                            // its power field unlocked again, while a typed one keeps it locked.
                            if (profile.IsPasted)
                            {
                                profile.LoadProfilePower = 0.0;
                                profile.IsUpsPowerEnabled = true;
                                return;
                            }
                            profile.LoadProfilePower = 0.0;
                            return;
                        }
                    }
                }
                if (profile.LoadProfilePower.HasValue)
                {
                    profile.LoadProfilePower = null;
                }
                if (!profile.IsUpsPowerEnabled)
                {
                    profile.IsUpsPowerEnabled = true;
                }
            }
        }

        /// <summary>
        /// Seeds a solar case. The load voltage percentages are 11.5 below and 16.2 above nominal,
        /// the same defaults that SetPhotoVoltaicVoltage restores. The critical month uses the
        /// 5-degree entry of the reference temperature list and the typical month the 25-degree
        /// entry; most other factors start at 1 or 0.
        /// </summary>
        private void intializeSystemPhoto(SystemPhoto systemPhoto)
        {
            _log.Debug("Start : intializeSystemPhoto");
            systemPhoto.LoadExtensionInFuture = 0.0;
            systemPhoto.PhotovoltaicAgingFactor = 0.0;
            systemPhoto.PhotovoltaicDesignFactor = 0.0;
            systemPhoto.MinimumLoadVoltagePc = 11.5;
            systemPhoto.MaximumLoadVoltagePc = 16.2;
            systemPhoto.CriticalMonthDailyDuration = 6;
            systemPhoto.TemperatureValue = _refDataContext.LstTemperatures.Where((Temperature t) => t.TemperatureValue == 5).FirstOrDefault();
            systemPhoto.CriticalMonthTimeChargingFully = 90;
            systemPhoto.TypicalMonthDailyDuration = 10;
            systemPhoto.Tem_TemperatureValue = _refDataContext.LstTemperatures.Where((Temperature t) => t.TemperatureValue == 25).FirstOrDefault();
            systemPhoto.TypicalMonthTimeChargingFullyD = 30;
            // Each month's recharge efficiency is 100 divided by the overcharge factor listed for
            // that month's temperature, rounded to two places; a factor of 1.1 gives 90.91. When
            // no overcharge row matches, the efficiency keeps its previous value.
            OverCharge typicalMonthOverCharge = _refDataContext.LstOverCharges.FirstOrDefault((OverCharge c) => c.Temp == systemPhoto.Tem_TemperatureValue.TemperatureValue);
            if (typicalMonthOverCharge != null)
            {
                systemPhoto.TypicalMonthBatteryRechargeEfficiency = Math.Round(100.0 / typicalMonthOverCharge.KOvrCh, 2);
            }
            OverCharge criticalMonthOverCharge = _refDataContext.LstOverCharges.FirstOrDefault((OverCharge c) => c.Temp == systemPhoto.TemperatureValue.TemperatureValue);
            if (criticalMonthOverCharge != null)
            {
                systemPhoto.CriticalMonthBatteryRechargeEfficiency = Math.Round(100.0 / criticalMonthOverCharge.KOvrCh, 2);
            }
            // Uniform discharge makes new solar load profiles start with no current and with power
            // and daily energy at 0.
            systemPhoto.DischargeType = DischargeType.Uniform;
            systemPhoto.MinimumSystemVoltage = null;
            systemPhoto.MaximumSystemVoltage = null;
            systemPhoto.SystemVoltageEnabled = true;
            systemPhoto.SystemVoltagePcEnabled = true;
            systemPhoto.NominalSystemVoltage = null;
            systemPhoto.NominalTemperature = 20.0;
            systemPhoto.MinimalTemperature = 20.0;
            systemPhoto.MaximalTemperature = 20.0;
            systemPhoto.DesignMargin = 1.0;
            systemPhoto.AgingFactor = 1.0;
            // State of charge starts empty here, unlike the IEEE default of 100.
            systemPhoto.StateOfChargeRate = null;
            systemPhoto.IsAgingFactor = BooleanEnum.No;
            systemPhoto.DodDearatingFactor = 1.0;
            systemPhoto.InverterEfficiency = 1.0;
            systemPhoto.DCDCConverterEfficiency = 1.0;
            systemPhoto.UseDoDFactor = false;
            systemPhoto.CellRanges = new EntityCollection<CellRange>();
            // A fresh collection of the photovoltaic cell ranges, so changes to this case's list
            // leave the reference list as it is.
            systemPhoto.CellRanges = new ObservableCollection<CellRange>((from cr in _refDataContext.LstCellRangePhoto
                                                                          select cr).ToList());
            systemPhoto.Automatic = true;
            _log.Debug("End   : intializeSystemIEEE");
            _log.Debug("End   : intializeSystemPhoto");
        }

        /// <summary>
        /// Takes the first manufacturer, that manufacturer's first motor model and the first sizing
        /// standard, so all three reference lists must be non-empty. SIZ_UR08 must run before
        /// SIZ_UR09, because the standard may take its cell count from the motor voltage that
        /// SIZ_UR08 sets. SIZ_UR09 already ends by calling SIZ_UR15, so here the derived values are
        /// computed twice in a row.
        /// </summary>
        private void intializeSystemStarting(SystemStarting system)
        {
            _log.Debug("Start : IntializeSystemStarting");
            system.Manufacturer = _refDataContext.LstManufacturers[0];
            system.MotorModel = _refDataContext.LstManufacturers[0].MotorModels[0];
            system.StarterMotorEfficiency = 60.0;
            system.SizingStandard = _refDataContext.LstSizingStandards[0];
            FillNominalVoltagePcList(system);
            system.With2MetersCables = true;
            SIZ_UR08(system);
            SIZ_UR09(system);
            SIZ_UR15(system);
            _log.Debug("End   : IntializeSystemStarting");
        }

        /// <summary>
        /// Offers the percentages 70 to 85 inclusive, sixteen whole numbers, as choices for the
        /// nominal system voltage percentage that SIZ_UR11 uses.
        /// </summary>
        public void FillNominalVoltagePcList(SystemStarting systemStarting)
        {
            systemStarting.NbNominalSystemVoltageList = new List<double>();
            for (int i = 70; i <= 85; i++)
            {
                systemStarting.NbNominalSystemVoltageList.Add(i);
            }
        }

        /// <summary>
        /// After a manufacturer change, selects its first motor model; when it has no models, the
        /// previous model stays in place.
        /// </summary>
        public void SIZ_UR07(SystemStarting systemStarting)
        {
            _log.Debug("SIZ_UR07");
            if (systemStarting.Manufacturer.MotorModels.Count > 0)
            {
                systemStarting.MotorModel = systemStarting.Manufacturer.MotorModels[0];
            }
        }

        /// <summary>
        /// Copies the selected motor model into the case. Initialized is false while the copy runs,
        /// so any SIZ_UR15 call made before this method finishes does nothing; it becomes true once
        /// the copy is complete.
        /// </summary>
        public void SIZ_UR08(SystemStarting systemStarting)
        {
            _log.Debug("SIZ_UR08");
            systemStarting.Initialized = false;
            // A model without a motor type falls back to the reference motor type whose reference
            // is "0".
            if (systemStarting.MotorModel.MotorType == null)
            {
                systemStarting.MotorType = _refDataContext.LstMotorTypes.FirstOrDefault((MotorType m) => m.MotorTypeReference == "0");
            }
            else
            {
                // Otherwise the motor type is matched by reference, so a reference missing from
                // the list leaves MotorType null.
                systemStarting.MotorType = _refDataContext.LstMotorTypes.FirstOrDefault((MotorType m) => m.MotorTypeReference == systemStarting.MotorModel.MotorType.MotorTypeReference);
            }
            systemStarting.DisplacementUnit = _refDataContext.LstEngineDisplacementUnits.FirstOrDefault((EngineDisplacementUnit edu) => edu.EngineDisplacementUnitReference == systemStarting.MotorModel.DisplacementUnit);
            // The model keeps one text value in Displacement. Unit reference "1" sends it to
            // StartingPower and any other unit to Displacement, parsed by getDoubleValue, so
            // unreadable text becomes 0.
            if (systemStarting.DisplacementUnit != null && systemStarting.DisplacementUnit.EngineDisplacementUnitReference == "1")
            {
                systemStarting.StartingPower = getDoubleValue(systemStarting.MotorModel.Displacement);
            }
            else
            {
                systemStarting.Displacement = getDoubleValue(systemStarting.MotorModel.Displacement);
            }
            systemStarting.StarterMotorVoltage = _refDataContext.LstStarterMotorVoltages.FirstOrDefault((StarterMotorVoltage smv) => smv.StarterMotorVoltageDesignation == systemStarting.MotorModel.Voltage);
            // Forced records whether the model supplied a base cranking current that parses as an
            // integer; while it is true, SIZ_UR12 keeps that current instead of estimating one.
            systemStarting.BaseCrankingCurrent = getNullableIntegerValue(systemStarting.MotorModel.BaseCurrent);
            systemStarting.StarterMotorsNumber = _refDataContext.LstStarterMotorsNumbers.FirstOrDefault((StarterMotorsNumber smn) => smn.StarterMotorsNumberReference == systemStarting.MotorModel.Number);
            if (systemStarting.BaseCrankingCurrent.HasValue)
            {
                systemStarting.Forced = true;
            }
            else
            {
                systemStarting.Forced = false;
            }
            systemStarting.Initialized = true;
        }

        /// <summary>
        /// Applies the selected sizing standard's defaults to the case and then recomputes the
        /// derived values through SIZ_UR15; without a standard, only the recomputation runs.
        /// </summary>
        public void SIZ_UR09(SystemStarting systemStarting)
        {
            _log.Debug("SIZ_UR09");
            if (systemStarting.SizingStandard != null)
            {
                // Converts the standard's charge method to the case's enum by name, ignoring case;
                // a name with no matching member throws.
                systemStarting.StartingChargeMethod = (StartingChargeMethod)Enum.Parse(typeof(StartingChargeMethod), systemStarting.SizingStandard.StartingChargeMethod.ToString(), ignoreCase: true);
                systemStarting.OilTemperature = systemStarting.SizingStandard.SizingStandardOilTemperature;
                // Oil type references are mapped before the lookup, and an unmapped one falls back
                // to SAE 30. If the resulting reference is not in the oil list, OilType becomes
                // null and SIZ_UR10 keeps the previous oil limits.
                string oilTypeReferenceString = OldOilTypeReferenceMapper.Get(systemStarting.SizingStandard.OilTypeReference);
                if (oilTypeReferenceString == null)
                {
                    oilTypeReferenceString = "SAE 30";
                }
                systemStarting.OilType = _refDataContext.LstOilTypesNames.FirstOrDefault(o => o.OilTypeReference == oilTypeReferenceString);
                // Math.Truncate drops the fraction toward zero, so 25.7 becomes 25 and -17.8
                // becomes -17.
                systemStarting.BatteryTemperature = Math.Truncate(systemStarting.SizingStandard.SizingStandardBatteryTemperature);
                systemStarting.TotalCrankingTime = systemStarting.SizingStandard.CrankTime;
                systemStarting.StarterMotorEfficiency = systemStarting.SizingStandard.SizingStandardEfficiency;
                systemStarting.BatteryStateOfCharge = systemStarting.SizingStandard.Charge;
                // Takes the cell count from the starter motor voltage set by SIZ_UR08 when the
                // standard asks for it, and from the standard otherwise; SIZ_UR13 may replace it
                // afterwards.
                if (systemStarting.SizingStandard.UseMotorVoltageCellsNumber)
                {
                    systemStarting.NumberOfCells = systemStarting.StarterMotorVoltage.SizingStandardCellNumber;
                }
                else
                {
                    systemStarting.NumberOfCells = (int)systemStarting.SizingStandard.SizingStandardCellNumber;
                }
                systemStarting.NominalSystemVoltagePc = systemStarting.SizingStandard.NominalSystemVoltagePc;
                systemStarting.ContinuousLoadBeforeStarting = systemStarting.SizingStandard.ContinousLoadBeforeStarting;
                // The standard also sets the number of starter motors, overriding the value
                // SIZ_UR08 copied from the motor model.
                systemStarting.StarterMotorsNumber = _refDataContext.LstStarterMotorsNumbers.FirstOrDefault((StarterMotorsNumber s) => s.StarterMotorsNumberReference == systemStarting.SizingStandard.StarterMotorsNumber.StarterMotorsNumberReference);
            }
            SIZ_UR15(systemStarting);
        }

        /// <summary>
        /// Copies the oil type's temperature limits into the case; with no oil type the old limits
        /// stay.
        /// </summary>
        public void SIZ_UR10(SystemStarting systemStarting)
        {
            _log.Debug("SIZ_UR10");
            OilType oilType = systemStarting.OilType;
            if (oilType != null)
            {
                systemStarting.OilTemperatureMin = oilType.OilTypeMinTemprature;
                systemStarting.OilTemperatureMax = oilType.OilTypeMaxTemprature;
            }
        }

        /// <summary>
        /// Computes the minimum cell voltage as starter voltage / cell count *
        /// NominalSystemVoltagePc / 100, plus a cable drop share. Example: 24 V with 20 cells at 75
        /// gives 24 / 20 * 75 / 100 = 0.9, and a two-metre cable adds 0.6 / 20 = 0.03, so
        /// MinimumCellVoltage is 0.93. NumberOfCells must have a value here.
        /// </summary>
        public void SIZ_UR11(SystemStarting systemStarting)
        {
            _log.Debug("Start : SIZ_UR11");
            double starterVoltage = (systemStarting.StarterMotorVoltage == null) ? 0.0 : ((double)systemStarting.StarterMotorVoltage.StarterMotorVoltageValue);
            int cellsNumber = systemStarting.NumberOfCells.Value;
            double nominalSystemVoltagePc = systemStarting.NominalSystemVoltagePc ?? 0.0;
            double minimumCellVoltage = starterVoltage / cellsNumber * nominalSystemVoltagePc / 100.0;
            systemStarting.MinimumCellVoltageNoCable = minimumCellVoltage;
            // DropinCable selects the extra drop: a fixed two-metre value, one computed from a
            // specific cable's length and area, or none at all.
            bool withTwoMetersCable = systemStarting.DropinCable == DropinCable.C2Meters;
            if (withTwoMetersCable)
            {
                // The two-metre drop is a fixed voltage for each starter voltage, shared over the
                // cells. The switch keys on the voltage's string form, so only 12, 24 and 32 add a
                // drop.
                switch (starterVoltage.ToString())
                {
                    case "12":
                        minimumCellVoltage += 0.5 / cellsNumber;
                        systemStarting.MinimumCellVoltageEdition = 0.5 / cellsNumber;
                        break;
                    case "24":
                        minimumCellVoltage += 0.6 / cellsNumber;
                        systemStarting.MinimumCellVoltageEdition = 0.6 / cellsNumber;
                        break;
                    case "32":
                        minimumCellVoltage += 0.78 / cellsNumber;
                        systemStarting.MinimumCellVoltageEdition = 0.78 / cellsNumber;
                        break;
                }
                systemStarting.WithTwoMetersCable = withTwoMetersCable;
                systemStarting.With2MetersCables = withTwoMetersCable;
            }
            else if (systemStarting.DropinCable == DropinCable.Specific)
            {
                systemStarting.WithSpecificCable = true;
                if (systemStarting.CableLength.HasValue)
                {
                    if (systemStarting.CableArea.HasValue)
                    {
                        if (systemStarting.CableLength > 0.0)
                        {
                            if (systemStarting.CableArea > 0.0)
                            {
                                // A specific cable adds BaseCrankingCurrent *
                                // VoltageDropCoefficient * 1.72E-08 * length / (area * 0.000001),
                                // shared over the cells and rounded to two places. Example:
                                // current 600, coefficient 1, length 2, area 50 gives 600 *
                                // 3.44E-08 / 5E-05 = 0.4128; over 20 cells that is 0.0206, added
                                // as 0.02. Length and area must both be positive, and
                                // BaseCrankingCurrent must have a value.
                                double resistivity = 1.72E-08;
                                decimal crankingCurrent = (decimal)systemStarting.BaseCrankingCurrent.Value * (decimal)systemStarting.VoltageDropCoefficient;
                                decimal currentTimesResistivityLength = crankingCurrent * ((decimal)resistivity * (decimal)systemStarting.CableLength.Value);
                                double cableVoltageDrop = (double)(currentTimesResistivityLength / ((decimal)systemStarting.CableArea.Value * 0.000001m));
                                minimumCellVoltage += Math.Round(cableVoltageDrop / cellsNumber, 2);
                                systemStarting.MinimumDropCellVoltage = Math.Round(cableVoltageDrop / cellsNumber, 2);
                            }
                        }
                    }
                }
            }
            // Rounded to three places after the cable drop, which was already rounded to two.
            systemStarting.MinimumCellVoltage = Math.Round(minimumCellVoltage, 3);
        }

        /// <summary>
        /// Estimates BaseCrankingCurrent from the engine data. It writes -1 when the displacement
        /// is exactly 0 with unit 0 or 2, when the starting power is exactly 0 with unit 1, or when
        /// the starter voltage or displacement unit is missing or the voltage value is 0. This
        /// happens even when Forced is set; in every other case Forced leaves the current as it is.
        /// </summary>
        public void SIZ_UR12(SystemStarting systemStarting)
        {
            _log.Debug("SIZ_UR12");
            string voltageRangeReference = string.Empty;
            bool canCalculate = false;
            if (systemStarting.Displacement != 0.0 || systemStarting.DisplacementUnit == null || (systemStarting.DisplacementUnit.EngineDisplacementUnitReference != "0" && systemStarting.DisplacementUnit.EngineDisplacementUnitReference != "2"))
            {
                canCalculate = (systemStarting.StartingPower != 0.0 || systemStarting.DisplacementUnit == null || systemStarting.DisplacementUnit.EngineDisplacementUnitReference != "1") && (systemStarting.StarterMotorVoltage != null && systemStarting.StarterMotorVoltage.StarterMotorVoltageValue != 0m && systemStarting.DisplacementUnit != null);
            }
            if (!canCalculate)
            {
                // -1 marks a current that cannot be estimated, which is different from the null
                // this method writes when the needed input is absent.
                systemStarting.BaseCrankingCurrent = -1;
                return;
            }

            switch (systemStarting.StarterMotorVoltage.StarterMotorVoltageDesignation)
            {
                case "12":
                    voltageRangeReference = "0-1";
                    break;
                case "24":
                    voltageRangeReference = "0-2";
                    break;
                case "32":
                    voltageRangeReference = "0-3";
                    break;
            }
            if (!systemStarting.Forced)
            {
                // Unit 1 works from starting power: floor(power / voltage / 0.6 * 1000). Example:
                // power 6 at 12 V gives 6 / 12 / 0.6 * 1000 = 833.33, stored as 833; with no power
                // the result is null.
                if (systemStarting.DisplacementUnit.EngineDisplacementUnitReference == "1")
                {
                    if (systemStarting.StartingPower.HasValue)
                    {
                        systemStarting.BaseCrankingCurrent = Convert.ToInt32(Math.Floor(systemStarting.StartingPower.Value / (double)systemStarting.StarterMotorVoltage.StarterMotorVoltageValue / 0.6 * 1000.0));
                    }
                    else
                    {
                        systemStarting.BaseCrankingCurrent = null;
                    }
                }
                else
                {
                    // Units 0 and 2 use e^(0.695 * ln d + 7.397) / voltage, which equals d^0.695 *
                    // e^7.397 / voltage, rounded to the nearest integer. Example: d = 10 at 12 V
                    // gives e^8.9973, about 8081, divided by 12 is 673. Any other unit returns
                    // without changing the current.
                    if (systemStarting.Displacement.HasValue)
                    {
                        double displacement = systemStarting.Displacement.Value;
                        StartingService startingService = new StartingService(_brand, _refDataContext.LstStartingCoefficients);
                        string engineDisplacementUnitReference = systemStarting.DisplacementUnit.EngineDisplacementUnitReference;
                        if (engineDisplacementUnitReference != "0")
                        {
                            if (engineDisplacementUnitReference != "2")
                            {
                                return;
                            }
                        }
                        else
                        {
                            systemStarting.BaseCrankingCurrent = (int)Math.Round(Math.Exp(Math.Log(displacement) * 0.695 + 7.397) / (double)systemStarting.StarterMotorVoltage.StarterMotorVoltageValue);
                            return;
                        }
                        // Unit 2 first multiplies the displacement by 0.254 cubed, so 100 enters
                        // the formula as 1.6387.
                        systemStarting.BaseCrankingCurrent = (int)Math.Round(Math.Exp(Math.Log(displacement * Math.Pow(0.254, 3.0)) * 0.695 + 7.397) / (double)systemStarting.StarterMotorVoltage.StarterMotorVoltageValue);
                    }
                    else
                    {
                        systemStarting.BaseCrankingCurrent = null;
                    }
                }
            }
        }

        public void SIZ_UR12(MotorModel motorModel)
        {
            _log.Debug("SIZ_UR12");
            string voltageRangeReference = "";
            string designationVoltage = "";
            if (motorModel.Voltage == null || motorModel.Voltage == "")
            {
                designationVoltage = "12";
            }
            else
            {
                designationVoltage = motorModel.Voltage;
            }
            if ((motorModel.Displacement == "0" && motorModel.DisplacementUnit != null && (motorModel.EngineDisplacementUnit.EngineDisplacementUnitReference == "0" || motorModel.EngineDisplacementUnit.EngineDisplacementUnitReference == "2")) || (motorModel.Displacement == "0" && motorModel.DisplacementUnit != null && motorModel.EngineDisplacementUnit.EngineDisplacementUnitReference == "1"))
            {
                motorModel.BaseCrankingCurrent = -1;
                return;
            }
            switch (designationVoltage)
            {
                case "12":
                    voltageRangeReference = "0-1";
                    break;
                case "24":
                    voltageRangeReference = "0-2";
                    break;
                case "32":
                    voltageRangeReference = "0-3";
                    break;
            }
            if (motorModel.DisplacementUnit == "1")
            {
                if (motorModel.Displacement != null && motorModel.Displacement != "")
                {
                    motorModel.BaseCrankingCurrent = Convert.ToInt32(Math.Floor(Convert.ToDouble(motorModel.Displacement) / Convert.ToDouble(designationVoltage) / 0.6 * 1000.0));
                }
                else
                {
                    motorModel.BaseCrankingCurrent = null;
                }
            }
            else
            {
                if (motorModel.Displacement == null || motorModel.Displacement == "")
                {
                    return;
                }
                double displacement = Convert.ToDouble(motorModel.Displacement);
                StartingService startingService = new StartingService(_brand, _refDataContext.LstStartingCoefficients);
                string displacementUnit = motorModel.DisplacementUnit;
                if (displacementUnit != "0")
                {
                    if (displacementUnit != "2")
                    {
                        return;
                    }
                }
                else
                {
                    motorModel.BaseCrankingCurrent = (int)Math.Round(startingService.Polynom(voltageRangeReference, displacement));
                    return;
                }
                motorModel.BaseCrankingCurrent = (int)Math.Round(startingService.Polynom(voltageRangeReference, displacement * Math.Pow(0.254, 3.0)));
            }
        }

        /// <summary>
        /// Sets the allowed cell counts for the starter voltage, which must be set. Boost charging
        /// allows only the motor voltage's standard count. Otherwise 12 V offers 10 or 9, 24 V
        /// offers 20, 19 or 18, and 32 V offers 26, 25 or 24; the first entry replaces
        /// NumberOfCells only when it is exactly 0, so a null or an earlier choice is kept. Other
        /// designations leave the list as it was.
        /// </summary>
        public void SIZ_UR13(SystemStarting systemStarting)
        {
            _log.Debug("SIZ_UR13");
            StartingChargeMethod? startingChargeMethod = systemStarting.StartingChargeMethod;
            if (startingChargeMethod == StartingChargeMethod.Boost)
            {
                systemStarting.NbCellsList = new List<int>
                {
                    systemStarting.StarterMotorVoltage.SizingStandardCellNumber
                };
                systemStarting.NumberOfCells = systemStarting.StarterMotorVoltage.SizingStandardCellNumber;
            }
            else
            {
                switch (systemStarting.StarterMotorVoltage.StarterMotorVoltageDesignation)
                {
                    case "12":
                        {
                            systemStarting.NbCellsList = new List<int>
                            {
                                10,
                                9
                            };
                            if (systemStarting.NumberOfCells == 0)
                            {
                                systemStarting.NumberOfCells = 10;
                            }
                            break;
                        }
                    case "24":
                        {
                            systemStarting.NbCellsList = new List<int>
                            {
                                20,
                                19,
                                18
                            };
                            if (systemStarting.NumberOfCells == 0)
                            {
                                systemStarting.NumberOfCells = 20;
                            }
                            break;
                        }
                    case "32":
                        {
                            systemStarting.NbCellsList = new List<int>
                            {
                                26,
                                25,
                                24
                            };
                            if (systemStarting.NumberOfCells == 0)
                            {
                                systemStarting.NumberOfCells = 26;
                            }
                            break;
                        }
                }
            }
            startingChargeMethod = systemStarting.StartingChargeMethod;
            // Boost forces the state of charge to 75, overriding the value SIZ_UR09 took from the
            // standard.
            if (startingChargeMethod == StartingChargeMethod.Boost)
            {
                systemStarting.BatteryStateOfCharge = 75.0;
            }
        }

        /// <summary>
        /// Reacts to a change of displacement unit; oldDisplacementUnitValue is the unit before the
        /// change. Switching to unit 1 clears DisplacementStartingPower and, unless Forced is set,
        /// BaseCrankingCurrent. Leaving unit 1 clears the same two values. Between units 0 and 2
        /// the displacement is converted, to litres with two decimals or to cubic inches with
        /// three, so 100 cubic inches becomes about 1.64. With no displacement, only a switch to
        /// unit 1 has any effect.
        /// </summary>
        public void SIZ_UR14(SystemStarting systemStarting, object oldDisplacementUnitValue)
        {
            _log.Debug("SIZ_UR14");
            if (systemStarting.DisplacementUnit == null)
            {
                return;
            }
            string engineDisplacementUnitReference = systemStarting.DisplacementUnit.EngineDisplacementUnitReference;
            if (engineDisplacementUnitReference == "1")
            {
                systemStarting.DisplacementStartingPower = null;
                if (!systemStarting.Forced)
                {
                    systemStarting.BaseCrankingCurrent = null;
                }
                return;
            }
            if (!systemStarting.Displacement.HasValue)
            {
                return;
            }
            double displacement = systemStarting.Displacement.Value;
            // The previous unit arrives untyped; anything other than an EngineDisplacementUnit
            // counts as no previous unit, so no conversion takes place.
            EngineDisplacementUnit oldDisplacementUnit = oldDisplacementUnitValue as EngineDisplacementUnit;
            string oldEditValue = null;
            if (oldDisplacementUnit != null)
            {
                oldEditValue = oldDisplacementUnit.EngineDisplacementUnitReference;
            }
            if (engineDisplacementUnitReference == "0")
            {
                if (oldEditValue == "1")
                {
                    systemStarting.DisplacementStartingPower = null;
                    if (!systemStarting.Forced)
                    {
                        systemStarting.BaseCrankingCurrent = null;
                    }
                }
                else if (oldEditValue == "2")
                {
                    systemStarting.Displacement = Math.Round(MetricConvertHelper.Instance.ConvertVolume(displacement, UnitVolume.CubicInch, UnitVolume.Litre), 2);
                }
            }
            else if (engineDisplacementUnitReference == "2")
            {
                if (oldEditValue == "1")
                {
                    systemStarting.DisplacementStartingPower = null;
                    if (!systemStarting.Forced)
                    {
                        systemStarting.BaseCrankingCurrent = null;
                    }
                }
                else if (oldEditValue == "0")
                {
                    systemStarting.Displacement = Math.Round(MetricConvertHelper.Instance.ConvertVolume(displacement, UnitVolume.Litre, UnitVolume.CubicInch), 3);
                }
            }
        }

        /// <summary>
        /// MotorModel overload. The old unit is compared through ToString, and the displacement
        /// text must parse after '.' is replaced with the UI culture's decimal separator, or
        /// nothing changes. Switching to 1 clears displacement and base current, leaving 1 clears
        /// displacement, and between 0 and 2 the value is converted and stored back as text.
        /// </summary>
        public void SIZ_UR14(MotorModel motorModel, object oldDisplacementUnitValue)
        {
            _log.Debug("SIZ_UR14");
            if (motorModel.Displacement == null)
            {
                return;
            }
            if (motorModel.DisplacementUnit == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(motorModel.Displacement))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(motorModel.Displacement))
            {
                return;
            }
            if (!double.TryParse(motorModel.Displacement.Replace(".", Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator), out var displacement))
            {
                return;
            }
            switch (motorModel.DisplacementUnit)
            {
                case "0":
                    {
                        string oldDisplacementUnit = null;
                        if (oldDisplacementUnitValue != null)
                        {
                            oldDisplacementUnit = oldDisplacementUnitValue.ToString();
                        }
                        switch (oldDisplacementUnit)
                        {
                            case "1":
                                motorModel.Displacement = null;
                                break;
                            case "2":
                                motorModel.Displacement = Math.Round(MetricConvertHelper.Instance.ConvertVolume(displacement, UnitVolume.CubicInch, UnitVolume.Litre), 2).ToString();
                                break;
                        }
                        break;
                    }
                case "2":
                    {
                        string oldDisplacementUnit = null;
                        if (oldDisplacementUnitValue != null)
                        {
                            oldDisplacementUnit = oldDisplacementUnitValue.ToString();
                        }
                        switch (oldDisplacementUnit)
                        {
                            case "1":
                                motorModel.Displacement = null;
                                break;
                            case "0":
                                motorModel.Displacement = Math.Round(MetricConvertHelper.Instance.ConvertVolume(displacement, UnitVolume.Litre, UnitVolume.CubicInch), 3).ToString();
                                break;
                        }
                        break;
                    }
                case "1":
                    motorModel.Displacement = null;
                    motorModel.BaseCurrent = null;
                    break;
            }
        }

        /// <summary>
        /// Runs the derived starting rules in dependency order: oil limits, cranking current, cell
        /// list, then minimum cell voltage, which reads both the cell count and the cranking
        /// current set just before it. Does nothing until SIZ_UR08 has finished for this case.
        /// </summary>
        public void SIZ_UR15(SystemStarting systemStarting)
        {
            if (!systemStarting.Initialized)
            {
                return;
            }
            _log.Debug("SIZ_UR15");
            SIZ_UR10(systemStarting);
            SIZ_UR12(systemStarting);
            SIZ_UR13(systemStarting);
            SIZ_UR11(systemStarting);
        }

        /// <summary>
        /// Keeps an IEEE case's absolute and percentage voltage limits consistent. voltageProperty
        /// names the property that was just edited; any other name is ignored.
        /// </summary>
        public void SetIEEEVoltage(SystemIEEE system, string voltageProperty)
        {
            switch (voltageProperty)
            {
                case "MinimumSystemVoltage":
                case "MaximumSystemVoltage":
                    // Absolute limits that have been entered disable the percentage fields, unless
                    // a nominal voltage and at least one percentage are present. With neither
                    // absolute limits nor percentages, the percentage fields become editable
                    // again.
                    if (system.MinimumSystemVoltage.HasValue || system.MaximumSystemVoltage.HasValue)
                    {
                        if ((system.NominalSystemVoltage.HasValue && system.MinimumSystemVoltagePc.HasValue) || (system.NominalSystemVoltage.HasValue && system.MaximumSystemVoltagePc.HasValue))
                        {
                            system.SystemVoltagePcEnabled = true;
                        }
                        else
                        {
                            system.SystemVoltagePcEnabled = false;
                        }
                    }
                    else if (!system.MaximumSystemVoltagePc.HasValue && !system.MinimumSystemVoltagePc.HasValue)
                    {
                        system.SystemVoltagePcEnabled = true;
                    }
                    break;
                case "NominalSystemVoltage":
                    // With a nominal voltage, the limits are derived from the percentages: 48 with
                    // 10 below and 15 above gives 48 * 0.9 = 43.2 and 48 * 1.15 = 55.2. Without
                    // one, only the discharge-type flag is cleared and the existing limits stay.
                    if (system.NominalSystemVoltage.HasValue)
                    {
                        system.DischargeTypeVNominalEnabled = true;
                        if (system.MinimumSystemVoltagePc.HasValue)
                        {
                            system.MinimumSystemVoltage = system.NominalSystemVoltage * (1.0 - system.MinimumSystemVoltagePc / 100.0);
                        }
                        if (system.MaximumSystemVoltagePc.HasValue)
                        {
                            system.MaximumSystemVoltage = system.NominalSystemVoltage * (1.0 + system.MaximumSystemVoltagePc / 100.0);
                        }
                    }
                    else
                    {
                        system.DischargeTypeVNominalEnabled = false;
                    }
                    break;
                case "MinimumSystemVoltagePc":
                    // Any percentage disables the absolute fields, and clearing both percentages
                    // re-enables them. When a nominal voltage exists, clearing a percentage also
                    // clears its derived limit.
                    if (system.MinimumSystemVoltagePc.HasValue || system.MaximumSystemVoltagePc.HasValue)
                    {
                        system.SystemVoltageEnabled = false;
                    }
                    else
                    {
                        system.SystemVoltageEnabled = true;
                    }
                    if (system.NominalSystemVoltage.HasValue)
                    {
                        if (!system.MinimumSystemVoltagePc.HasValue)
                        {
                            system.MinimumSystemVoltage = null;
                        }
                        else
                        {
                            system.MinimumSystemVoltage = system.NominalSystemVoltage * (1.0 - system.MinimumSystemVoltagePc / 100.0);
                        }
                    }
                    break;
                // Mirrors the minimum case for the upper limit, adding the percentage instead of
                // subtracting it.
                case "MaximumSystemVoltagePc":
                    if (system.MinimumSystemVoltagePc.HasValue || system.MaximumSystemVoltagePc.HasValue)
                    {
                        system.SystemVoltageEnabled = false;
                    }
                    else
                    {
                        system.SystemVoltageEnabled = true;
                    }
                    if (system.NominalSystemVoltage.HasValue)
                    {
                        if (!system.MaximumSystemVoltagePc.HasValue)
                        {
                            system.MaximumSystemVoltage = null;
                        }
                        else
                        {
                            system.MaximumSystemVoltage = system.NominalSystemVoltage * (1.0 + system.MaximumSystemVoltagePc / 100.0);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Derives the solar load voltage limits from the nominal voltage text and the percentages.
        /// The nominal value is parsed as a float in the current culture, so "12" gives 12 - 12 *
        /// 11.5 / 100 = 10.62 and 12 + 12 * 16.2 / 100 = 13.944, stored as 13.94. Float arithmetic
        /// can change the last digits before rounding.
        /// </summary>
        public void SetPhotoVoltaicVoltage(SystemPhoto system, string voltageProperty)
        {
            switch (voltageProperty)
            {
                case "PhotovoltaicNominalVoltage":
                case "PhotovoltaicNominalVoltageValue":
                    {
                        // A nominal change restores any missing default percentages, so both
                        // limits are set whenever a nominal value exists.
                        if (!system.MinimumLoadVoltagePc.HasValue)
                        {
                            system.MinimumLoadVoltagePc = 11.5;
                        }
                        if (!system.MaximumLoadVoltagePc.HasValue)
                        {
                            system.MaximumLoadVoltagePc = 16.2;
                        }
                        double? minimumLoadVoltage = ((system.PhotovoltaicNominalVoltageValue == null || !system.MinimumLoadVoltagePc.HasValue) ? null : new double?(Math.Round((double)(float.Parse(system.PhotovoltaicNominalVoltageValue) - float.Parse(system.PhotovoltaicNominalVoltageValue) * (float)system.MinimumLoadVoltagePc.Value / 100f), 2)));
                        double? maximumLoadVoltage = ((system.PhotovoltaicNominalVoltageValue == null || !system.MaximumLoadVoltagePc.HasValue) ? null : new double?(Math.Round((double)(float.Parse(system.PhotovoltaicNominalVoltageValue) + float.Parse(system.PhotovoltaicNominalVoltageValue) * (float)system.MaximumLoadVoltagePc.Value / 100f), 2)));
                        system.MaximumLoadVoltage = maximumLoadVoltage;
                        system.MinimumLoadVoltage = minimumLoadVoltage;
                        break;
                    }
                // A percentage edit updates its limit only when the percentage has a value;
                // clearing it keeps the last absolute limit.
                case "MinimumLoadVoltagePc":
                    {
                        double? minimumLoadVoltage = ((system.PhotovoltaicNominalVoltageValue == null || !system.MinimumLoadVoltagePc.HasValue) ? null : new double?(Math.Round((double)(float.Parse(system.PhotovoltaicNominalVoltageValue) - float.Parse(system.PhotovoltaicNominalVoltageValue) * (float)system.MinimumLoadVoltagePc.Value / 100f), 2)));
                        if (system.MinimumLoadVoltagePc.HasValue)
                        {
                            system.MinimumLoadVoltage = minimumLoadVoltage;
                        }
                        break;
                    }
                case "MaximumLoadVoltagePc":
                    {
                        double? maximumLoadVoltage = ((system.PhotovoltaicNominalVoltageValue == null || !system.MaximumLoadVoltagePc.HasValue) ? null : new double?(Math.Round((double)(float.Parse(system.PhotovoltaicNominalVoltageValue) + float.Parse(system.PhotovoltaicNominalVoltageValue) * (float)system.MaximumLoadVoltagePc.Value / 100f), 2)));
                        if (system.MaximumLoadVoltagePc.HasValue)
                        {
                            system.MaximumLoadVoltage = maximumLoadVoltage;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns false only when both limits exist and the minimum is not below the maximum; a
        /// missing limit passes.
        /// </summary>
        public bool PhotoVoltageControl(SystemPhoto system)
        {
            if (system.MinimumLoadVoltage.HasValue)
            {
                if (system.MaximumLoadVoltage.HasValue)
                {
                    return system.MinimumLoadVoltage < system.MaximumLoadVoltage;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces '.' with the current UI culture's decimal separator and then parses with
        /// TryParse, which uses the current culture. Null, empty, blank or unreadable text gives 0,
        /// so callers cannot tell a real 0 from bad input.
        /// </summary>
        public double getDoubleValue(string val)
        {
            double result = 0.0;
            if (string.IsNullOrEmpty(val))
            {
                result = 0.0;
            }
            else
            {
                string s = val;
                if (!string.IsNullOrWhiteSpace(s))
                {
                    s = s.Replace(".", Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator);
                    if (!double.TryParse(s, out result))
                    {
                        result = 0.0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0 for null, empty or non-integer text such as "12.5", so 0 also serves as the
        /// failure value.
        /// </summary>
        public int getIntegerValue(string val)
        {
            int result = 0;
            if (string.IsNullOrEmpty(val))
            {
                result = 0;
            }
            else if (!int.TryParse(val, out result))
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Like getIntegerValue, but returns null for empty or unreadable text; SIZ_UR08 relies on
        /// this to tell a missing base current from one that was given.
        /// </summary>
        public int? getNullableIntegerValue(string val)
        {
            int? result = null;
            if (string.IsNullOrEmpty(val))
            {
                result = null;
            }
            else
            {
                int parsedValue;
                if (!int.TryParse(val, out parsedValue))
                {
                    result = null;
                }
                else
                {
                    result = parsedValue;
                }
            }
            return result;
        }

        /// <summary>
        /// Restricts only the two price ratio columns: they are hidden for a Local licence, for
        /// users without a price list, and for the two profile names below, compared
        /// case-insensitively. Every other property is always visible. For price columns, user must
        /// have a preference and a profile.
        /// </summary>
        private bool IsRatioVisible(string propName, LicenceType licType, User user)
        {
            if (propName != "CellsPrice" && propName != "StandPriceIncludingCell")
            {
                return true;
            }
            if (licType == LicenceType.Local)
            {
                return false;
            }
            if (string.IsNullOrEmpty(user.Preference.PriceList))
            {
                return false;
            }
            string text = user.Profile.ProfileName.ToLower();
            if (text == "small customer" || text == "small customer agent distributor plus")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sorts configurations by propName and direction, gives each a ratio against the best
        /// value, and writes the sorted list back to system.Configurations along with the sort
        /// column and direction. When lstConfig is null, the system's own configurations are used.
        /// </summary>
        public void CalculRatio(SystemData system, List<Configuration> lstConfig, string propName, string sortMode, LicenceType licType, User user)
        {
            if (system == null && lstConfig == null)
            {
                return;
            }
            if (system.Configurations == null || system.Configurations.Count == 0)
            {
                return;
            }
            _log.Debug("Start : CalculRatio");
            if (lstConfig == null)
            {
                lstConfig = system.Configurations.ToList();
            }
            // Configurations with a warning get a very large cell price, so that a sort by cell
            // price places them at the end of an ascending order; this overwrites their stored
            // price.
            lstConfig.Where((Configuration c) => c.HasWarning).ToList()
                .ForEach(delegate (Configuration c)
                {
                    c.CellsPrice = 1000000000.0;
                });
            // The first element's class chooses the typed branch, so the list must hold one
            // configuration class throughout; an element of another class becomes null after the
            // as cast.
            if (lstConfig[0] is ConfigurationIEEE)
            {
                List<ConfigurationIEEE> lstConfigIEEE = new List<ConfigurationIEEE>();
                lstConfig.ForEach(delegate (Configuration c)
                {
                    lstConfigIEEE.Add(c as ConfigurationIEEE);
                });
                lstConfigIEEE = SortList(lstConfigIEEE, propName, sortMode);
                SetListConfigRatio(system, lstConfigIEEE, propName, sortMode);
                lstConfig = new List<Configuration>(lstConfigIEEE);
            }
            else if (lstConfig[0] is ConfigurationPhotovoltaic)
            {
                List<ConfigurationPhotovoltaic> lstConfigPhoto = new List<ConfigurationPhotovoltaic>();
                lstConfig.ForEach(delegate (Configuration c)
                {
                    lstConfigPhoto.Add(c as ConfigurationPhotovoltaic);
                });
                lstConfigPhoto = SortList(lstConfigPhoto, propName, sortMode);
                SetListConfigRatio(system, lstConfigPhoto, propName, sortMode);
                lstConfig = new List<Configuration>(lstConfigPhoto);
            }
            else if (lstConfig[0] is ConfigurationStarting)
            {
                List<ConfigurationStarting> lstConfigStarting = new List<ConfigurationStarting>();
                lstConfig.ForEach(delegate (Configuration c)
                {
                    lstConfigStarting.Add(c as ConfigurationStarting);
                });
                lstConfigStarting = SortList(lstConfigStarting, propName, sortMode);
                SetListConfigRatio(system, lstConfigStarting, propName, sortMode);
                lstConfig = new List<Configuration>(lstConfigStarting);
            }
            else if (lstConfig[0] != null)
            {
                List<Configuration> lstConfigLayout = new List<Configuration>();
                lstConfig.ForEach(delegate (Configuration c)
                {
                    lstConfigLayout.Add(c);
                });
                lstConfigLayout = SortList(lstConfigLayout, propName, sortMode);
                SetListConfigRatio(system, lstConfigLayout, propName, sortMode);
                lstConfig = new List<Configuration>(lstConfigLayout);
            }
            // Visibility is set for every configuration first and then switched off for those with
            // warnings, so a warning always hides the ratio, whatever the column.
            lstConfig.ForEach(delegate (Configuration c)
            {
                c.IsRatioVisible = IsRatioVisible(propName, licType, user);
            });
            // A new EntityCollection replaces the system's collection and carries the sorted
            // order.
            system.Configurations = new EntityCollection<Configuration>(lstConfig);
            lstConfig.Where((Configuration c) => c.HasWarning).ToList()
                .ForEach(delegate (Configuration c)
                {
                    c.IsRatioVisible = false;
                });
            system.SortedColumn = propName;
            system.SortedDirection = sortMode;
            _log.Debug("End : Calcul Ration");
        }

        /// <summary>
        /// Finds the reference value, the best usable value among eligible configurations, and
        /// stores each configuration's Ratio against it. For IEEE cases only floating
        /// configurations are eligible, unless IsWithoutFullChargeVisible is false, in which case
        /// all of them are.
        /// </summary>
        private void SetListConfigRatio<C>(SystemData system, List<C> lst, string propName, string sortDirection) where C : Configuration
        {
            bool isFloating = false;
            if (system.SystemType == SystemType.IEEE)
            {
                SystemIEEE systemIEEE = (SystemIEEE)system;
                if (!systemIEEE.IsWithoutFullChargeVisible)
                {
                    isFloating = true;
                }
            }
            // For most properties a lower value is better; for the two IEEE topping-up properties
            // a higher value is better.
            bool isAscending = true;
            switch (system.SystemType)
            {
                case SystemType.IEEE:
                    if (propName == "IEEEUPSToppingUpInterval" || propName == "BatteryToppingUp")
                    {
                        isAscending = false;
                    }
                    break;
                case SystemType.Starting:
                    break;
                case SystemType.Photovoltaic:
                    break;
                case SystemType.Block:
                    break;
                case SystemType.TCOAnalyser:
                    break;
                case SystemType.PhotovoltaicE:
                    break;
            }
            decimal bestValue = 0m;
            // When the sort runs opposite to the better direction, the best value lies at the end,
            // so the scan starts there; otherwise it starts at the front. Empty or zero values are
            // skipped. Values are read by reflection, formatted with ToString and reparsed as
            // decimal in the current culture.
            if ((sortDirection == "Descending" && isAscending) || (sortDirection == "Ascending" && !isAscending))
            {
                for (int i = lst.Count - 1; i >= 0; i--)
                {
                    if ((system.SystemType == SystemType.IEEE && (isFloating || lst[i].Floating)) || system.SystemType != SystemType.IEEE)
                    {
                        string text = GetPropertyValue(lst[i], propName).ToString();
                        if (text != "" && (GetPropertyValue(lst[i], propName).ToString() == "" || decimal.Parse(GetPropertyValue(lst[i], propName).ToString()) != 0m))
                        {
                            bestValue = decimal.Parse(GetPropertyValue(lst[i], propName).ToString());
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    if ((system.SystemType == SystemType.IEEE && (isFloating || lst[i].Floating)) || system.SystemType != SystemType.IEEE)
                    {
                        string text = GetPropertyValue(lst[i], propName).ToString();
                        if (text != "" && (GetPropertyValue(lst[i], propName).ToString() == "" || decimal.Parse(GetPropertyValue(lst[i], propName).ToString()) != 0m))
                        {
                            bestValue = decimal.Parse(GetPropertyValue(lst[i], propName).ToString());
                            break;
                        }
                    }
                }
            }
            // Ratio is value / best when lower is better and best / value otherwise, rounded to
            // two places, so the best scores 1 and the others score above 1. Example: prices 100,
            // 120 and 150 give 1, 1.2 and 1.5; topping-up intervals 10 and 8 give 1 and 1.25.
            // Empty or zero values, or no usable best, give 0.
            for (int i = 0; i < lst.Count; i++)
            {
                if (bestValue == 0m || GetPropertyValue(lst[i], propName).ToString() == "" || (GetPropertyValue(lst[i], propName).ToString() != "" && decimal.Parse(GetPropertyValue(lst[i], propName).ToString()) == 0m))
                {
                    lst[i].Ratio = 0m;
                }
                else if (isAscending)
                {
                    lst[i].Ratio = Math.Round(decimal.Parse(GetPropertyValue(lst[i], propName).ToString()) / bestValue, 2);
                }
                else
                {
                    lst[i].Ratio = Math.Round(bestValue / decimal.Parse(GetPropertyValue(lst[i], propName).ToString()), 2);
                }
            }
        }

        /// <summary>
        /// Reads a public property of the object's runtime type by name and returns null when no
        /// such property exists.
        /// </summary>
        private object GetPropertyValue(object obj, string name)
        {
            if (obj.GetType().GetProperty(name) == null)
            {
                return null;
            }
            if (obj != null)
            {
                return obj.GetType().GetProperty(name).GetValue(obj, null);
            }
            return null;
        }

        /// <summary>
        /// Sorts by the property of the static type T found by name. Keys are compared with the
        /// default object comparer, so the property's type must be comparable, and LINQ ordering is
        /// stable, so ties keep their previous order. sortDirection must be exactly Ascending or
        /// Descending; any other value returns null.
        /// </summary>
        private List<T> SortList<T>(List<T> list, string sortBy, string sortDirection)
        {
            PropertyInfo property = typeof(T).GetProperty(sortBy);
            List<T> result = null;
            if (sortDirection == "Ascending")
            {
                result = (from e in list
                          orderby property.GetValue(e, null)
                          select e).ToList();
            }
            else if (sortDirection == "Descending")
            {
                result = (from e in list
                          orderby property.GetValue(e, null) descending
                          select e).ToList();
            }
            return result;
        }

        /// <summary>
        /// Builds a stand configuration for an element, with a cell count taken from its blocks,
        /// and configures it without packaging. The first block by index whose index is 1, or an
        /// even number above 1, sets the count to four times its index, so index 2 gives 8. With no
        /// such block, the cellsNumber argument is used, 4 by default.
        /// </summary>
        public void Configure4ElementConfig(Element elem, Configuration configuration, Dictionary<string, string> translations = null, int cellsNumber = 4)
        {
            List<Price> lstConfigurationPrices = new List<Price>();
            BatterySupport supportType = default(BatterySupport);
            StandModel standModel = new StandModel();
            Block block = elem.Blocks.OrderBy((Block c) => c.BlockIndex).Where(delegate (Block c) {
                if (c.BlockIndex != 1)
                {
                    if (c.BlockIndex > 1)
                        return (c.BlockIndex % 2) == 0;
                    return false;
                }
                return true;
            }).FirstOrDefault();
            if (block != null)
            {
                cellsNumber = block.BlockIndex * 4;
            }

            // Reassigning the parameter changes only the local variable; the caller's variable
            // still refers to the object it passed in.
            configuration = ConfigurationService.GetConfigurationParam(elem, cellsNumber, standModel, 2, supportType, configuration);

            // Choosing the connector needs the configuration's element and wiring principle, so it
            // runs after the parameters are set and before the service is built on the
            // configuration.
            SetConnectorBetweenRows(configuration, standModel);

            ConfigurationService configurationService = new ConfigurationService(configuration, null, lstConfigurationPrices, _refDataContext.LstChargeStates, _refDataContext.LstManufacturedFactories, _refDataContext.LstPackingBoxes, _refDataContext.LstPackingItemQuantities, _refDataContext.LstElectrolytes, _refDataContext.LstParameters, _refDataContext.LstOils, 8);

            // The fixed numeric arguments go straight to the service, and the layout is removed.
            configurationService.ConfigureWithoutPackaging(translations, false, removeLayout: true, 408, 875, 440, 208);
        }

        /// <summary>
        /// Asks the reference data service for the element's connectors and then reads the
        /// reference context's connector list. The choice falls back in three steps: a connector
        /// whose variant is FrontAccess or Conventional according to the wiring principle, then one
        /// matching the wiring principle's floor connector, then the first in the list. An empty
        /// list yields null.
        /// </summary>
        private void SetConnectorBetweenRows(Configuration configuration, StandModel standModel)
        {
            _refDataServices.GetListConnectorsBetweenRow(configuration.Element, _refDataContext, standModel);

            var connectors = _refDataContext.LstConnectorBetweenRow;
            var selectedConnector = connectors.FirstOrDefault(c => c.CellVariantId == (configuration.WiringPrinciple.IsFrontAccess ? "FrontAccess" : "Conventional"))
                                    ?? connectors.FirstOrDefault(c => c.CellVariantId == configuration.WiringPrinciple.ConnectorBetweenRowOnFloor)
                                    ?? connectors.FirstOrDefault();

            configuration.ConnectorBetweenRow = selectedConnector;
        }

        /// <summary>
        /// Configures a stand with the configuration's own cell count and with image sizes from
        /// parameters. When a parameter is missing or cannot be converted, the sizes fall back to
        /// 813 by 1750 for the report and 1000 by 600 for WPF. The service is built on the
        /// configuration object that was passed in.
        /// </summary>
        public void ConfigureVirtualStand(Element elem, Configuration configuration, ResourceManager ressManager)
        {
            Configuration compStandData = configuration;
            int cellNumber = configuration.CellsNumber;
            List<Price> lstConfigurationPrices = new List<Price>();
            BatterySupport supportType = default(BatterySupport);
            StandModel standModel = new StandModel();

            configuration = ConfigurationService.GetConfigurationParam(elem, cellNumber, standModel, 2, supportType, compStandData);

            ConfigurationService configurationService = new ConfigurationService(compStandData, null, lstConfigurationPrices, _refDataContext.LstChargeStates, _refDataContext.LstManufacturedFactories, _refDataContext.LstPackingBoxes, _refDataContext.LstPackingItemQuantities, _refDataContext.LstElectrolytes, _refDataContext.LstParameters, _refDataContext.LstOils, 8);

            configurationService.Configure(ressManager, false, GetParameter(par_IMAGE_WIDTH_RDLC, 813), GetParameter(par_IMAGE_HEIGHT_RDLC, 1750), GetParameter(par_IMAGE_WIDTH_WPF, 1000), GetParameter(par_IMAGE_HEIGHT_WPF, 600));
        }

        /// <summary>
        /// Looks up a parameter by code and converts its value to T with Convert.ChangeType; a
        /// nullable T converts to its underlying type. A missing code, a null value for a value
        /// type or a failed conversion all return defaultValue, so "900" gives 900 for int while
        /// "abc" gives the default.
        /// </summary>
        public T GetParameter<T>(string key, T defaultValue)
        {
            try
            {
                // Codes are compared case-sensitively, and the first match wins.
                var param = _refDataContext.LstParameters.FirstOrDefault(c => c.ParCode == key);
                if (param == null)
                    return defaultValue;

                Type targetType = typeof(T);

                // Tester si le type cible est Nullable<T>
                if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    targetType = Nullable.GetUnderlyingType(targetType);
                }

                // Conversion sécurisée même si ParValue est string ou non
                object converted = Convert.ChangeType(param.ParValue, targetType);

                return (T)converted;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns the range's electrolyte reference unless its electrolyte type is found and a
        /// variant is given. In that case a Cold or Warm variant picks the type's Cold or Warm
        /// reference, and any other variant picks the type's own reference.
        /// </summary>
        public static string GetElectrolyteReference(List<ElectrolyteType> lstElectrolytes, CellRange CellRange, CellVariant variant)
        {
            ElectrolyteType electrolyteType = null;
            string electrolyteReference = CellRange.ElectrolyteTypeReference;
            electrolyteType = lstElectrolytes.FirstOrDefault((ElectrolyteType c) => c.ElectrolyteTypeReference == CellRange.ElectrolyteTypeReference);
            if (electrolyteType != null && variant != null)
            {
                electrolyteReference = (variant.CellVariantId == "Cold") ? electrolyteType.Cold : ((variant.CellVariantId == "Warm") ? electrolyteType.Warm : electrolyteType.ElectrolyteTypeReference);
            }
            return electrolyteReference;
        }

        /// <summary>
        /// Converts daily energy to average power as energy / 1000 / 24, so 24000 becomes 1; a null
        /// daily energy gives null power.
        /// </summary>
        public void PhotoLoadProfilePower(SystemIEEE currentSystem, LoadProfile profile)
        {
            profile.LoadProfilePower = profile.LoadProfileDailyEnergyNeed / 1000.0 / 24.0;
        }

        /// <summary>
        /// Copies the case-wide inputs onto each selected configuration, so results can be traced
        /// per configuration, and returns those configurations. They are modified in place, and the
        /// load profile list is a new list holding the same profile objects. Every selected
        /// configuration must be a ConfigurationIEEE, or the cast throws.
        /// </summary>
        public List<ConfigurationIEEE> GettraceIEEESystemResultData(SystemIEEE _currentSystem)
        {
            List<Configuration> configsSelected = (from c in _currentSystem.Configurations
                                                   where c.IsSelected
                                                   select c).ToList();
            List<ConfigurationIEEE> _configsSelectedIEEE = new List<ConfigurationIEEE>();
            configsSelected.ForEach(delegate (Configuration conf)
            {
                ConfigurationIEEE configurationIEEE = (ConfigurationIEEE)conf;
                configurationIEEE.NominalSystemVoltage = _currentSystem.NominalSystemVoltage;
                configurationIEEE.MinimalTemperature = _currentSystem.MinimalTemperature;
                configurationIEEE.MaximalTemperature = _currentSystem.MaximalTemperature;
                configurationIEEE.NominalTemperature = _currentSystem.NominalTemperature;
                configurationIEEE.DesignMargin = _currentSystem.DesignMargin;
                configurationIEEE.AgingFactor = _currentSystem.AgingFactor;
                configurationIEEE.DischargeTypeReference = _currentSystem.DischargeTypeReference;
                configurationIEEE.LoadProfiles = _currentSystem.LoadProfiles.ToList();
                configurationIEEE.DischargeType = _currentSystem.DischargeType;
                configurationIEEE.ChargeMethod = _currentSystem.ChargeMethod;
                configurationIEEE.StateOfChargeRate = _currentSystem.StateOfChargeRate;
                configurationIEEE.Automatic = _currentSystem.Automatic;
                configurationIEEE.TemperatureCompensation = _currentSystem.TemperatureCompensation;
                _configsSelectedIEEE.Add(configurationIEEE);
            });
            return _configsSelectedIEEE;
        }

        /// <summary>
        /// Writes the project name, reference and customer onto each configuration;
        /// RemoveProjectDataFomConfig below clears the same three fields.
        /// </summary>
        public void SetProjectDataInConfig(List<Configuration> configs, Project project)
        {
            foreach (Configuration config in configs)
            {
                config.ProjectName = project.ProjectName;
                config.ProjectReference = project.ProjectReference;
                config.Customer = project.CustomerName;
            }
        }

        public void RemoveProjectDataFomConfig(List<Configuration> configs)
        {
            foreach (Configuration config in configs)
            {
                config.ProjectName = null;
                config.ProjectReference = null;
                config.Customer = null;
            }
        }

        /// <summary>
        /// Marks every configuration as a service module configuration and enables that option. The
        /// module itself is enabled only when access is granted and IntelliConnectService allows it
        /// for that configuration; when access is false, short-circuit evaluation skips that check.
        /// </summary>
        public void SetServiceModuleAcccess(bool servicemoduleAccess, SystemData system, List<Accessory> lstAccessories, RefDataContext RefDataContext)
        {
            foreach (var config in  system.Configurations)
            {
                config.IsServiceModuleConfig = true;
                config.IsServiceModuleConfigEnabled = true;
                config.IsServiceModuleEnabled = servicemoduleAccess && IntelliConnectService.GetIntelliConnectAccess(system, config, lstAccessories);
            }
        }

        #endregion
    }
   
}
