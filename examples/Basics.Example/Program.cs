// Example: plays the desktop application's part with the library's public calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using Basics.Customer.Business;
using Basics.Customer.DataAccess.RefData;
using Basics.Entities;
using Microsoft.Win32;

namespace Basics.Example
{
    public static class Program
    {
        /// <summary>
        /// Takes a database from the first argument if one is given, or else builds a small one. It
        /// then reads the brand, checks the licence, sizes one starting case and exports its part
        /// list. Returns 0 on success and 1 when the licence type stops the run.
        /// </summary>
        public static int Main(string[] args)
        {
            // The database path comes from RefDataServices itself. Both branches below write the
            // file there before anything reads it.
            var refData = new RefDataServices(new SecureString(), Brand.Basics);
            if (args.Length > 0)
            {
                // Backslashes become forward slashes before GetDirectoryName, so the folder part
                // is found where '/' is the separator. CreateDirectory does nothing when the
                // folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(refData.DatabasePath.Replace('\\', '/')));
                // Overwrite is true, so a database left by an earlier run is replaced.
                File.Copy(args[0], refData.DatabasePath, true);
            }
            else
            {
                BuildDatabase(refData.DatabasePath);
            }

            BrandInfo brand = refData.LoadBrandInfo();
            Console.WriteLine("Brand: {0}, database valid: {1}", brand, refData.CheckDatabase());

            // The key and IV go in as SecureString values built by Secret, together with the brand
            // info just loaded.
            var security = new SecurityServices(Secret("example-key"), Secret("example-iv"), Brand.Basics, brand);
            // The installer leaves the encrypted install information in the registry.
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\BaSiCs\Basics"))
            {
                // The as cast gives null when the value is missing or not a string. A fresh value
                // is written whenever decrypting what is there yields null.
                if (security.DecryptString(key.GetValue("InstallInfos") as string) == null)
                {
                    // Stores "INIT:" plus the current UTC time in the RFC 1123 "r" format,
                    // encrypted by the same SecurityServices instance that reads it back.
                    key.SetValue("InstallInfos", security.EncryptString("INIT:" + DateTime.UtcNow.ToString("r")));
                }
            }
            LicenceType licence = security.CheckLicenceValidity();
            Console.WriteLine("Licence: {0}, expires {1:d}", licence, security.GetLicenseInfo().ExpirationDate);
            // Only Evaluation and Full go on; any other licence type ends the run with exit code
            // 1.
            if (licence != LicenceType.Evaluation && licence != LicenceType.Full)
            {
                Console.WriteLine("The licence is {0}: request an activation to go on.", licence);
                return 1;
            }

            User user = security.LoadUserData();
            // The profile and preference come from the user data just loaded, and the second
            // argument is passed as null.
            var context = refData.LoadRefData(user.Profile, null, user.Preference);

            var systems = new SystemServices(Brand.Basics, brand, context, refData);
            var starting = new SystemStarting { SystemType = SystemType.Starting };
            // The order matters. The case is initialized first, SIZ_UR12 then gets the motor model
            // the case holds, and DropinCable is set before SIZ_UR15 so that call sees the cable
            // choice.
            systems.IntializeSystem(starting);
            systems.SIZ_UR12(starting.MotorModel);
            starting.DropinCable = DropinCable.C2Meters;
            systems.SIZ_UR15(starting);
            Console.WriteLine("Motor {0} {1}: model cranking current {2} A, case cranking current {3} A",
                starting.Manufacturer.StartingManufacturerDesignation, starting.MotorModel.StartingModelReference,
                starting.MotorModel.BaseCrankingCurrent, starting.BaseCrankingCurrent);
            Console.WriteLine("Standard {0}: {1} cells, minimum cell voltage {2} V, oil {3} ({4} to {5} °C)",
                starting.SizingStandard.SizingStandardReference, starting.NumberOfCells, starting.MinimumCellVoltage,
                starting.OilType.OilTypeReference, starting.OilTemperatureMin, starting.OilTemperatureMax);

            // First throws if the reference data holds no element. The database built below holds
            // exactly one.
            Element element = context.LstElements.First();
            var partList = new PartList
            {
                OrderPartListID = 1,
                OrderPartListReference = "EXAMPLE-001",
                BattSysLabel = "BATT-1",
                BattSysQuantity = 1,
                EquippedElementQuantity = starting.NumberOfCells ?? 0,
                ChargeStateReference = StateOfCharge.FreshWet,
                Details = new List<PartListRow>
                {
                    new PartListRow { Type = PartListRowType.ForwardAsAccountSold, PartNumber = element.EquippedElementPartNumber, Description = element.EquippedElementDesignation, Quantity = starting.NumberOfCells ?? 0, PartListNumber = 1, LineNumber = 1 }
                }
            };
            // Passed by ref: the export sets the path of the file it wrote, and the next lines
            // print and read that file.
            string fullPath = null;
            // Writes under a BasicsExample folder in the temp directory. The invariant culture is
            // passed, so any culture-dependent formatting inside does not vary with the machine's
            // settings.
            new PartListService(Brand.Basics, brand, context).ExportRowTo3M(CultureInfo.InvariantCulture, new Project { ProjectReference = "EXAMPLE" },
                Path.Combine(Path.GetTempPath(), "BasicsExample"), null, partList, 1, ref fullPath);
            Console.WriteLine("Part list exported to {0}:", fullPath);
            Console.Write(File.ReadAllText(fullPath));
            return 0;
        }

        private static SecureString Secret(string text)
        {
            // Filled one character at a time, since SecureString has no constructor that takes a
            // string.
            var secret = new SecureString();
            foreach (char c in text) secret.AppendChar(c);
            return secret;
        }

        // A small reference database: brand, profile, a cell range with an element, a stand, parameters,
        // translations and the starting reference data.
        private static void BuildDatabase(string path)
        {
            // The folder is created first because File.Delete throws when the folder is missing
            // but not when only the file is. That way a first run and a rerun both start from no
            // file.
            Directory.CreateDirectory(Path.GetDirectoryName(path.Replace('\\', '/')));
            File.Delete(path);
            // The using block disposes the repository once all rows are added.
            using (var repo = new MainDataRepository(path, string.Empty))
            {
                repo.Create(new BrandInfo { BrandCode = "Basics", BrandName = "BaSiCs", EmailLicenseManager = "licences@example.com", ExtensionSuffixChar = "s" });
                repo.Create(new Profile { ProfileID = 7, ProfileName = "Small customer", CustomerProfile = true });
                repo.AddRange(new List<Parameter> { new Parameter { ParCode = "1", ParValue = "3.6.0" }, new Parameter { ParCode = "2", ParValue = "2026-01-15" } });
                repo.AddRange(new List<Translation> { new Translation { TranslationID = 1, TranslationKey = "Stand", CultureName = "fr", TranslationValue = "Chassis" } });
                repo.Create(new CellRange { RangePartNumber = "CR-SBH", RangeCode = "SBH", BrandReference = "Basics", Active = true });
                // The element names its range by the same RangePartNumber and code as the cell
                // range above.
                repo.Create(new Element { EquippedElementPartNumber = "SBH-11", EquippedElementDesignation = "SBH 11", RangePartNumber = "CR-SBH", Range = "SBH" });
                repo.Create(new StandModel { StandModelPartNumber = "SM-1", StepRowString = "Row" });
                // The stand length refers to the stand model by its part number SM-1.
                repo.Create(new StandLength { StandPartNumber = "ST-1", LoadCode = 1, StandModelPartNumber = "SM-1", Length = 1000 });
                repo.Create(new Manufacturer { StartingManufacturerReference = "CAT", StartingManufacturerDesignation = "Caterpillar" });
                // The motor model refers to the manufacturer by its reference, and its
                // displacement, voltage and number are stored as strings.
                repo.Create(new MotorModel { StartingManufacturerReference = "CAT", StartingModelReference = "C18", Displacement = "18", DisplacementUnit = "0", Voltage = "24", Number = "1" });
                repo.Create(new MotorType { MotorTypeReference = "0", MotorTypeDesignation = "Unknown" });
                repo.Create(new EngineDisplacementUnit { EngineDisplacementUnitReference = "0" });
                repo.Create(new StarterMotorVoltage { StarterMotorVoltageValue = 24, StarterMotorVoltageDesignation = "24", SizingStandardCellNumber = 20 });
                repo.Create(new StarterMotorsNumber { StarterMotorsNumberReference = "1", StarterMotorsNumberDesignation = "One" });
                // The standard refers to the starter motors number by its reference "1", and names
                // its charge method as a string.
                repo.Create(new SizingStandard { SizingStandardReference = "STD", SizingStandardOrder = 1, StartingChargeMethod = "Floating", OilTypeReference = "SAE30", SizingStandardBatteryTemperature = -18, CrankTime = 30, SizingStandardEfficiency = 60, Charge = 80, UseMotorVoltageCellsNumber = true, NominalSystemVoltagePc = 75, StarterMotorsNumberReference = "1" });
                repo.Create(new OilType { OilTypeReference = "SAE 30", OilTypeTemperature = 0, Active = true, OilTypeMinTemprature = -10, OilTypeMaxTemprature = 30 });
                repo.Create(new StartingCoefficient { StartingCoefficientReference = "0-2", Coefficient0 = 100, Coefficient1 = 20, Coefficient2 = 0.5 });
            }
        }
    }
}
