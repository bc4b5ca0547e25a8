/*
 * Exercises the sizing services against reference data loaded once per test class, checking the
 * values each rule writes onto systems, load profiles and configurations. LoadedContext holds the
 * loaded context and a brand, and builds a new SystemServices over them on request. xUnit creates
 * a new test class instance for each test, so every test gets new services while all tests share
 * the same context. Most tests build a system entity, run one initialization or rule method on it,
 * and compare its fields with values expected from the test reference data. Two tests cover the
 * comparison service and the rewriting of oil references in saved XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arcade.ObjectModel;
using Basics.Customer.Business;
using Basics.Entities;
using Xunit;

namespace Basics.Tests
{
    /// <summary>Reference data loaded once for the tests of a class.</summary>
    public class LoadedContext
    {
        /// <summary>
        /// Loaded once per test class through IClassFixture and shared by its tests, so a test that
        /// changes these lists changes them for the tests after it.
        /// </summary>
        public RefDataContext Context { get; } = RefDataLoadTests.Load();
        public BrandInfo Brand { get; } = new BrandInfo { BrandCode = "Basics", ExtensionSuffixChar = "s" };

        public SystemServices Systems()
        {
            // Each call returns a new service over the same shared context and brand, with
            // database services from TestDatabase.
            return new SystemServices(Entities.Brand.Basics, Brand, Context, TestDatabase.Services());
        }

        public Element Element(string partNumber)
        {
            // Single throws when no element, or more than one element, carries the part number.
            return Context.LstElements.Single(e => e.EquippedElementPartNumber == partNumber);
        }
    }

    public class SystemServicesTests : IClassFixture<LoadedContext>
    {
        private readonly LoadedContext _data;
        private readonly SystemServices _services;

        public SystemServicesTests(LoadedContext data)
        {
            _data = data;
            // Runs before every test, because xUnit builds a new instance of this class for each
            // test method.
            _services = data.Systems();
        }

        private SystemStarting Starting()
        {
            var system = new SystemStarting { SystemType = SystemType.Starting };
            // IntializeSystem fills the system in place, so the helper returns the same instance
            // it passed in.
            _services.IntializeSystem(system);
            return system;
        }

        [Fact]
        public void StartingSystemIsInitializedThroughTheRuleChain()
        {
            // Every field checked below is set by initialization alone; the test assigns none of
            // them.
            var system = Starting();

            Assert.Equal("CAT", system.Manufacturer.StartingManufacturerReference);
            Assert.Equal("C18", system.MotorModel.StartingModelReference);
            Assert.Equal("D", system.MotorType.MotorTypeReference);
            Assert.Equal(18, system.Displacement);
            Assert.Equal(StartingChargeMethod.Floating, system.StartingChargeMethod);
            Assert.Equal("SAE 30", system.OilType.OilTypeReference);
            Assert.Equal(-10, system.OilTemperatureMin);
            Assert.Equal(30, system.OilTemperatureMax);
            Assert.Equal(-17, system.BatteryTemperature);
            Assert.Equal(55, system.StarterMotorEfficiency);
            Assert.Equal("1", system.StarterMotorsNumber.StarterMotorsNumberReference);
            Assert.Equal(20, system.NumberOfCells);
            // The allowed cell counts are expected in descending order, headed by the chosen count
            // of 20.
            Assert.Equal(new[] { 20, 19, 18 }, system.NbCellsList);
            Assert.Equal(16, system.NbNominalSystemVoltageList.Count);
            Assert.False(system.Forced);
            Assert.Equal(507, system.BaseCrankingCurrent);
            Assert.Equal(0.9, system.MinimumCellVoltage);
        }

        [Fact]
        public void PhotovoltaicAndIeeeSystemsGetTheirDefaults()
        {
            var photo = new SystemPhoto { SystemType = SystemType.PhotovoltaicE };
            _services.IntializeSystem(photo);
            // Photovoltaic E initialization leaves the state-of-charge rate null, while IEEE
            // initialization sets it to 100.
            Assert.Equal(5, photo.TemperatureValue.TemperatureValue);
            Assert.Equal(90.91, photo.TypicalMonthBatteryRechargeEfficiency);
            Assert.Equal(80, photo.CriticalMonthBatteryRechargeEfficiency);
            Assert.Equal(DischargeType.Uniform, photo.DischargeType);
            Assert.Null(photo.StateOfChargeRate);
            Assert.Equal("CR-A", photo.CellRanges.Single().RangePartNumber);

            var ieee = new SystemIEEE { SystemType = SystemType.IEEE };
            _services.IntializeSystem(ieee);
            Assert.Equal(100, ieee.StateOfChargeRate);
            Assert.Equal(IEEEChargeMethod.Floating, ieee.ChargeMethod);
            Assert.Equal(DischargeType.EndingTime, ieee.DischargeType);
            Assert.Equal("CR-A", ieee.CellRanges.Single().RangePartNumber);
            // Clearing the system's list leaves the context's IEEE cell range list with its one
            // entry, so initialization gives each system its own list rather than the shared one.
            ieee.CellRanges.Clear();
            Assert.Single(_data.Context.LstCellRange2[ModuleBasicsEnum.IEEE]);
        }

        [Fact]
        public void SystemTypesWithoutInitializationAreLeftAsTheyAre()
        {
            // Block, TCO analyser and single-stand systems get no initialization: preset values
            // stay, and the fields left unset stay null, even on a SystemIEEE object.
            var layout = new SystemLayout { SystemType = SystemType.Block, SortedColumn = "x" };
            var tco = new SystemTco { SystemType = SystemType.TCOAnalyser, SortedColumn = "x" };
            var single = new SystemIEEE { SystemType = SystemType.SingleStand };

            _services.IntializeSystem(layout);
            _services.IntializeSystem(tco);
            _services.IntializeSystem(single);

            Assert.Equal("x", layout.SortedColumn);
            Assert.Equal("x", tco.SortedColumn);
            Assert.Null(single.StateOfChargeRate);
            Assert.Null(single.CellRanges);
        }

        [Fact]
        public void LoadProfilesAreSeededAndNumberedByPosition()
        {
            var ieee = new SystemIEEE { SystemType = SystemType.IEEE };
            _services.IntializeSystem(ieee);

            // With true as the third argument the created profile is the first one. When called
            // with true again further down, it leaves a single profile, so the flag replaces the
            // list instead of adding to it.
            var first = _services.CreateLoadProfile(ieee, 0, true);
            Assert.True(first.IsIEEE && first.IsNew && first.IsPHOTO_E);
            // Under the IEEE defaults (EndingTime discharge), the current stays null and the power
            // starts at 0.
            Assert.Null(first.LoadProfileCurrent);
            Assert.Equal(0, first.LoadProfilePower);

            // Trace: the list holds the first profile, then this one appended, then the created
            // one inserted at index 1, then the moved one at index 0. That gives four profiles
            // whose orders are renumbered 1 to 4 by position, with the created one pushed from
            // index 1 to index 2.
            _services.AddLoadProfile(ieee, new LoadProfile());
            var inserted = _services.CreateLoadProfile(ieee, 1);
            var moved = new LoadProfile();
            _services.AddLoadProfile(ieee, moved, 0);
            Assert.Equal(new[] { 1, 2, 3, 4 }, ieee.LoadProfiles.Select(p => p.LoadProfileOrder).ToArray());
            Assert.Same(moved, ieee.LoadProfiles[0]);
            Assert.Same(inserted, ieee.LoadProfiles[2]);

            _services.CreateLoadProfile(ieee, 0, true);
            Assert.Single(ieee.LoadProfiles);

            // With Fixed discharge the two fields swap: the current starts at 0 and the power
            // stays null.
            ieee.DischargeType = DischargeType.Fixed;
            var fixedProfile = _services.CreateLoadProfile(ieee, 0);
            Assert.Equal(0, fixedProfile.LoadProfileCurrent);
            Assert.Null(fixedProfile.LoadProfilePower);

            // This photovoltaic system is not initialized. Its profile still gets neither the IEEE
            // nor the PHOTO_E flag, a null daily energy need and power 0.
            var photo = new SystemPhoto { SystemType = SystemType.Photovoltaic, DischargeType = DischargeType.PhotovoltaicE };
            var energyProfile = _services.CreateLoadProfile(photo, 0);
            Assert.False(energyProfile.IsIEEE || energyProfile.IsPHOTO_E);
            Assert.Null(energyProfile.LoadProfileDailyEnergyNeed);
            Assert.Equal(0, energyProfile.LoadProfilePower);
        }

        [Fact]
        public void UpsPowerAndKvaInputsExcludeEachOther()
        {
            // IsKvaDisplayed makes the kVA, efficiency and cos phi inputs an alternative to
            // entering the power directly.
            var system = new SystemIEEE { IsKvaDisplayed = true };
            var profile = new LoadProfile { IsUpsPowerEnabled = true, IsUpsKVAEfficiencyCosPhiEnabled = true, KVA = 10, CosPhi = 0.8, UPSSizingStandardEfficiency = 0.9 };

            // With false, the kVA side is the one edited and the power is derived: 10 × 0.8 / 0.9
            // = 8.888…, expected as 8.889. The direct power input is then disabled.
            _services.UpsLoadProfilePower(system, profile, false);
            Assert.Equal(8.889, profile.LoadProfilePower);
            Assert.False(profile.IsUpsPowerEnabled);

            // An efficiency of 0 gives power 0 and turns the direct power input back on.
            profile.UPSSizingStandardEfficiency = 0;
            profile.IsPasted = true;
            _services.UpsLoadProfilePower(system, profile, false);
            Assert.Equal(0, profile.LoadProfilePower);
            Assert.True(profile.IsUpsPowerEnabled);

            // Without a kVA value the power is cleared to null.
            profile.KVA = null;
            _services.UpsLoadProfilePower(system, profile, false);
            Assert.Null(profile.LoadProfilePower);

            // With true, the power is the one edited: the kVA inputs are disabled and cos phi is
            // cleared.
            profile.LoadProfilePower = 5;
            _services.UpsLoadProfilePower(system, profile, true);
            Assert.False(profile.IsUpsKVAEfficiencyCosPhiEnabled);
            Assert.Null(profile.CosPhi);

            // When the system does not display kVA, editing the power leaves cos phi untouched.
            var hidden = new LoadProfile { IsUpsPowerEnabled = true, IsUpsKVAEfficiencyCosPhiEnabled = true, LoadProfilePower = 5, CosPhi = 0.8 };
            _services.UpsLoadProfilePower(new SystemIEEE(), hidden, true);
            Assert.Equal(0.8, hidden.CosPhi);
        }

        [Fact]
        public void PhotoPowerAndTracedIeeeResultsComeFromTheSystem()
        {
            // A null system is accepted here, and a daily energy need of 24000 is expected to give
            // power 1.
            var profile = new LoadProfile { LoadProfileDailyEnergyNeed = 24000 };
            _services.PhotoLoadProfilePower(null, profile);
            Assert.Equal(1, profile.LoadProfilePower);

            var system = new SystemIEEE { NominalSystemVoltage = 48, DesignMargin = 1.1, ChargeMethod = IEEEChargeMethod.Boost };
            system.LoadProfiles.Add(profile);
            system.Configurations.Add(new ConfigurationIEEE { IsSelected = true });
            system.Configurations.Add(new ConfigurationIEEE());

            // Only the selected configuration gives a traced result. It copies the system's
            // voltage, design margin and charge method, and holds the same profile instance rather
            // than a copy.
            var traced = _services.GettraceIEEESystemResultData(system).Single();
            Assert.Equal(48, traced.NominalSystemVoltage);
            Assert.Equal(1.1, traced.DesignMargin);
            Assert.Equal(IEEEChargeMethod.Boost, traced.ChargeMethod);
            Assert.Same(profile, traced.LoadProfiles.Single());
        }

        [Fact]
        public void StartingRulesFollowTheMotorModelAndTheStandard()
        {
            var system = Starting();
            var cat = system.Manufacturer;

            // A manufacturer with no motor models leaves the current model in place.
            system.Manufacturer = new Manufacturer { MotorModels = new List<MotorModel>() };
            _services.SIZ_UR07(system);
            Assert.Equal("C18", system.MotorModel.StartingModelReference);
            system.Manufacturer = cat;
            // Choosing the manufacturer's second model forces the values: cranking current 1500
            // and motor type reference 0.
            system.MotorModel = cat.MotorModels[1];
            _services.SIZ_UR08(system);
            Assert.True(system.Forced);
            Assert.Equal(1500, system.BaseCrankingCurrent);
            Assert.Equal("0", system.MotorType.MotorTypeReference);

            // With the second sizing standard, SIZ_UR09 switches charging to Boost, allows only 20
            // cells and sets the state of charge to 75. It keeps the oil type and the forced
            // cranking current.
            system.SizingStandard = _data.Context.LstSizingStandards[1];
            _services.SIZ_UR09(system);
            Assert.Equal(StartingChargeMethod.Boost, system.StartingChargeMethod);
            Assert.Equal("SAE 30", system.OilType.OilTypeReference);
            Assert.Equal(new[] { 20 }, system.NbCellsList);
            Assert.Equal(20, system.NumberOfCells);
            Assert.Equal(75, system.BatteryStateOfCharge);
            Assert.Equal(1500, system.BaseCrankingCurrent);

            // Without a standard the charge method stays Boost, and a count outside the allowed
            // list, here 18, is reset to 20.
            system.SizingStandard = null;
            system.NumberOfCells = 18;
            _services.SIZ_UR09(system);
            Assert.Equal(StartingChargeMethod.Boost, system.StartingChargeMethod);
            Assert.Equal(20, system.NumberOfCells);
        }

        [Fact]
        public void CrankingCurrentIsEstimatedFromPowerOrDisplacement()
        {
            // With a 12 V starter and displacement unit reference 1, the estimate comes from
            // StartingPower: 6 gives 833.
            var system = Starting();
            system.StarterMotorVoltage = _data.Context.LstStarterMotorVoltages.Single(v => v.StarterMotorVoltageDesignation == "12");
            system.DisplacementUnit = _data.Context.LstEngineDisplacementUnits.Single(u => u.EngineDisplacementUnitReference == "1");
            system.StartingPower = 6;
            _services.SIZ_UR12(system);
            Assert.Equal(833, system.BaseCrankingCurrent);

            // Under unit reference 2 the estimate comes from the displacement, and the expected
            // value repeats the formula written in the assertion.
            system.DisplacementUnit = _data.Context.LstEngineDisplacementUnits.Single(u => u.EngineDisplacementUnitReference == "2");
            system.Displacement = 100;
            _services.SIZ_UR12(system);
            Assert.Equal((int)Math.Round(Math.Exp(Math.Log(100 * Math.Pow(0.254, 3)) * 0.695 + 7.397) / 12), system.BaseCrankingCurrent);

            // A zero displacement gives -1 instead of a current.
            system.Displacement = 0;
            _services.SIZ_UR12(system);
            Assert.Equal(-1, system.BaseCrankingCurrent);

            // The motor model overload reads its inputs from text fields: 18 at 24 V gives 622,
            // and the same displacement at 12 V gives 0.
            var model = new MotorModel { Displacement = "18", DisplacementUnit = "0", Voltage = "24", EngineDisplacementUnit = new EngineDisplacementUnit { EngineDisplacementUnitReference = "0" } };
            _services.SIZ_UR12(model);
            Assert.Equal(622, model.BaseCrankingCurrent);

            model.Voltage = "12";
            _services.SIZ_UR12(model);
            Assert.Equal(0, model.BaseCrankingCurrent);

            model.Displacement = "6";
            model.DisplacementUnit = "1";
            model.EngineDisplacementUnit.EngineDisplacementUnitReference = "1";
            _services.SIZ_UR12(model);
            Assert.Equal(833, model.BaseCrankingCurrent);

            // As with the system overload, a zero displacement gives -1.
            model.Displacement = "0";
            _services.SIZ_UR12(model);
            Assert.Equal(-1, model.BaseCrankingCurrent);
        }

        [Fact]
        public void DisplacementUnitChangesConvertOrClear()
        {
            var system = Starting();
            var units = _data.Context.LstEngineDisplacementUnits;
            var litre = units.Single(u => u.EngineDisplacementUnitReference == "0");
            system.DisplacementUnit = units.Single(u => u.EngineDisplacementUnitReference == "2");
            // The system's unit is the new one and the argument is the previous one, so 18 in unit
            // 0 becomes 1098.427 in unit 2.
            _services.SIZ_UR14(system, litre);
            Assert.Equal(1098.427, system.Displacement);

            system.DisplacementUnit = litre;
            _services.SIZ_UR14(system, units.Single(u => u.EngineDisplacementUnitReference == "2"));
            // Converting back from unit 2 to unit 0 gives exactly 18 again.
            Assert.Equal(18, system.Displacement);

            // Moving to unit 1 converts nothing; it clears the starting power input and the
            // cranking current.
            system.DisplacementUnit = units.Single(u => u.EngineDisplacementUnitReference == "1");
            system.DisplacementStartingPower = 3;
            _services.SIZ_UR14(system, litre);
            Assert.Null(system.DisplacementStartingPower);
            Assert.Null(system.BaseCrankingCurrent);

            // The motor model overload stores the converted displacement as text, formatted the
            // way the double's ToString formats it in the current culture.
            var model = new MotorModel { Displacement = "18", DisplacementUnit = "2", BaseCurrent = "900" };
            _services.SIZ_UR14(model, "0");
            Assert.Equal(1098.427.ToString(), model.Displacement);
            // An unknown previous unit leaves the text unchanged.
            _services.SIZ_UR14(model, "9");
            Assert.Equal(1098.427.ToString(), model.Displacement);
            model.DisplacementUnit = "1";
            // Moving to unit 1 clears both the displacement and the base current text.
            _services.SIZ_UR14(model, "2");
            Assert.Null(model.Displacement);
            Assert.Null(model.BaseCurrent);
        }

        [Fact]
        public void MinimumCellVoltageAddsTheCableDrop()
        {
            var system = Starting();

            // Starting from the initialized 0.9, the two-metre cable option is expected to add
            // 0.03.
            system.DropinCable = DropinCable.C2Meters;
            _services.SIZ_UR11(system);
            Assert.Equal(0.93, system.MinimumCellVoltage);

            // A specific cable takes the cranking current, coefficient, length and area into
            // account, giving 0.92, and sets WithSpecificCable.
            system.DropinCable = DropinCable.Specific;
            system.BaseCrankingCurrent = 600;
            system.VoltageDropCoefficient = 1;
            system.CableLength = 2;
            system.CableArea = 50;
            _services.SIZ_UR11(system);
            Assert.Equal(0.92, system.MinimumCellVoltage);
            Assert.True(system.WithSpecificCable);

            // A zero cable area falls back to the plain 0.9.
            system.CableArea = 0;
            _services.SIZ_UR11(system);
            Assert.Equal(0.9, system.MinimumCellVoltage);
        }

        [Fact]
        public void IeeeVoltageLimitsFollowTheEditedField()
        {
            // The percentages derive the limits from the nominal voltage: 48 × (1 − 10%) = 43.2
            // and 48 × (1 + 15%) = 55.2, compared to six decimals.
            var system = new SystemIEEE { NominalSystemVoltage = 48, MinimumSystemVoltagePc = 10, MaximumSystemVoltagePc = 15 };

            _services.SetIEEEVoltage(system, "NominalSystemVoltage");
            Assert.Equal(43.2, system.MinimumSystemVoltage.Value, 6);
            Assert.Equal(55.2, system.MaximumSystemVoltage.Value, 6);
            Assert.True(system.DischargeTypeVNominalEnabled);

            // Editing an absolute limit enables the percentage fields.
            _services.SetIEEEVoltage(system, "MinimumSystemVoltage");
            Assert.True(system.SystemVoltagePcEnabled);

            // Clearing a percentage clears its voltage. The absolute fields are expected to be
            // disabled while the maximum percentage is still set, and enabled once both
            // percentages are null.
            system.MinimumSystemVoltagePc = null;
            _services.SetIEEEVoltage(system, "MinimumSystemVoltagePc");
            Assert.Null(system.MinimumSystemVoltage);
            Assert.False(system.SystemVoltageEnabled);

            system.MaximumSystemVoltagePc = null;
            _services.SetIEEEVoltage(system, "MaximumSystemVoltagePc");
            Assert.Null(system.MaximumSystemVoltage);
            Assert.True(system.SystemVoltageEnabled);

            // Without a nominal voltage, editing the maximum disables the percentage fields, and
            // editing the nominal disables the nominal-voltage discharge type.
            system.NominalSystemVoltage = null;
            system.MaximumSystemVoltage = 50;
            _services.SetIEEEVoltage(system, "MaximumSystemVoltage");
            Assert.False(system.SystemVoltagePcEnabled);
            _services.SetIEEEVoltage(system, "NominalSystemVoltage");
            Assert.False(system.DischargeTypeVNominalEnabled);
        }

        [Fact]
        public void PhotovoltaicLoadVoltagesFollowTheNominalVoltage()
        {
            var system = new SystemPhoto { PhotovoltaicNominalVoltageValue = "12" };

            // A nominal of 12 gives the default load limits 10.62 and 13.94, which pass
            // PhotoVoltageControl.
            _services.SetPhotoVoltaicVoltage(system, "PhotovoltaicNominalVoltageValue");
            Assert.Equal(10.62, system.MinimumLoadVoltage);
            Assert.Equal(13.94, system.MaximumLoadVoltage);
            Assert.True(_services.PhotoVoltageControl(system));

            // A −20% minimum gives 12 × (1 + 20%) = 14.4, above the 13.94 maximum, and the control
            // then returns false.
            system.MinimumLoadVoltagePc = -20;
            _services.SetPhotoVoltaicVoltage(system, "MinimumLoadVoltagePc");
            Assert.Equal(14.4, system.MinimumLoadVoltage);
            Assert.False(_services.PhotoVoltageControl(system));

            // A null maximum percentage keeps the previous maximum voltage. Once the maximum
            // voltage itself is null, the control passes again.
            system.MaximumLoadVoltagePc = null;
            _services.SetPhotoVoltaicVoltage(system, "MaximumLoadVoltagePc");
            Assert.Equal(13.94, system.MaximumLoadVoltage);
            system.MaximumLoadVoltage = null;
            Assert.True(_services.PhotoVoltageControl(system));
        }

        [Fact]
        public void TextValuesParseOrFallBack()
        {
            // Unparsable or null text gives 0. The integer parser returns 0 for 12.5 rather than
            // truncating it, and the nullable parser returns null for bad or empty text.
            Assert.Equal(12.5, _services.getDoubleValue("12.5"));
            Assert.Equal(0, _services.getDoubleValue("abc"));
            Assert.Equal(0, _services.getDoubleValue(null));
            Assert.Equal(12, _services.getIntegerValue("12"));
            Assert.Equal(0, _services.getIntegerValue("12.5"));
            Assert.Equal(7, _services.getNullableIntegerValue("7"));
            Assert.Null(_services.getNullableIntegerValue("x"));
            Assert.Null(_services.getNullableIntegerValue(""));
        }

        [Fact]
        public void CalculRatioSortsScoresAndPutsWarningsLast()
        {
            // With this Salesman user and a Full licence the ratios are expected to be visible;
            // with the Local licence below they are all hidden.
            var user = new User { Preference = new Preference { PriceList = "P1" }, Profile = new Profile { ProfileName = "Salesman" } };
            var warning = new Configuration { CellsPrice = 50, HasWarning = true };
            var system = new SystemLayout { SystemType = SystemType.Block };
            foreach (var price in new[] { 150.0, 100, 120 })
            {
                system.Configurations.Add(new Configuration { CellsPrice = price });
            }
            system.Configurations.Add(warning);

            // Ascending by price puts the warning configuration last, with its price replaced by
            // 1e9. Each ratio is price over the lowest price of 100, so 120 / 100 = 1.2 and 1e9 /
            // 100 = 10000000, and the warning's ratio is hidden.
            _services.CalculRatio(system, null, "CellsPrice", "Ascending", LicenceType.Full, user);
            Assert.Equal(new[] { 100, 120, 150, 1e9 }, system.Configurations.Select(c => c.CellsPrice).ToArray());
            Assert.Equal(new[] { 1m, 1.2m, 1.5m, 10000000m }, system.Configurations.Select(c => c.Ratio).ToArray());
            Assert.Equal(new[] { true, true, true, false }, system.Configurations.Select(c => c.IsRatioVisible).ToArray());
            Assert.Equal("Ascending", system.SortedDirection);

            // Descending reverses the order, but the ratio base stays the lowest price: 150 / 100
            // = 1.5.
            _services.CalculRatio(system, null, "CellsPrice", "Descending", LicenceType.Local, user);
            Assert.Equal(new[] { 1e9, 150, 120, 100 }, system.Configurations.Select(c => c.CellsPrice).ToArray());
            Assert.Equal(1.5m, system.Configurations[1].Ratio);
            Assert.All(system.Configurations, c => Assert.False(c.IsRatioVisible));

            var ieee = new SystemIEEE { SystemType = SystemType.IEEE, IsWithoutFullChargeVisible = true };
            ieee.Configurations.Add(new ConfigurationIEEE { CellsPrice = 80 });
            ieee.Configurations.Add(new ConfigurationIEEE { CellsPrice = 100, Floating = true });
            // In this IEEE system the base is the Floating configuration rather than the cheaper
            // one, so 80 / 100 = 0.8.
            _services.CalculRatio(ieee, null, "CellsPrice", "Ascending", LicenceType.Full, user);
            Assert.Equal(new[] { 0.8m, 1m }, ieee.Configurations.Select(c => c.Ratio).ToArray());

            // topping-up intervals: a longer one is better
            ieee.Configurations = new EntityCollection<Configuration> { new ConfigurationIEEE { BatteryToppingUp = 8, Floating = true }, new ConfigurationIEEE { BatteryToppingUp = 10, Floating = true } };
            // The ratio is the best value over each value, so the shorter interval gets 10 / 8 =
            // 1.25.
            _services.CalculRatio(ieee, null, "BatteryToppingUp", "Descending", LicenceType.Full, user);
            Assert.Equal(new double?[] { 10, 8 }, ieee.Configurations.Select(c => ((ConfigurationIEEE)c).BatteryToppingUp).ToArray());
            Assert.Equal(new[] { 1m, 1.25m }, ieee.Configurations.Select(c => c.Ratio).ToArray());
        }

        [Fact]
        public void FourElementConfigurationTakesItsCellsFromTheBlocksAndAConnector()
        {
            var configuration = new Configuration();
            // EL-A1 gives 4 cells and a Flexible connector between rows. EL-B1 with 6 passed in
            // keeps 6 cells and gets a Conventional connector.
            _services.Configure4ElementConfig(_data.Element("EL-A1"), configuration);
            Assert.Equal(4, configuration.CellsNumber);
            Assert.Equal("Flexible", configuration.ConnectorBetweenRow.CellVariantId);

            var frontAccess = new Configuration();
            _services.Configure4ElementConfig(_data.Element("EL-B1"), frontAccess, null, 6);
            Assert.Equal(6, frontAccess.CellsNumber);
            Assert.Equal("Conventional", frontAccess.ConnectorBetweenRow.CellVariantId);

            var bare = new Configuration();
            // An element not in the reference data, with one block of index 2, gets 8 cells and no
            // connector.
            var element = new Element { EquippedElementPartNumber = "NONE", Blocks = new List<Block> { new Block { BlockIndex = 2 } }, WiringPrinciple = _data.Context.LstWiringPrinciples[0] };
            _services.Configure4ElementConfig(element, bare);
            Assert.Equal(8, bare.CellsNumber);
            Assert.Null(bare.ConnectorBetweenRow);
        }

        [Fact]
        public void VirtualStandKeepsTheConfigurationCellCount()
        {
            var configuration = new Configuration { CellsNumber = 12 };

            // The virtual stand keeps the 12 cells already on the configuration and attaches the
            // element.
            _services.ConfigureVirtualStand(_data.Element("EL-A1"), configuration, null);

            Assert.Equal(12, configuration.CellsNumber);
            Assert.Equal("EL-A1", configuration.Element.EquippedElementPartNumber);
        }

        [Fact]
        public void ParametersConvertOrFallBackToTheDefault()
        {
            // The stored width of 900 wins over the default of 813, also through a nullable type
            // argument. The height expectations equal the defaults passed in.
            Assert.Equal(900, _services.GetParameter(SystemServices.par_IMAGE_WIDTH_RDLC, 813));
            Assert.Equal((int?)900, _services.GetParameter<int?>(SystemServices.par_IMAGE_WIDTH_RDLC, null));
            Assert.Equal(1750, _services.GetParameter(SystemServices.par_IMAGE_HEIGHT_RDLC, 1750));
            Assert.Equal(600, _services.GetParameter(SystemServices.par_IMAGE_HEIGHT_WPF, 600));
        }

        [Fact]
        public void ElectrolyteReferenceFollowsTheVariant()
        {
            var types = new List<ElectrolyteType> { new ElectrolyteType { ElectrolyteTypeReference = "E1", Cold = "E1C", Warm = "E1W" } };
            var range = new CellRange { ElectrolyteTypeReference = "E1" };

            // Cold and Warm variants pick the matching column of the electrolyte type. Any other
            // variant, or a null one, keeps the range's own reference, and so does a reference
            // missing from the list.
            Assert.Equal("E1C", SystemServices.GetElectrolyteReference(types, range, new CellVariant { CellVariantId = "Cold" }));
            Assert.Equal("E1W", SystemServices.GetElectrolyteReference(types, range, new CellVariant { CellVariantId = "Warm" }));
            Assert.Equal("E1", SystemServices.GetElectrolyteReference(types, range, new CellVariant { CellVariantId = "Other" }));
            Assert.Equal("E1", SystemServices.GetElectrolyteReference(types, range, null));
            Assert.Equal("E9", SystemServices.GetElectrolyteReference(types, new CellRange { ElectrolyteTypeReference = "E9" }, new CellVariant { CellVariantId = "Cold" }));
        }

        [Fact]
        public void ProjectDataIsCopiedOntoConfigurationsAndRemoved()
        {
            var configs = new List<Configuration> { new Configuration(), new Configuration() };

            // Project name, reference and customer name are copied onto each configuration, and
            // removing them sets all three back to null.
            _services.SetProjectDataInConfig(configs, new Project { ProjectName = "Plant", ProjectReference = "R1", CustomerName = "ACME" });
            Assert.All(configs, c => Assert.Equal("Plant|R1|ACME", c.ProjectName + "|" + c.ProjectReference + "|" + c.Customer));

            _services.RemoveProjectDataFomConfig(configs);
            Assert.All(configs, c => Assert.Null(c.ProjectName ?? c.ProjectReference ?? c.Customer));
        }

        [Fact]
        public void ServiceModuleNeedsAccessAndAnIntelliConnectAccessory()
        {
            var system = new SystemLayout();
            system.Configurations.Add(new Configuration { CellRange = new CellRange { DesignResponsible = 1 } });
            system.Configurations.Add(new Configuration { CellRange = new CellRange { DesignResponsible = 2 } });

            // With access granted, only the configuration whose range has DesignResponsible 1 gets
            // the service module enabled, though both get the config flags. Without access,
            // neither has it enabled.
            _services.SetServiceModuleAcccess(true, system, _data.Context.LstAccessories, _data.Context);
            Assert.Equal(new[] { true, false }, system.Configurations.Select(c => c.IsServiceModuleEnabled).ToArray());
            Assert.All(system.Configurations, c => Assert.True(c.IsServiceModuleConfig && c.IsServiceModuleConfigEnabled));

            _services.SetServiceModuleAcccess(false, system, _data.Context.LstAccessories, _data.Context);
            Assert.All(system.Configurations, c => Assert.False(c.IsServiceModuleEnabled));
        }

        [Fact]
        public void ComparisonSetsFloatingAndFullyChargedStates()
        {
            // Built with the same brand and context as the sizing services, but with null in place
            // of the database services.
            var comparison = new ComparaisonService(Entities.Brand.Basics, _data.Brand, _data.Context, null);
            var module = new PerformanceCurveModule { CellRange = _data.Context.LstCellRange.Single(c => c.RangePartNumber == "CR-B") };

            // Range CR-B offers floating but not fully charged; range CR-A offers fully charged.
            comparison.SetCellRangeFullyChargedFloating(module);
            Assert.True(module.CellRangeHasFloating);
            Assert.False(module.CellRangeHasFullyCharged);
            module.CellRange = _data.Context.LstCellRange.Single(c => c.RangePartNumber == "CR-A");
            comparison.SetCellRangeFullyChargedFloating(module);
            Assert.True(module.CellRangeHasFullyCharged);

            // A true first flag sets floating, and the second flag decides whether the floating
            // option stays enabled. A false first flag with a true second one selects fully
            // charged instead. Both false, or a null range, clears all three.
            comparison.SetFullyChargeFloating(module, true, true);
            Assert.True(module.IsFloatingEnabled && module.IsFloating && !module.IsFullyCharged);
            comparison.SetFullyChargeFloating(module, true, false);
            Assert.True(!module.IsFloatingEnabled && module.IsFloating && !module.IsFullyCharged);
            comparison.SetFullyChargeFloating(module, false, true);
            Assert.True(!module.IsFloatingEnabled && !module.IsFloating && module.IsFullyCharged);
            comparison.SetFullyChargeFloating(module, false, false);
            Assert.False(module.IsFloatingEnabled || module.IsFloating || module.IsFullyCharged);
            module.CellRange = null;
            comparison.SetFullyChargeFloating(module, true, true);
            Assert.False(module.IsFloatingEnabled || module.IsFloating || module.IsFullyCharged);
        }

        [Fact]
        public void OldDocumentsGetTheCurrentOilReferences()
        {
            // SAE30 is a reference that the mapping rewrites, and MYOIL is one it does not know.
            const string xml = "<a><OilTypeReference>SAE30</OilTypeReference><OilTypeReference>MYOIL</OilTypeReference></a>";

            // The 3.5.6 document gets its known reference rewritten and the unknown one kept,
            // while the 3.5.7 document is returned unchanged.
            Assert.Equal("<a><OilTypeReference>SAE 30</OilTypeReference><OilTypeReference>MYOIL</OilTypeReference></a>", FormatVersionService.ProcessXml(xml, new Version(3, 5, 6)));
            Assert.Equal(xml, FormatVersionService.ProcessXml(xml, new Version(3, 5, 7)));
            // The mapper returns a current reference as it stands, and null for an unknown one.
            Assert.Equal("SAE 40", OldOilTypeReferenceMapper.Get("SAE 40"));
            Assert.Null(OldOilTypeReferenceMapper.Get("MYOIL"));
        }
    }
}
