/*
 * Loads reference data from the local database into a RefDataContext and answers queries against
 * it about stand lengths, load codes, accelerations, cell ranges and user motor models. The query
 * methods read only the in-memory lists on the context, such as LstStandRacksLoads,
 * LstStandEQRacksLoads and the ManufacturedFactories that FillStandModels attaches to each
 * StandLength. Those lists must therefore be filled before the queries run. LoadCellRanges builds
 * its range lists from LstElements, LstKtCharging and LstCellProfileModuleFilterRows through
 * IncludeCellRangeElements, which also adds entries to the shared ModuleBrankApplications
 * dictionary. FillUserRefData checks the database brand, then merges the per-user motor model file
 * into the context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using Arcade.Net;
using Arcade.ObjectModel;
using Basics.Customer.DataAccess.RefData;
using Basics.Entities;
using log4net;
using Arcade.Tools;

namespace Basics.Customer.Business
{
    public partial class RefDataServices : BaseServices
    {
        /// <summary>
        /// Gives each wiring principle an alternate horizontal direction. When NextTier is OPPOSITE
        /// (case-insensitive), it takes the first direction in LstHorizontalDirection whose
        /// reference differs from the principle's own, and gets null if there is none. Otherwise it
        /// gets a copy of the principle's own direction.
        /// </summary>
        private void InitWiringPrincipleDirection(RefDataContext refDataContext)
        {
            foreach (var wiring in refDataContext.LstWiringPrinciples)
            {
                if (wiring.NextTier.ToLower() == "OPPOSITE".ToLower())
                    wiring.HorizontalAlternateDirection =
                        refDataContext.LstHorizontalDirection.FirstOrDefault(
                            c => c.LayoutDirectionReference.ToLower() != wiring.HorizontalDirection.LayoutDirectionReference.ToLower());
                else
                {
                    wiring.HorizontalAlternateDirection = wiring.HorizontalDirection.Copy();
                }
            }
        }

        public RefDataContext LoadRefDataAgent(Profile userProfile)
        {
            var strBrand = _brand.ToString();

            // Each list is materialised with ToList while the repository is open, so the returned
            // context holds no query that still depends on the disposed repository.
            using (var dc = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                var refDataContext = new RefDataContext();

                refDataContext.LstParameters = dc.All<Parameter>().ToList();
                _log.Debug("Loading  : LstTranslations");
                refDataContext.LstTranslations = dc.All<Translation>().ToList();
                _log.Debug("Loading  : LstLanguages");
                // Languages without a LanguageTag are dropped after loading, so only tagged
                // languages reach the context.
                refDataContext.LstLanguages = dc.All<Language>().ToList().Where(l => l.LanguageTag != null).ToList();

                return refDataContext;
            }
        }

        /// <summary>
        /// Returns the lengths of a seismic stand that fit an element's load per unit length and a
        /// given acceleration, and that are made in the element's factory.
        /// </summary>
        public static List<StandLength> GetListStandlengthSiesmic(Element element, decimal acceleration, StandModel stand, RefDataContext refDataContext)
        {
            var lstInitStandLength = stand.StandModelLength;
            // Load is weight over length, scaled by 1000; for example, B1Weight 50 and B1Length
            // 250 give 0.2 × 1000 = 200. A B1Length of zero throws DivideByZeroException.
            var load = (decimal)element.B1Weight / (decimal)element.B1Length * 1000m;
            // Both ranges are inclusive: a rack load row applies when LoadFrom ≤ load ≤ LoadTo and
            // MinAccelerationValue ≤ acceleration ≤ MaxAccelerationValue.
            var lstStandEQRacksLoad = refDataContext.LstStandEQRacksLoads.Where(
                        c => c.IdentificationStandModel == stand.EQRackLoadIdentificationStandModel
                            && c.LoadFrom <= load && c.LoadTo >= load
                            && c.MinAccelerationValue <= acceleration && c.MaxAccelerationValue >= acceleration).ToList();

            // A length is kept only if some matching rack load has the same LoadCode and a
            // RackLengthCalculated equal to the length (compared as decimal), and if one of its
            // ManufacturedFactories is the element's factory.
            var lstResultStandLenght = lstInitStandLength.Where(
                       c => lstStandEQRacksLoad.Any(
                           s => c.StandModelPartNumber == stand.StandModelPartNumber
                        && s.RackLengthCalculated == (decimal)c.Length && c.LoadCode == s.LoadCode)
                       && c.ManufacturedFactories.Any(t => t.ManufacturedFactoryReference == element.FactoryReference)).ToList();

            return lstResultStandLenght;
        }

        /// <summary>
        /// Non-seismic counterpart of GetListStandlengthSiesmic: there is no acceleration band, and
        /// the rack length is not compared, so any length whose LoadCode appears in a matching rack
        /// load qualifies.
        /// </summary>
        public List<StandLength> GetListStandlength(Element element, StandModel stand, RefDataContext refDataContext)
        {
            var lstInitStandLength = stand.StandModelLength;
            var load = (decimal)element.B1Weight / (decimal)element.B1Length * 1000m;
            var lstStandRacksLoad = refDataContext.LstStandRacksLoads.Where(
                        c => c.IdentificationStandModel == stand.RackLoadIdentificationStandModel
                            && c.LoadFrom <= load && c.LoadTo >= load).ToList();

            var lstResultStandLenght = lstInitStandLength.Where(
                      c => lstStandRacksLoad.Any(s => c.StandModelPartNumber == stand.StandModelPartNumber
                        && c.LoadCode == s.LoadCode)
                          && c.ManufacturedFactories.Any(t => t.ManufacturedFactoryReference == element.FactoryReference)).ToList();

            return lstResultStandLenght;
        }

        /// <summary>
        /// Lists the stand's lengths made in the element's factory, ordered by
        /// CellInstallationLenght. A null stand returns null, and a null loadCode accepts every
        /// load code. Load and acceleration are not checked here.
        /// </summary>
        public List<StandLength> GetListStandlengthSiesmicPartList(Element element, StandModel stand, int? loadCode, RefDataContext refDataContext)
        {
            if (stand == null)
                return null;

            var lstInitStandLength = stand.StandModelLength;
            // Seismic stands use the EQ rack-load table and must also match on rack length; other
            // stands use the plain rack-load table and match on load code only.
            if (stand.Seismic)
            {
                var lstStandEQRacksLoad =
                    refDataContext.LstStandEQRacksLoads.Where(
                        c => c.IdentificationStandModel == stand.EQRackLoadIdentificationStandModel && (loadCode == null || c.LoadCode == loadCode)).ToList();
                return
                    lstInitStandLength.Where(
                        l => lstStandEQRacksLoad.Any(s => s.RackLengthCalculated == (decimal)l.Length && l.LoadCode == s.LoadCode) &&
                        l.ManufacturedFactories.Any(t => t.ManufacturedFactoryReference == element.FactoryReference))
                            .OrderBy(l => l.CellInstallationLenght)
                            .ToList();
            }
            var lstStandRacksLoad =
                    refDataContext.LstStandRacksLoads.Where(
                        c => c.IdentificationStandModel == stand.RackLoadIdentificationStandModel
                            && (loadCode == null || c.LoadCode == loadCode)).ToList();
            return lstInitStandLength.Where(l => lstStandRacksLoad.Any(s => l.LoadCode == s.LoadCode) && l.ManufacturedFactories.Any(t => t.ManufacturedFactoryReference == element.FactoryReference)).OrderBy(l => l.CellInstallationLenght).ToList();
        }

        /// <summary>
        /// Returns the minimum acceleration of the first EQ rack-load row with this stand, load
        /// code and rack length, or null when no row matches. AccelerationDesignation is that same
        /// decimal formatted with ToString.
        /// </summary>
        public Acceleration GetAcceleration(double length, StandModel stand, int loadCode, RefDataContext refDataContext)
        {
            Acceleration acceleration = null;

            StandEQRacksLoad standEQRacksLoad = refDataContext.LstStandEQRacksLoads.FirstOrDefault(c => c.IdentificationStandModel == stand.EQRackLoadIdentificationStandModel && c.LoadCode == loadCode && c.RackLengthCalculated == (decimal)length);

            if (standEQRacksLoad != null)
            {
                acceleration = new Acceleration();
                acceleration.AccelerationValue = (double)standEQRacksLoad.MinAccelerationValue;
                acceleration.AccelerationDesignation = standEQRacksLoad.MinAccelerationValue.ToString();
            }

            return acceleration;
        }

        /// <summary>
        /// Collects the distinct load codes of the stand's lengths for the element, in order of
        /// first appearance in the installation-length order.
        /// </summary>
        public List<int> GetListLoadCode(Element element, StandModel stand, RefDataContext refDataContext)
        {
            var result = new List<int>();
            var lstStandLength = GetListStandlengthSiesmicPartList(element, stand, null, refDataContext);
            // A null stand, or one with no usable length, falls back to the fixed codes 1 to 6
            // instead of an empty list.
            if (lstStandLength != null && lstStandLength.Count > 0)
            {
                foreach (StandLength standLength in lstStandLength)
                {
                    if (!result.Contains(standLength.LoadCode))
                    {
                        result.Add(standLength.LoadCode);
                    }
                }
            }
            else
            {
                for (int i = 1; i <= 6; i++)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// Decides from the profile name (compared lower-cased) whether a user may use a cell range
        /// type. The type itself is matched case-sensitively, so any spelling other than the listed
        /// cases is refused.
        /// </summary>
        public bool GrantCellRangeAccess(String cellRangeType, Profile profileUser)
        {
            Boolean blnGrantCellRange = false;
            switch (cellRangeType)
            {
                // STANDARD is open to every profile.
                case "STANDARD":
                    blnGrantCellRange = true;
                    break;
                case "CONCURENT":
                    blnGrantCellRange = profileUser.ProfileName.ToLower() == "salesman" || profileUser.ProfileName.ToLower() == "administrator" ||
                        profileUser.ProfileName.ToLower() == "application expert" || profileUser.ProfileName.ToLower() == "designer office";
                    break;
                case "OLD":
                // OLD and SOPHISTICATED allow the same profiles as CONCURENT plus adv.
                case "SOPHISTICATED":
                    blnGrantCellRange = profileUser.ProfileName.ToLower() == "salesman" || profileUser.ProfileName.ToLower() == "administrator" ||
                        profileUser.ProfileName.ToLower() == "application expert" || profileUser.ProfileName.ToLower() == "designer office" || profileUser.ProfileName.ToLower() == "adv";
                    break;
                case "ADV":
                    blnGrantCellRange = profileUser.ProfileName.ToLower() == "administrator" || profileUser.ProfileName.ToLower() == "adv"
                        || profileUser.ProfileName.ToLower() == "application expert";
                    break;
                default:
                    blnGrantCellRange = false;
                    break;
            }
            return blnGrantCellRange;
        }

        /// <summary>
        /// Attaches elements and KT charging to a cell range. Without a module, the range is filled
        /// in place with every element of its range part number.
        /// </summary>
        private CellRange IncludeCellRangeElements(MainDataRepository dc, RefDataContext refDataContext, CellRange cellRange, ModuleBasicsEnum? module = null)
        {
            List<Element> lstElements = refDataContext.LstElements.Where(e => e.RangePartNumber == cellRange.RangePartNumber).ToList();
            var filtredElements = new List<Element>(lstElements.Capacity);

            if (module != null)
            {
                // Returns null for a module that has no filter rows. LoadCellRanges only passes
                // modules taken from that dictionary's keys.
                if (!refDataContext.LstCellProfileModuleFilterRows.ContainsKey(module.Value))
                    return null;

                var moduleFilterRows = refDataContext.LstCellProfileModuleFilterRows[module.Value];
                // The range is cloned, so the per-module copy can hold filtered elements without
                // changing the shared range in LstCellRangeCompetitors.
                cellRange = cellRange.Clone<CellRange>();

                foreach (var elementWithModuleFilterRow in lstElements)
                {
                    // Keeps only blocks whose part number is in the module's filter rows. An
                    // element left with no blocks is dropped, and kept elements are cloned before
                    // their Blocks are replaced.
                    var filtredblocks = elementWithModuleFilterRow.Blocks.Where(b => moduleFilterRows.Contains(b.PartNumber)).ToList();

                    if (filtredblocks.Any())
                    {
                        var filtredElement = elementWithModuleFilterRow.Clone<Element>();
                        filtredElement.Blocks = filtredblocks;
                        filtredElements.Add(filtredElement);
                        // Records the range's BrankApplication against the module each time an
                        // element survives. The HashSet keeps a repeated entry once, so a range
                        // adds at most one item per module.
                        if (cellRange.BrankApplication != null)
                        {
                            HashSet<BrankApplication> brankApplications;
                            if (refDataContext.ModuleBrankApplications.TryGetValue(module.Value, out brankApplications))
                            {
                                brankApplications.Add(cellRange.BrankApplication);
                            }
                            else
                            {
                                refDataContext.ModuleBrankApplications.Add(module.Value, new HashSet<BrankApplication> { cellRange.BrankApplication });
                            }
                        }
                    }
                }
            }
            else
            {
                filtredElements = lstElements;
            }
            cellRange.Elements = filtredElements;
            cellRange.KtCharging = refDataContext.LstKtCharging.FirstOrDefault(k => k.KtChargingReference == cellRange.KtChargingReference);

            return cellRange;
        }

        /// <summary>
        /// Gives each stand length the factories listed for its stand part number and load code.
        /// The stand-length queries later test these to restrict lengths to the element's factory.
        /// </summary>
        private StandModel FillStandModels(MainDataRepository dc, RefDataContext refDataContext, StandModel s)
        {
            s.StandModelLength.ForEach(l => l.ManufacturedFactories = refDataContext.LstManufacturedFactories.Where(f => f.StandPartNumber == l.StandPartNumber && f.LoadCode == l.LoadCode).ToList());

            return s;
        }

        private ElementStandModel FillElementStandModels(MainDataRepository dc, RefDataContext refDataContext, ElementStandModel s)
        {
            // Replaces the StandModel with the instance from LstStandModels that has the same part
            // number, or null if none, so every element shares the context's stand objects.
            s.StandModel = refDataContext.LstStandModels.FirstOrDefault(st => st.StandModelPartNumber == s.StandModelPartNumber);

            return s;
        }

        private Element FillElements(MainDataRepository dc, RefDataContext refDataContext, Element e)
        {
            e.Picture = dc.Find<Picture>(e.PictureId);
            // Uses the context's wiring principles rather than the database, so
            // LstWiringPrinciples must be loaded before elements.
            e.WiringPrinciple = refDataContext.LstWiringPrinciples.Find(w => w.WiringPrincipleId == e.WiringPrincipleId);

            // Ajoute la referentielle des blocks
            // Block
            e.Blocks = dc.All<Block>().Where(b => b.EquippedElementPartNumber == e.EquippedElementPartNumber).OrderBy(b => b.BlockIndex).ToList();

            // Ajout de la referentiel des cell cellvariant
            e.CellCellVariants = refDataContext.LstCellCellVariants.Where(c => c.EquippedElementPartNumber == e.EquippedElementPartNumber).ToList();

            // Ajout de la referentiel des connectors
            e.Connectors = dc.All<Connector>().Where(c => c.EquippedElementPartNumber == e.EquippedElementPartNumber).ToList().Select(c =>
                {
                    // Connectors are materialised first, so assigning WiringPrinciple changes
                    // in-memory objects rather than a query projection.
                    c.WiringPrinciple = refDataContext.LstWiringPrinciples.Find(w => w.WiringPrincipleId == c.WiringPrincipleId);
                return c;
                }).ToList();


            // Ajout de la referentielle des stand
            e.ElementStandModels = dc.AllIncluding<ElementStandModel>(s => s.StandModel, s => s.WiringPrinciple, s => s.StandModel).Where(s => s.EquippedElementPartNumber == e.EquippedElementPartNumber).ToList().Select(s => FillElementStandModels(dc,refDataContext,s)).ToList();

            return e;
        }

        /// <summary>
        /// Builds the cell range lists on the context in two passes: one unfiltered pass over every
        /// range, then one filtered pass per module that has filter rows.
        /// </summary>
        private void LoadCellRanges(MainDataRepository dc, RefDataContext refDataContext)
        {
            _log.DebugFormat("Start : Load cell ranges with profile access check");
            var strBrand = _brand.ToString();
            // LstCellRangeCompetitors holds every range regardless of brand or active flag, each
            // with all of its elements.
            refDataContext.LstCellRangeCompetitors =
                dc.All<CellRange>()
                    .Include(c => c.BrankApplication)
                    .ToList()
                    .Select(c => IncludeCellRangeElements(dc, refDataContext, c)).ToList();

            // Ranges of the current brand (case-insensitive), plus all inactive ranges whatever
            // their brand, ordered by RangeCode. The query is deferred and re-enumerated by each
            // list below.
            var lstCellRangeOrdered = refDataContext.LstCellRangeCompetitors.Where
                    (c => c.BrandReference.ToLower() == strBrand.ToLower()
                    || !c.Active)
                .OrderBy(c => c.RangeCode);

            refDataContext.LstFPBRange = lstCellRangeOrdered.Where(c => c.RangePartNumber.StartsWith("FPB")).ToList();

            // LstCellRange drops the inactive ranges again, so it holds only active ranges of the
            // current brand.
            refDataContext.LstCellRange = lstCellRangeOrdered.Where(c => c.Active).ToList();
            refDataContext.LstCellRangePhoto = refDataContext.LstCellRange.Where(c => c.IsPhotovoltaic == true).ToList();

            var dictLstCellRangesByModule = new Dictionary<ModuleBasicsEnum, List<CellRange>>(refDataContext.LstModuleBasics.Count);

            var dictLstCellRangesByModuleWithElements = new Dictionary<ModuleBasicsEnum, List<CellRange>>(refDataContext.LstModuleBasics.Count);

            foreach (var module in refDataContext.LstCellProfileModuleFilterRows.Keys)
            {
                // Each module gets its own cloned ranges with module-filtered elements. Both
                // dictionaries share the same range objects.
                var lstCellRanges =
                    refDataContext.LstCellRangeCompetitors.Where(
                        c => c.BrandReference.ToLower() == strBrand.ToLower() || !c.Active)
                        .OrderBy(c => c.RangeCode)
                        .Select(c => IncludeCellRangeElements(dc, refDataContext, c, module))
                        .ToList();

                dictLstCellRangesByModule.Add(module, lstCellRanges);

                // LstCellRange2 keeps, per module, only the active ranges left with at least one
                // element after block filtering.
                dictLstCellRangesByModuleWithElements.Add(module, lstCellRanges.Where(c => c.Active && c.Elements.Any()).ToList());

            }

            refDataContext.LstCellRangeAll = dictLstCellRangesByModule;
            refDataContext.LstCellRange2 = dictLstCellRangesByModuleWithElements;

            _log.DebugFormat("End : Load cell ranges with profile access check");
        }

        public List<Country> GetCountries()
        {
            using (var dc = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                // Returns every country except the one with code UC.
                return dc.All<Country>().Where(c => c.CountryCode != "UC").ToList();
            }
        }

        /// <summary>
        /// Loads the user's motor model file and merges it, and the manufacturers derived from it,
        /// into the context.
        /// </summary>
        public void FillUserRefData(RefDataContext refDataContext)
        {
            BrandInfo brandInfo;
            using (var dc = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                brandInfo = dc.All<BrandInfo>().FirstOrDefault();

                // A missing BrandInfo row, an empty BrandCode, or a code that differs from _brand
                // (compared upper-cased invariant) triggers RepairDatabase and a reload of the
                // brand info.
                if (brandInfo == null || String.IsNullOrEmpty(brandInfo.BrandCode) ||
                    brandInfo.BrandCode.ToUpperInvariant() != _brand.ToString().ToUpperInvariant())
                {
                    _log.DebugFormat("End   : FillUserRefData for {0} - {1}", _brand, "Error_IncorrectBrandDb");
                    RepairDatabase();
                    brandInfo = LoadBrandInfo();
                }
            }
            // The file lies under the roaming application-data folder in Basics, and the brand's
            // ExtensionSuffixChar is appended directly after the mmd extension.
            var motorModelFilePath = string.Format(@"{0}\Basics\basics.mmd{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), brandInfo.ExtensionSuffixChar);
            var lstMotorModelsUser = LoadUserMotorModels(motorModelFilePath);
            var lstManufacturersNormal = LoadUserManufacturers(lstMotorModelsUser);
            MergeUserMotorModels(refDataContext, lstMotorModelsUser);
            MergeUserManufacturers(refDataContext, lstManufacturersNormal);
            // Runs after both merges, so each manufacturer's MotorModels is built from
            // LstMotorModels as it stands after merging.
            FillManufacturerMotorModels(refDataContext);
            refDataContext.LstUserMotorModels = new EntityCollection<MotorModel>(lstMotorModelsUser);
        }

        private List<MotorModel> LoadUserMotorModels(string motorModelFilePath)
        {
            // A missing file means the user has no motor models, so an empty list is returned
            // rather than an error.
            if (!File.Exists(motorModelFilePath))
            {
                return new List<MotorModel>();
            }

            var lstModels = XmlHelper.DeserializeFile<List<MotorModel>>(motorModelFilePath);

            return lstModels;
        }

        /// <summary>
        /// Gives each manufacturer a new list of the motor models with its
        /// StartingManufacturerReference. Earlier contents are replaced, and a manufacturer with no
        /// match gets an empty list.
        /// </summary>
        public void FillManufacturerMotorModels(RefDataContext refDataContext)
        {
            refDataContext.LstManufacturers.ToList()
                .ForEach(man => man.MotorModels = new List<MotorModel>(refDataContext.LstMotorModels.ToList()
                    .Where(mod => mod.StartingManufacturerReference == man.StartingManufacturerReference)));
        }
    }
}
