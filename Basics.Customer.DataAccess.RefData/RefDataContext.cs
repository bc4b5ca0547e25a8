/*
 * Entity Framework model of a SQLite reference-data database, tying each entity class to a table
 * and its key. The parameterless constructor opens the database named RefData.sqlite and creates
 * it when missing. The three-argument constructor builds an SQLite connection from a file and an
 * optional password, then forces initialization. When EF first builds the model, OnModelCreating
 * drops pluralizing and declares keys, store-generation rules, optional links, nullable columns
 * and memory-only members. It then registers a RefDataInitializer built on the same model builder.
 * Any key or mapping change here changes the schema the SQLite file must have.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Reflection;
using Basics.Entities;
using System.Data.Entity.ModelConfiguration.Configuration;
using Basics.Customer.DataAccess.RefData;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.SQLite;

namespace Basics.Customer.DataAccess.RefData
{
    /// <summary>
    /// Each DbSet exposes one table. Because pluralizing is removed below, a table takes the entity
    /// class name, not the property name: ElectrolyteTypes reads table ElectrolyteType, and
    /// Translation reads table Translation.
    /// </summary>
    public class RefDataContext : DbContext
    {
        public DbSet<ElectrolyteType> ElectrolyteTypes { get; set; }
        public DbSet<Electrolyte> Electrolytes { get; set; }
        public DbSet<Oil> Oils { get; set; }
        public DbSet<OilType> OilTypes { get; set; }
        public DbSet<StartingCoefficient> StartingCoefficients { get; set; }
        public DbSet<StandModel> StandModels { get; set; }
        public DbSet<ManufacturedFactory> ManufacturedFactories { get; set; }
        public DbSet<StandLength> StandLengths { get; set; }
        public DbSet<Element> Elements { get; set; }
        public DbSet<CellDataSheet> CellDataSheets { get; set; }
        public DbSet<SunPerformance> SunPerformances { get; set; }
        public DbSet<CellRange> CellRanges { get; set; }
        public DbSet<Connector> Connectors { get; set; }
        public DbSet<Block> Blocks { get; set; }
        public DbSet<Acceleration> Accelerations { get; set; }
        public DbSet<Picture> Pictures { get; set; }
        public DbSet<Parameter> Parameters { get; set; }
        public DbSet<Price> Prices { get; set; }
        public DbSet<Translation> Translation { get; set; }
        public DbSet<Language> Languages { get; set; }
        public DbSet<PackedType> PackedTypes { get; set; }
        public DbSet<ChargeState> ChargeStates { get; set; }
        public DbSet<ElementStandModel> ElementStandModels { get; set; }
        public DbSet<Manufacturer> Manufacturers { get; set; }
        public DbSet<StarterMotorVoltage> StarterMotorVoltages { get; set; }
        public DbSet<StarterMotorsNumber> StarterMotorsNumbers { get; set; }
        public DbSet<EngineDisplacementUnit> EngineDisplacementUnits { get; set; }
        public DbSet<MotorModel> MotorModels { get; set; }
        public DbSet<MotorType> MotorTypes { get; set; }
        public DbSet<SizingStandard> SizingStandards { get; set; }
        public DbSet<BackUpTime> BackUpTimes { get; set; }
        public DbSet<Temperature> Temperatures { get; set; }
        public DbSet<PhotovoltaicNominalVoltage> PhotovoltaicNominalVoltages { get; set; }
        public DbSet<KtFactor> KtFactors { get; set; }
        public DbSet<KtCharging> KtChargings { get; set; }
        public DbSet<TemperatureFactor> TemperatureFactors { get; set; }
        public DbSet<BrandInfo> BrandInfos { get; set; }
        public DbSet<Competitor> Competitors { get; set; }
        public DbSet<Country> Countries { get; set; }
        public DbSet<Accessory> Accessories { get; set; }
        public DbSet<AccessoryType> AccessoryTypes { get; set; }
        public DbSet<Test> Tests { get; set; }
        public DbSet<Documentation> Documentations { get; set; }
        public DbSet<Linkedtofactory> Linkedtofactory { get; set; }
        public DbSet<Profile> Profiles { get; set; }
        public DbSet<CellVariant> CellVariants { get; set; }
        public DbSet<CellVariantType> CellVariantTypes { get; set; }
        public DbSet<StandLegDistance> StandLegDistances { get; set; }
        public DbSet<StandModelType> StandModelTypes { get; set; }
        public DbSet<StandModelVariant> StandModelVariants { get; set; }
        public DbSet<StandModelVariantStandModel> StandModelVariantStandModels { get; set; }
        public DbSet<WiringPrinciple> WiringPrinciples { get; set; }
        public DbSet<BLCDocumentType> BLCDocumentTypes { get; set; }
        public DbSet<BLCDocumentTypeSecProfile> BLCDocumentTypeSecProfiles { get; set; }
        public DbSet<StandEQRacksLoad> StandEQRacksLoads { get; set; }
        public DbSet<StandRacksLoad> StandRacksLoads { get; set; }
        public DbSet<LayoutStartEndPosition> LayoutStartEndPositions { get; set; }
        public DbSet<StandPlacement> StandPlacements { get; set; }
        public DbSet<ContainerMaterial> ContainerMaterials { get; set; }

        public DbSet<TcoOperationType> TcoOperationTypes { get; set; }
        public DbSet<TcoOperationFrequency> TcoOperationFrequencys { get; set; }
        public DbSet<TcoInterventionCost> TcoInterventionCosts { get; set; }
        public DbSet<TcoOperation> TcoOperations { get; set; }
        /// <summary>
        /// Property name and type differ here: the set is called TcoCellRangeOperations, but its
        /// rows come from the TcoStandardOperation table, keyed by TcoStandardOperationReference.
        /// </summary>
        public DbSet<TcoStandardOperation> TcoCellRangeOperations { get; set; }
        public DbSet<TcoStandardOperationDetail> TcoStandardOperationDetails { get; set; }

        public DbSet<ServiceTime> ServiceTime { get; set; }
        public DbSet<ServiceTimeStorage> ServiceTimeStorage { get; set; }
        /// <summary>
        /// Same entity type that the trace service contract takes as an array; rows are keyed by
        /// IdTrace.
        /// </summary>
        public DbSet<StandAloneTrace> StandAloneTraces { get; set; }
        public DbSet<BLCModelParameter> BLCModelParameters { get; set; }

        public DbSet<TerminalPlate> TerminalPlates { get; set; }
        public DbSet<Terminal> Terminals { get; set; }
        public DbSet<TerminalPlateCoverKit> TerminalPlateCoverKits { get; set; }
        public DbSet<LayoutDirection> LayoutDirections { get; set; }
        public DbSet<CRMApplication> CRMApplications { get; set; }
        public DbSet<CRMMarket> CRMMarkets { get; set; }

        public DbSet<CRMSegment> CRMSegments { get; set; }
        public DbSet<CRMSegmentApplication> CRMSegmentApplications { get; set; }

        /// <summary>
        /// Mapped like any other table, with the three-part key set in OnModelCreating. The
        /// property name does not affect the table name, which stays BLCStandParametersView.
        /// </summary>
        public DbSet<BLCStandParametersView> ViewBLCStandParameters { get; set; }
        public DbSet<BLCStandParameters> BLCStandParameters { get; set; }

        /// <summary>
        /// ModuleBasics rows are keyed by ModuleId, and the store does not generate its values.
        /// </summary>
        public DbSet<ModuleBasics> Modules { get; set; }

        public DbSet<VentType> VentTypes { get; set; }

        public DbSet<ContainerProtection> ContainerProtections { get; set; }


        /// <summary>
        /// Générateur du contexte d'accès pour les données des tables de référenciels ... qu'il crée aussi le cas échéant !
        /// </summary>
        public RefDataContext() : base("RefData.sqlite")
        {
            // The string given to the base constructor names the database, and Exists reports on
            // that database. An existing database is used as found, so its tables must already
            // match this model. Create builds the schema from the model only when nothing is
            // there.
            if (!Database.Exists()) //on cré la base si elle n'existe pas
            {
                Database.Create();
            }
        }

        /// <summary>
        /// Context over the SQLite file; an empty password opens the file without encryption. The file may have
        /// been replaced since the last context on it (downloads, copies), so the initializer checks it each time.
        /// </summary>
        public RefDataContext(string fileName, string password, bool contextOwnsConnection)
            : base(CreateConnection(fileName, password), contextOwnsConnection)
        {
            // Passing true runs the initializer for this instance even if it already ran for
            // RefDataContext earlier in the process; false would skip it after the first context
            // of this type.
            Database.Initialize(true);
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists. A
        /// null or empty password leaves Password unset. For example, ("ref.sqlite", null) gives a
        /// connection string with only the data source, while ("ref.sqlite", "x") also carries the
        /// password. The connection is returned unopened; with contextOwnsConnection true,
        /// disposing the context also disposes it.
        /// </summary>
        private static DbConnection CreateConnection(string fileName, string password)
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = fileName };
            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }
            return new SQLiteConnection(builder.ConnectionString);
        }

        /// <summary>
        /// EF calls this once per context type, when the model is first needed, and reuses the
        /// cached model afterward. These mappings, and the initializer registered at the end with
        /// this same model builder, therefore take effect once per process rather than once per
        /// instance.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {

            // Without this, EF would look for pluralized tables such as StandModels. With it, each
            // table name equals its entity class name and must match the SQLite file.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            base.OnModelCreating(modelBuilder);

           
            #region BLC Standalone

            // StandModel uses its part number as a natural key, so EF's Id naming convention plays
            // no part and each inserted stand model needs a unique part number.
            modelBuilder.Entity<StandModel>().HasKey(obj => new { obj.StandModelPartNumber });

            // Three separate optional links to Picture, each with its own foreign key property.
            // WithMany() with no argument leaves Picture without a collection back to stand
            // models. Optional links need nullable key properties, so a stand model can carry zero
            // to three pictures.
            modelBuilder.Entity<StandModel>().HasOptional<Picture>(sm => sm.Picture).WithMany().HasForeignKey(sm => sm.PictureID_1);
            modelBuilder.Entity<StandModel>().HasOptional<Picture>(sm => sm.Picture_2).WithMany().HasForeignKey(sm => sm.PictureID_2);
            modelBuilder.Entity<StandModel>().HasOptional<Picture>(sm => sm.Picture_3).WithMany().HasForeignKey(sm => sm.PictureID_3);

            // Ignored members get no column: they are not saved, and after a load they hold only
            // the class defaults.
            modelBuilder.Entity<StandModel>().Ignore(obj => obj.IsManufacturerDataLoaded);
            modelBuilder.Entity<StandModel>().Ignore(obj => obj.NbRowsDisplay);

            modelBuilder.Entity<ElectrolyteType>().HasKey(obj => new { obj.ElectrolyteTypeReference });
            modelBuilder.Entity<Electrolyte>().HasKey(obj => new { obj.ElectrolytePartNumber });
            modelBuilder.Entity<Oil>().HasKey(obj => new { obj.OilPartNumber });
            // Two-part key: one OilTypeReference can appear once per OilTypeTemperature. Find
            // takes both values in the order declared here, reference first.
            modelBuilder.Entity<OilType>().HasKey(obj => new { obj.OilTypeReference, obj.OilTypeTemperature });
            modelBuilder.Entity<StartingCoefficient>().HasKey(obj => new { obj.StartingCoefficientReference });

            modelBuilder.Entity<ManufacturedFactory>().HasKey(obj => new { obj.ManufacturedFactoryId });
            // Identity lets the store assign ManufacturedFactoryId on insert. EF reads the new
            // value back after SaveChanges, and any value set before the insert is not sent.
            modelBuilder.Entity<ManufacturedFactory>().Property(obj => obj.ManufacturedFactoryId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<ManufacturedFactory>().Ignore(obj => obj.FactoryReference);


            // A stand part number repeats once per LoadCode, and only the pair identifies a row.
            modelBuilder.Entity<StandLength>().HasKey(obj => new { obj.StandPartNumber, obj.LoadCode });
            modelBuilder.Entity<StandLength>().HasMany<ManufacturedFactory>(s => s.ManufacturedFactories);
            // These three ids have no columns, so they live in memory only and are empty again
            // after a reload.
            modelBuilder.Entity<StandLength>().Ignore(obj => obj.OrderPartListID);
            modelBuilder.Entity<StandLength>().Ignore(obj => obj.OrderPartListStandLengthID);
            modelBuilder.Entity<StandLength>().Ignore(obj => obj.OrderID);
            
            modelBuilder.Entity<Element>().HasKey(obj => new { obj.EquippedElementPartNumber });
            modelBuilder.Entity<Element>().HasMany<Block>(e => e.Blocks);
            modelBuilder.Entity<Element>().HasMany<ElementStandModel>(e => e.ElementStandModels);
            modelBuilder.Entity<Element>().HasMany<Connector>(e => e.Connectors);
            modelBuilder.Entity<Element>().HasMany<CellCellVariant>(e => e.CellCellVariants);

            // The nine Element members from here to VariantBlocksLength and IsSelected have no
            // columns; nothing loaded from the database fills them.
            modelBuilder.Entity<Element>().Ignore(obj => obj.IsFloating);
            modelBuilder.Entity<Element>().Ignore(obj => obj.IsFloatingLabel);
            modelBuilder.Entity<Element>().Ignore(obj => obj.IsFullyChargedLabel);
            modelBuilder.Entity<Element>().Ignore(obj => obj.ContainerMaterial);
            modelBuilder.Entity<Element>().Ignore(obj => obj.BlockHandle);
            modelBuilder.Entity<Element>().Ignore(obj => obj.VentType);
            modelBuilder.Entity<Element>().Ignore(obj => obj.VariantBlock);
            modelBuilder.Entity<Element>().Ignore(obj => obj.VariantBlocksLength);
            modelBuilder.Entity<Element>().Ignore(obj => obj.IsSelected);

            // Keyed by the same property name as Element, so there is at most one data sheet row
            // per part number. No relationship between the two is configured here.
            modelBuilder.Entity<CellDataSheet>().HasKey(obj => new { obj.EquippedElementPartNumber });
            // The data sheet's spare parts, images, performances, Kt factors, range, language tag
            // and paging flag, set in the lines below, are all left out of the table.
            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.SpareParts);
            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.Image4Cells);

            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.Performances);
            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.PerformancesCP);

            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.KtFactor);
            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.KtFactorCP);

            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.CellRange);

            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.LanguageTag);

            modelBuilder.Entity<CellDataSheet>().Ignore(obj => obj.MultiPaging);

            modelBuilder.Entity<SunPerformance>().HasKey(obj => new { obj.SunPerdId });
            // If SunPerdId is an integer, EF would by convention generate it in the store. None
            // means each insert must carry its own id, so a row added with 7 is stored as 7.
            modelBuilder.Entity<SunPerformance>().Property(obj => obj.SunPerdId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // Each property listed below may be NULL in a row, so ranges without ventilation,
            // heat, CO2 or photovoltaic figures still map. Properties not listed keep EF's default
            // nullability for their type.
            modelBuilder.Entity<CellRange>().HasKey(e => new { e.RangePartNumber });
            modelBuilder.Entity<CellRange>().HasMany<Element>(e => e.Elements);
            modelBuilder.Entity<CellRange>().Property(e => e.IsVentilation).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationFloatingMinVoltage).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationFloatingMaxVoltage).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationBoostMinVoltage).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationBoostMaxVoltage).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationCommissioningValue).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.Ventilationfs).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationIfloat).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationIgas).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationIboost).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationRecombinationRateFloat).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationRecombinationRateBoost).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationRecombinationRateCommis).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationFullyCharged150V20C).IsOptional();        
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationFullyCharged155V20C).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationFullyCharged160V20C).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.IsPhotovoltaic).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.DisplayPerformaneceCC).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.DisplayPerformaneceCP).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.HeatDissipationIfl).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.HeatDissipationRv).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationFloatCurrentA).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.VentilationFloatCurrentB).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.MaximumSizingTime).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.MinimumSizingTime).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.EnvironCO2Constant).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.EnvironCO2Usephase).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.EnvironCO2Usephase).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.AvailableEnvironment).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.L0).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.T0).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.T1).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.CellsPerBlock).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.CellsNumberConstant).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.DesignResponsible).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.StateOfChargeDefaultValue).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.PhotoVoltaicEndOfLifeCapacity).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.PhotoVoltaicBatteryRechargeInefficiency).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.PhotoVoltaicSizingTimeLimit).IsOptional();
            modelBuilder.Entity<CellRange>().Property(e => e.MaxDoD).IsOptional();
            

            // A connector row is identified by element part number, wiring principle and handle
            // together, so the same handle can appear under another element or principle.
            modelBuilder.Entity<Connector>().HasKey(obj => new { obj.EquippedElementPartNumber, obj.WiringPrincipleId, obj.Handle });
            modelBuilder.Entity<Block>().HasKey(obj => new { obj.PartNumber });


            // BrankApplication has no DbSet, but configuring it here still adds it to the model,
            // where Set<BrankApplication>() reaches it. The same holds for OverCharge, TempFactor,
            // KRate, CellCellVariant, PackingBoxe, PackingItemQuantity, StandTypeCell and
            // CellProfileModuleFilterRow.
            modelBuilder.Entity<BrankApplication>().HasKey(obj => new { obj.BrankApplicationID });
            // The acceleration value itself is the key, so each value exists once, and Find takes
            // the value.
            modelBuilder.Entity<Acceleration>().HasKey(obj => new { obj.AccelerationValue });
            modelBuilder.Entity<Price>().HasKey(obj => new { obj.PriceId });
            // Price, Picture and Translation ids come with the data rather than from the store, so
            // rows keep the ids they arrive with.
            modelBuilder.Entity<Price>().Property(obj => obj.PriceId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<Parameter>().HasKey(obj => new { obj.ParCode });
            modelBuilder.Entity<Picture>().HasKey(obj => new { obj.PictureId });
            modelBuilder.Entity<Picture>().Property(obj => obj.PictureId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<Translation>().HasKey(obj => new { obj.TranslationID });
            modelBuilder.Entity<Translation>().Property(obj => obj.TranslationID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<Language>().HasKey(obj => new { obj.LanguageReference });
            modelBuilder.Entity<PackedType>().HasKey(obj => new { obj.PackedTypeReference });
            modelBuilder.Entity<ChargeState>().HasKey(obj => new { obj.ChargeStateReference });
            modelBuilder.Entity<Manufacturer>().HasKey(obj => new { obj.StartingManufacturerReference });
            modelBuilder.Entity<StarterMotorVoltage>().HasKey(obj => new { obj.StarterMotorVoltageValue });
            modelBuilder.Entity<StarterMotorsNumber>().HasKey(obj => new { obj.StarterMotorsNumberReference });
            modelBuilder.Entity<EngineDisplacementUnit>().HasKey(obj => new { obj.EngineDisplacementUnitReference });
            // MotorModelId gets no explicit option, so EF's convention applies: if it is a single
            // integer key it is store-generated, unlike the ids set to None in this method.
            modelBuilder.Entity<MotorModel>().HasKey(obj => new { obj.MotorModelId });
            // The seven MotorModel members from here to StarterMotorVoltage are not stored.
            modelBuilder.Entity<MotorModel>().Ignore(obj => obj.IsSelected);
            modelBuilder.Entity<MotorModel>().Ignore(obj => obj.StartingManufacturer);
            modelBuilder.Entity<MotorModel>().Ignore(obj => obj.StartingManufacturerDesignation);
            modelBuilder.Entity<MotorModel>().Ignore(obj => obj.EngineDisplacementUnit);
            modelBuilder.Entity<MotorModel>().Ignore(obj => obj.StarterMotorsNumber);
            modelBuilder.Entity<MotorModel>().Ignore(obj => obj.StarterMotorsNumberDesignation);
            modelBuilder.Entity<MotorModel>().Ignore(obj => obj.StarterMotorVoltage);
            modelBuilder.Entity<MotorType>().HasKey(obj => new { obj.MotorTypeReference });
            modelBuilder.Entity<SizingStandard>().HasKey(obj => new { obj.SizingStandardReference });
            modelBuilder.Entity<ElementStandModel>().HasKey(obj => new { obj.ElementStandModelId });
            // Identity is set explicitly, so ElementStandModelId comes from the store whatever the
            // convention would choose for its type.
            modelBuilder.Entity<ElementStandModel>().Property(obj => obj.ElementStandModelId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<BackUpTime>().HasKey(obj => new { obj.BackUpTimeReference });
            modelBuilder.Entity<Temperature>().HasKey(obj => new { obj.TemperatureValue });
            // The temperature itself is the key. None stops EF from treating it as a generated
            // number, so a row for 20 keeps 20.
            modelBuilder.Entity<Temperature>().Property(obj => obj.TemperatureValue).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OverCharge>().HasKey(obj => new { obj.OverChargeReference });
            modelBuilder.Entity<TempFactor>().HasKey(obj => new { obj.TempFactorReference });
            modelBuilder.Entity<PhotovoltaicNominalVoltage>().HasKey(obj => new { obj.PhotovoltaicNominalVoltageValue });
            modelBuilder.Entity<KtFactor>().HasKey(obj => new { obj.KtFactorId });
            modelBuilder.Entity<KtFactor>().Property(obj => obj.KtFactorId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<KtCharging>().HasKey(obj => new { obj.KtChargingReference });
            modelBuilder.Entity<KtCharging>().HasMany(k => k.KtFactors);
            modelBuilder.Entity<KtCharging>().HasMany(k => k.TemperatureFactors);
            modelBuilder.Entity<TemperatureFactor>().HasKey(obj => new { obj.TemperatureFtId });
            modelBuilder.Entity<KRate>().HasKey(obj => new { obj.KRateReference });
            modelBuilder.Entity<BrandInfo>().HasKey(obj => new { obj.BrandCode });
            modelBuilder.Entity<Competitor>().HasKey(obj => new { obj.Reference });
            modelBuilder.Entity<Country>().HasKey(obj => new { obj.CountryCode });
            modelBuilder.Entity<Accessory>().HasKey(obj => new { obj.AccesssoryID });
            // Accessory ids come with the data, and MinValue and MaxValue may be NULL. The eleven
            // members from AccesssoryIDWith to OrderID have no columns.
            modelBuilder.Entity<Accessory>().Property(obj => obj.AccesssoryID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<Accessory>().Property(e => e.MaxValue).IsOptional();
            modelBuilder.Entity<Accessory>().Property(e => e.MinValue).IsOptional();

            modelBuilder.Entity<Accessory>().Ignore(obj => obj.AccesssoryIDWith);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.OrderPartListID);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.Quantity);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.AccessoryQuantity);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.LineNumber);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.PartListNumber);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.TotalQuantity);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.BattSysQuantity);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.Price);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.SubTotalPrice);
            modelBuilder.Entity<Accessory>().Ignore(obj => obj.OrderID);
            
            modelBuilder.Entity<AccessoryType>().HasKey(obj => new { obj.AccessoryTypeReference });
            modelBuilder.Entity<Test>().HasKey(obj => new { obj.TestID });
            modelBuilder.Entity<Documentation>().HasKey(obj => new { obj.DocumentationId });
            // Documentation ids come from the store; the Language and CellRange members on it are
            // not mapped.
            modelBuilder.Entity<Documentation>().Property(obj => obj.DocumentationId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<Documentation>().Ignore(obj => obj.Language);
            modelBuilder.Entity<Documentation>().Ignore(obj => obj.CellRange);
            
            // A link row exists once per pair of test part number and factory reference.
            modelBuilder.Entity<Linkedtofactory>().HasKey(obj => new { obj.TestPartNumber, obj.ManufacturedFactoryReference });
            modelBuilder.Entity<Profile>().HasKey(obj => new { obj.ProfileID });
            // Profile ids come with the data; the eight access and display flags below are
            // memory-only.
            modelBuilder.Entity<Profile>().Property(obj => obj.ProfileID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.NoGallaviaProfile);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.IsPriceVisible);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.IsRatioHidden);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.HasAccessPartList);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.HasAccessExportM3);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.HasAccessBlocsAndConnectors);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.HasAccessBasicsWeb);
            modelBuilder.Entity<Profile>().Ignore(obj => obj.HasAccessBasicsPartListWeb);
            // A variant id can repeat across variant types; the pair identifies one variant.
            modelBuilder.Entity<CellVariant>().HasKey(obj => new { obj.CellVariantId, obj.CellVariantTypeId });
            // Four-part key including stdCell: two rows that differ only in stdCell are separate
            // entities.
            modelBuilder.Entity<CellCellVariant>().HasKey(obj => new { obj.CellCellVariantId, obj.CellVariantId, obj.EquippedElementPartNumber, obj.stdCell });
            modelBuilder.Entity<CellVariantType>().HasKey(obj => new { obj.CellVariantTypeId });
            modelBuilder.Entity<StandLegDistance>().HasKey(obj => new { obj.StandLegDistanceId });
            modelBuilder.Entity<StandModelType>().HasKey(obj => new { obj.StandModelTypeId });
            modelBuilder.Entity<StandModelType>().Property(obj => obj.StandModelTypeId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<StandModelVariant>().HasKey(obj => new { obj.StandModelVariantId });
            // One row per pair of stand model name and variant id.
            modelBuilder.Entity<StandModelVariantStandModel>().HasKey(obj => new { obj.StandModelName, obj.StandModelVariantId });
            modelBuilder.Entity<LayoutDirection>().HasKey(obj => new { obj.LayoutDirectionReference });

            modelBuilder.Entity<WiringPrinciple>().HasKey(obj => new { obj.WiringPrincipleId });
            modelBuilder.Entity<WiringPrinciple>().Ignore(obj => obj.HorizontalAlternateDirection);
            // Both directions are optional links with their own foreign key properties. WithMany()
            // leaves no navigation back on the target, and a null key leaves the navigation empty.
            modelBuilder.Entity<WiringPrinciple>().HasOptional(obj => obj.VerticalDirection).WithMany().HasForeignKey(obj => obj.TierVerticalDirectionDefault);
            modelBuilder.Entity<WiringPrinciple>().HasOptional(obj => obj.HorizontalDirection).WithMany().HasForeignKey(obj => obj.FirstTierHorizontalDirection);

            modelBuilder.Entity<BLCDocumentType>().HasKey(obj => new { obj.BLCDocumentTypeId });
            modelBuilder.Entity<BLCDocumentType>().HasMany<Profile>(b => b.Profiles);

            // Link table keyed by both ids, so each pair of document type and profile appears
            // once.
            modelBuilder.Entity<BLCDocumentTypeSecProfile>().HasKey(obj => new { obj.BLCDocumentTypeId, obj.ProfileID });

            modelBuilder.Entity<StandPlacement>().HasKey(obj => new { obj.StandPlacementID });


            modelBuilder.Entity<LayoutStartEndPosition>().HasKey(obj => new { obj.LayoutPositionID });
            // Seven-part key: a rack load row is distinct only through the whole combination.
            // Within one context, EF returns the same object for rows whose seven values are
            // equal, so such rows become one entity.
            modelBuilder.Entity<StandEQRacksLoad>().HasKey(obj => new { obj.IdentificationRL, obj.RackLengthCalculated, obj.LoadCode, obj.LoadFrom, obj.LoadTo, obj.MinAccelerationValue, obj.MaxAccelerationValue });
            // Four-part key; acceleration bounds and calculated length are not part of this key,
            // unlike the seven-part one above.
            modelBuilder.Entity<StandRacksLoad>().HasKey(obj => new { obj.IdentificationRL, obj.LoadCode, obj.LoadFrom, obj.LoadTo });
            modelBuilder.Entity<ContainerMaterial>().HasKey(obj => new { obj.ContainerMaterialType});

            modelBuilder.Entity<TcoOperationType>().HasKey(obj => new { obj.TcoOperationTypeReference });
            modelBuilder.Entity<TcoInterventionCost>().HasKey(obj => new { obj.TcoInterventionCostReference });
            modelBuilder.Entity<TcoOperationFrequency>().HasKey(obj => new { obj.TcoOperationFrequencyReference });
            // Fluent calls for one entity can come in any order, so the None option still applies
            // to the key declared on the next line.
            modelBuilder.Entity<TcoOperation>().Property(obj => obj.TcoOperationID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<TcoOperation>().HasKey(obj => new { obj.TcoOperationID });
            modelBuilder.Entity<TcoStandardOperation>().HasKey(obj => new { obj.TcoStandardOperationReference });
            modelBuilder.Entity<TcoStandardOperationDetail>().HasKey(obj => new { obj.TcoStandardOperationDetailID });


            modelBuilder.Entity<ServiceTime>().HasKey(obj => new { obj.ServiceTimeReference });
            modelBuilder.Entity<ServiceTimeStorage>().HasKey(obj => new { obj.ServiceTimeStorageId });
           
            modelBuilder.Entity<PackingBoxe>().HasKey(obj => new { obj.PackingBoxeReference });
            modelBuilder.Entity<PackingItemQuantity>().HasKey(obj => new { obj.PackingItemQuantityId });




            // Traces are found by IdTrace. No generated option is set, so EF's convention for the
            // key's type applies.
            modelBuilder.Entity<StandAloneTrace>().HasKey(obj => new { obj.IdTrace });

            // Part-number key; the two drip tray sizes are memory-only.
            modelBuilder.Entity<BLCModelParameter>().HasKey(obj => new { obj.Partnumber });
            modelBuilder.Entity<BLCModelParameter>().Ignore(obj => obj.DripTrayLength);
            modelBuilder.Entity<BLCModelParameter>().Ignore(obj => obj.DripTrayWidth);


            // A terminal plate id can repeat, and TerminalPlateNegPN tells the rows apart.
            modelBuilder.Entity<TerminalPlate>().HasKey(obj => new { obj.TerminalPlateID, obj.TerminalPlateNegPN });
            modelBuilder.Entity<Terminal>().HasKey(obj => new { obj.TerminalPartNumber });
            // One cover kit row per part number and terminal count.
            modelBuilder.Entity<TerminalPlateCoverKit>().HasKey(obj => new { obj.TerminalPlateCoverKitPN, obj.TerminalsNumber });
                                                
            modelBuilder.Entity<CRMApplication>().HasKey(obj => new { obj.ApplicationId });
            modelBuilder.Entity<CRMMarket>().HasKey(obj => new { obj.MarketId });
            modelBuilder.Entity<CRMSegment>().HasKey(obj => new { obj.SegmentId });
            modelBuilder.Entity<CRMSegmentApplication>().HasKey(obj => new { obj.SegmentApplicationId });

            modelBuilder.Entity<StandTypeCell>().HasKey(obj => new { obj.StandTypeCellID });

            // EF needs a key on every mapped entity, so rows must be unique by stand model,
            // component and part number together.
            modelBuilder.Entity<BLCStandParametersView>().HasKey(obj => new { obj.StandModelPartNumber, obj.ModelComponent, obj.Partnumber });

            // Keyed by StandLegDistanceId alone, so there is at most one parameter row per leg
            // distance id.
            modelBuilder.Entity<BLCStandParameters>().HasKey(obj => new { obj.StandLegDistanceId });

            modelBuilder.Entity<ModuleBasics>().HasKey(obj => new { obj.ModuleId });
            // Module ids come with the data, not from the store.
            modelBuilder.Entity<ModuleBasics>().Property(obj => obj.ModuleId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // Filter rows are unique per module, profile and part number.
            modelBuilder.Entity<CellProfileModuleFilterRow>().HasKey(obj => new { obj.Module, obj.Profile, obj.PartNumber });


            modelBuilder.Entity<VentType>().HasKey(obj => new { obj.VentTypeID });
            // One container protection row per ContainerProtectionType value.
            modelBuilder.Entity<ContainerProtection>().HasKey(obj => new { obj.ContainerProtectionType });


            #endregion

            // Exécute le code pour remplir les données initiales (EF)
            Database.SetInitializer<RefDataContext>(new RefDataInitializer(modelBuilder));

        }


    }
}
