/*
 * Gathers the RefDataServices helpers that do not build cable options. They complete stand models
 * with their factories, merge user-defined motor models and manufacturers into loaded reference
 * data, decrypt price lists, turn enum values into filtered choice lists, and produce translated
 * copies of reference items in the user's language. They also manage usage traces in the local
 * database, which follow one cycle: SaveTraceData or SaveTraceDataWithoutProject create traces
 * with status 0 and IsTraceToSend set, LoadTraceData returns those pending ones, UpdateTraces
 * marks them status 1 and not to send, and the parameterless DeleteTraceData removes the marked
 * ones. Each trace method opens and disposes its own MainDataRepository. The terminal connection
 * lookups at the end mirror the string connection ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Arcade.Cryptography;
using Arcade.ObjectModel;
using Arcade.Tools;
using Basics.Customer.DataAccess.RefData;
using Basics.Entities;
using log4net;
using Gallavia.Basics.Resources;

namespace Basics.Customer.Business
{
    /// <summary>
    /// RefDataServices
    /// </summary>
    public partial class RefDataServices : BaseServices
    {
        #region Methods

        /// <summary>
        /// Fills the manufacturer stand length.
        /// </summary>
        /// <param name="refDataContext">The ref data context.</param>
        public void FillManufacturerStandLength(RefDataContext refDataContext)
        {
            // Every stand model has its lengths filled first and is then flagged
            // IsManufacturerDataLoaded.
            foreach (StandModel sm in refDataContext.LstStandModels)
            {
                FillStandModelManufacturer(sm, refDataContext);
                sm.IsManufacturerDataLoaded = true;
            }
        }

        /// <summary>
        /// Fills the stand model manufacturer.
        /// </summary>
        /// <param name="sm">The sm.</param>
        /// <param name="refDataContext">The ref data context.</param>
        public void FillStandModelManufacturer(StandModel sm, RefDataContext refDataContext)
        {
            foreach (StandLength sl in sm.StandModelLength)
            {
                // Lengths that already have factories are left alone, so calling this again does
                // not reload them. An empty list is refilled from LstManufacturedFactories by
                // StandPartNumber. ManufacturedFactories must not be null, since Count is read.
                if (sl.ManufacturedFactories.Count == 0)
                {
                    List<ManufacturedFactory> lstMf =
                        refDataContext.LstManufacturedFactories.Where(c => c.StandPartNumber == sl.StandPartNumber).ToList();
                    sl.ManufacturedFactories = lstMf;
                }
            }
        }

        /// <summary>
        /// Merges the user motor models.
        /// </summary>
        /// <param name="refDataContext">The ref data context.</param>
        /// <param name="lstUserMotorModels">The LST user motor models.</param>
        private void MergeUserMotorModels(RefDataContext refDataContext, List<MotorModel> lstUserMotorModels)
        {
            // Each user model is appended to LstMotorModels as is, without comparing its reference
            // to existing models.
            lstUserMotorModels.ForEach(p => refDataContext.LstMotorModels.Add(p));
        }

        /// <summary>
        /// Loads the user manufacturers.
        /// </summary>
        /// <param name="lstUserMotorModels">The LST user motor models.</param>
        /// <returns></returns>
        private List<Manufacturer> LoadUserManufacturers(List<MotorModel> lstUserMotorModels)
        {
            // Groups the user models by StartingManufacturerReference and builds one personal
            // manufacturer per distinct reference, using the reference as the designation too. For
            // example, models referencing A, A and B give two manufacturers, A and B.
            Dictionary<Manufacturer, List<MotorModel>> dic = lstUserMotorModels.GroupBy(t => t.StartingManufacturerReference).ToDictionary(
                    umm => new Manufacturer
                    {
                        ManufacturerPersonal = true,
                        StartingManufacturerReference = umm.Key,
                        StartingManufacturerDesignation = umm.Key
                    }, umm => umm.ToList());

            List<Manufacturer> lstResult = dic.Keys.ToList();
            return lstResult;
        }


        /// <summary>
        /// Merges the user manufacturers.
        /// </summary>
        /// <param name="refDataContext">The ref data context.</param>
        /// <param name="lstUserManufacturers">The LST user manufacturers.</param>
        private void MergeUserManufacturers(RefDataContext refDataContext, List<Manufacturer> lstUserManufacturers)
        {
            // Candidates are collected with ToList before any add, so each is checked against
            // LstManufacturers as it was before the merge. A personal manufacturer whose reference
            // already exists is dropped.
            List<Manufacturer> manuToAdd =
                lstUserManufacturers.Where(
                    c => refDataContext.LstManufacturers.Any(i => i.StartingManufacturerReference == c.StartingManufacturerReference) == false)
                    .ToList();

            manuToAdd.ForEach(p => refDataContext.LstManufacturers.Add(p));
        }

        /// <summary>
        /// Gets the decrypted prices of a price list for the given target.
        /// </summary>
        /// <param name="priceList"></param>
        /// <param name="target"></param>
        /// <param name="SecurityService"></param>
        ///<param name="RefDataPrices"></param>
        /// <returns></returns>
        public List<Price> GetPrice(PriceList priceList, PriceTarget target, SecurityServices SecurityService, List<Price> RefDataPrices)
        {
            _log.DebugFormat("Start : Get Price for {0}", target);
            List<Price> lstPrice = new List<Price>();

           // The flags are tested in a fixed order and only the first match applies. Accessory
           // keeps prices with an accessory id, EquippedElements keeps prices with an equipped
           // element part number, and Stant keeps prices with a stand part number. A target with
           // both Accessory and Stant set gets accessory prices only. When none of the three flags
           // is set, the last branch keeps every price of the list.
           if ((target & PriceTarget.Accessory) == PriceTarget.Accessory)
           {
                lstPrice = RefDataPrices.Where(pr => pr.AccesssoryId != null && pr.PriceListId == (int)priceList).ToList();
           }
            else if ((target & PriceTarget.EquippedElements) == PriceTarget.EquippedElements)
           {
                lstPrice = RefDataPrices.Where(pr => pr.EquippedElementPartNumber != null && pr.PriceListId == (int)priceList).ToList();
           }
           else if ((target & PriceTarget.Stant) == PriceTarget.Stant)
           {
                lstPrice = RefDataPrices.Where(pr => pr.StandPartNumber != null && pr.PriceListId == (int)priceList).ToList();
           }
           else if ((target & PriceTarget.Stant) == 0)
           {
                lstPrice = RefDataPrices.Where(pr => pr.PriceListId == (int)priceList).ToList();
           }


            if (lstPrice != null)
            {
                _log.Debug("Run  : Decrypting Price");

                // One decryption helper serves the whole list. The using block disposes it after
                // every CPriceValue has been decrypted into PriceValue.
                using (DecryptionHelper encryptor = SecurityService.GetDecryptionHelper())
                {
                    lstPrice.ForEach(pr => pr.PriceValue = SecurityService.DecryptPrice(encryptor, pr.CPriceValue));
                }
            }

            _log.Debug("End  : Get Price");
            return lstPrice;
        }

        /// <summary>
        /// Gets the DB resource manager.
        /// </summary>
        /// <returns></returns>
        public DBResourceManager GetDBResourceManager()
        {
            // Each call creates a new DBResourceManager on the service's connection string.
            return new DBResourceManager(ConnectionString);
        }


        /// <summary>
        /// Translate les languages pour les element en cours
        /// </summary>
        /// <param name="lstSource">The LST source.</param>
        /// <param name="prefUser">The pref user.</param>
        /// <returns></returns>
        public List<Language> TranslateLanguage(List<Language> lstSource, Preference prefUser)
        {
            // LanguageDbCode picks which language variant of the designation
            // GetMultilanguePropertyValue reads.
            string messageLanguageTag = prefUser.LanguageDbCode;

            // new list
            List<Language> lstResultat = new List<Language>();

            // The source items are not modified. Each result is a new Language carrying only the
            // reference, tag and translated designation. lstSource must not be null, since ForEach
            // is called on it.
            lstSource.ForEach(l =>
                                 lstResultat
                                  .Add(new Language() { LanguageReference = l.LanguageReference, LanguageTag= l.LanguageTag, LanguageDesignation = ObjectData.GetMultilanguePropertyValue(messageLanguageTag, l, "LanguageDesignation") }));

            return lstResultat;
        }

        /// <summary>
        /// Gets the list layout type.
        /// </summary>
        /// <param name="isRow">if set to <c>true</c> [is row].</param>
        /// <param name="isStep">if set to <c>true</c> [is step].</param>
        /// <returns></returns>
        public List<LayoutType> GetListLayoutType(bool isRow, bool isStep)
        {
            IEnumerable<LayoutType> listEnumLayout = from LayoutType state in Enum.GetValues(typeof(LayoutType)) select state;
            // lstLayoutType is an instance field that is cleared and refilled on each call. The
            // returned ToList copy is a separate list from that field.
            lstLayoutType.Clear();
            // Parcourir la list des types disponibles et afficher ceux aui reponde aux filtres 
            foreach (LayoutType l in listEnumLayout)
            {
                lstLayoutType.Add(l);
            }

            // The second enum value is removed before the first so that index 0 still holds the
            // first value. With values V0, V1, V2 and both flags false, removing index 1 leaves
            // V0, V2, and removing index 0 then leaves V2. Doing it the other way would leave V1
            // instead.
            if (isStep == false)
            {
                lstLayoutType.RemoveAt(1);
            }

            if (isRow == false)
            {
                lstLayoutType.RemoveAt(0);
            }

            return lstLayoutType.ToList();
        }

 
        /// <summary>
        /// Gets the list system type.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <param name="isFiltred">if set to <c>true</c> [is filtred].</param>
        /// <param name="project">The project.</param>
        /// <returns></returns>
        public List<SystemType> GetListSystemType(Profile profile, bool isFiltred, Project project = null)
        {
            IEnumerable<SystemType> listEnumSystemType = from SystemType state in Enum.GetValues(typeof(SystemType)) select state;
            // lstSystemType is an instance field, cleared and refilled here; callers receive a
            // ToList copy of it.
            lstSystemType.Clear();
            // Parcourir la list des types disponibles et afficher ceux aui reponde aux filtres 
            foreach (SystemType sa in listEnumSystemType)
            {
                // Enum values are added in declaration order unless a rule skips them. ART needs
                // profile.HasAccessPartList, and when isFiltred is true, BatterySystem, ART and
                // BatteryRoom are skipped.
                if (!profile.HasAccessPartList && sa == SystemType.ART)
                {
                    continue;
                }

                // Exclure les cas suivants

                // Filiter les type system  : 
                if (isFiltred &&
                    (sa == SystemType.BatterySystem
                    || sa == SystemType.ART
                    || sa == SystemType.BatteryRoom))
                {
                    continue;
                }

                // With a project given, SingleStand is offered only if the project already holds a
                // SingleStand system. Without a project it is always offered, since no other rule
                // touches it.
                if (sa == SystemType.SingleStand && project != null)
                {
                    if (project.Systems.Any(s => s.SystemType == SystemType.SingleStand) == false)
                    {
                        continue;
                    }
                }

                lstSystemType.Add(sa);
            }

            return lstSystemType.ToList();
        }

        /// <summary>
        /// Gets the end lug position list.
        /// </summary>
        public static ObservableCollection<EndLugPositions> GetEndLugPositionList(WiringPrinciple wiring = null)
        {
            IEnumerable<EndLugPositions> endlugPositionsLST = from EndLugPositions state in Enum.GetValues(typeof(EndLugPositions)) select state;
            ObservableCollection<EndLugPositions> lstResult = new ObservableCollection<EndLugPositions>();
            lstResult.Clear();

            // Parcourir la list des types disponibles et afficher ceux aui reponde aux filtres 
            foreach (EndLugPositions elp in endlugPositionsLST)
            {
                lstResult.Add(elp);
            }

            // on cache DoubleEndLugLeft et DoubleEndLugRight
            if (wiring != null && wiring.Crosswise)
            {
                // For a crosswise wiring, only the last two values in enum declaration order are
                // kept. The loop removes the head Count - 2 times, so with five values the first
                // three go.
                int lenght = lstResult.Count - 2;       // (0) DoubleEndLugLeft et (1)DoubleEndLugRight 
                for (int i = 0; i < lenght; i++)
                {
                    lstResult.Remove(lstResult[0]);
                }
            }
            else
            {
                // Otherwise, including when wiring is null, the list holds exactly two entries:
                // DefaultStartPosition and DefaultStartPositionRight parsed by enum name. Each
                // falls back to DoubleEndLugLeft or DoubleEndLugRight when its name is null.
                // Enum.Parse throws on a name that is not an EndLugPositions member.
                List<EndLugPositions> AllEndLug = new List<EndLugPositions>
                                                      {
                                                          wiring?.DefaultStartPosition == null
                                                              ? EndLugPositions.DoubleEndLugLeft
                                                              : (EndLugPositions)Enum.Parse(typeof(EndLugPositions), wiring.DefaultStartPosition),
                                                          wiring?.DefaultStartPositionRight == null
                                                              ? EndLugPositions.DoubleEndLugRight
                                                              : (EndLugPositions)Enum.Parse(typeof(EndLugPositions), wiring.DefaultStartPositionRight)
                                                      };
                lstResult = new ObservableCollection<EndLugPositions>(AllEndLug);
            }

            return lstResult;
        }

        /// <summary>
        /// Gets the placement list.
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<Placement> GetPlacementList()
        {
            // Returns every Placement value in declaration order, in a new collection on each
            // call.
            IEnumerable<Placement> endlugPositionsLST = from Placement state in Enum.GetValues(typeof(Placement)) select state;
            ObservableCollection<Placement> lstResult = new ObservableCollection<Placement>();
            lstResult.Clear();

            // Parcourir la list des types disponibles et afficher ceux aui reponde aux filtres 
            foreach (Placement elp in endlugPositionsLST)
            {
                lstResult.Add(elp);
            }

            return lstResult;
        }

        /// <summary>
        /// Translate packed type
        /// </summary>
        /// <param name="lstSource">The LST source.</param>
        /// <param name="prefUser">The pref user.</param>
        /// <returns></returns>
        public List<PackedType> TranslatePackType(List<PackedType> lstSource, Preference prefUser)
        {
            string messageLanguageTag = prefUser.LanguageDbCode;

            // new list
            List<PackedType> lstResultat = new List<PackedType>();

            // Each result copies only the reference and the translated designation; lstSource must
            // not be null.
            lstSource.ForEach(l =>
                                 lstResultat
                                  .Add(new PackedType() { PackedTypeReference = l.PackedTypeReference, PackedTypeDesignation = ObjectData.GetMultilanguePropertyValue(messageLanguageTag, l, "PackedTypeDesignation") }));

            return lstResultat;
        }

        /// <summary>
        /// Translate operation frequency
        /// </summary>
        /// <param name="lstSource">The LST source.</param>
        /// <param name="prefUser">The pref user.</param>
        /// <returns></returns>
        public List<TcoOperationFrequency> TranslateOperationFrequency(List<TcoOperationFrequency> lstSource, Preference prefUser)
        {
            string messageLanguageTag = prefUser.LanguageDbCode;

            // new list
            List<TcoOperationFrequency> lstResultat = new List<TcoOperationFrequency>();
            // A null source gives an empty list here, unlike the other Translate methods.
            if (lstSource != null)
            {
                lstSource.ForEach(l =>
                                  lstResultat
                                      .Add(new TcoOperationFrequency()
                                      {
                                          TcoOperationFrequencyReference = l.TcoOperationFrequencyReference,
                                          TcoOperationFrequencyDesignation =
                                              ObjectData.GetMultilanguePropertyValue(messageLanguageTag, l,
                                                  "TcoOperationFrequencyDesignation")
                                      }));
            }

            return lstResultat;
        }

        /// <summary>
        /// Translate WiringPrinciple
        /// </summary>
        /// <param name="lstSource">The LST source.</param>
        /// <param name="prefUser">The pref user.</param>
        /// <returns></returns>
        public List<WiringPrinciple> TranslateWiringPrinciple(List<WiringPrinciple> lstSource, Preference prefUser)
        {
            string messageLanguageTag = prefUser.LanguageDbCode;

            // new list
            List<WiringPrinciple> lstResultat = new List<WiringPrinciple>();

            // Copies the identifier, comment, crosswise flag and the three per-row cell counts,
            // and translates the designation. DefaultStartPosition and DefaultStartPositionRight
            // are not copied from the source.
            lstSource.ForEach(l =>
                                 lstResultat
                                  .Add(new WiringPrinciple()
                                  {
                                      WiringPrincipleId = l.WiringPrincipleId,
                                      Comment = l.Comment,
                                      Crosswise = l.Crosswise,
                                      NbrOfCellsPerRowCompact = l.NbrOfCellsPerRowCompact,
                                      NbrOfCellsPerRowSeismic = l.NbrOfCellsPerRowSeismic,
                                      NbrOfCellsPerRowStandard = l.NbrOfCellsPerRowStandard,
                                      WiringPrincipleDesignation = ObjectData.GetMultilanguePropertyValue(messageLanguageTag, l, "WiringPrincipleDesignation")
                                  }));

            return lstResultat;
        }

        /// <summary>
        /// Translates MotorTypes
        /// </summary>
        /// <param name="lstSource">The LST source.</param>
        /// <param name="prefUser">The pref user.</param>
        /// <returns></returns>
        public List<MotorType> TranslateMotorTypes(List<MotorType> lstSource, Preference prefUser)
        {
            string messageLanguageTag = prefUser.LanguageDbCode;

            // new list
            List<MotorType> lstResultat = new List<MotorType>();

            // A new MotorType holds only the reference and the designation in the user's language.
            lstSource.ForEach(l =>
                                 lstResultat
                                  .Add(new MotorType() { MotorTypeReference = l.MotorTypeReference, MotorTypeDesignation = ObjectData.GetMultilanguePropertyValue(messageLanguageTag, l, "MotorTypeDesignation") }));

            return lstResultat;
        }

        /// <summary>
        /// Translates StarterMotorsNumbers
        /// </summary>
        /// <param name="lstSource">The LST source.</param>
        /// <param name="prefUser">The pref user.</param>
        /// <returns></returns>
        public List<StarterMotorsNumber> TranslateStarterMotorsNumbers(List<StarterMotorsNumber> lstSource, Preference prefUser)
        {
            string messageLanguageTag = prefUser.LanguageDbCode;

            // new list
            List<StarterMotorsNumber> lstResultat = new List<StarterMotorsNumber>();

            // A new StarterMotorsNumber holds only the reference and the designation in the user's
            // language.
            lstSource.ForEach(l =>
                                 lstResultat
                                  .Add(new StarterMotorsNumber() { StarterMotorsNumberReference = l.StarterMotorsNumberReference, StarterMotorsNumberDesignation = ObjectData.GetMultilanguePropertyValue(messageLanguageTag, l, "StarterMotorsNumberDesignation") }));

            return lstResultat;
        }

        /// <summary>
        /// Loads all trace's not sent data from db
        /// </summary>
        /// <returns></returns>
        public List<StandAloneTrace> LoadTraceData()
        {
            string brand = _brand.ToString();

            // The repository is opened with the local database path and password and disposed at
            // the end of the using block, so ToList runs the query while it is still open.
            using (MainDataRepository repository = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                RefDataContext _dataContext = new RefDataContext();
                // Pending traces are those still in status 0 with IsTraceToSend true, the state
                // the save methods give them.
                return repository.Filter<StandAloneTrace>(t => t.TraceStatus == 0 && t.IsTraceToSend == true).ToList();
            }
        }

        /// <summary>
        /// Loads all trace data from db
        /// </summary>
        /// <returns></returns>
        public List<StandAloneTrace> LoadTraceDataAll()
        {
            string brand = _brand.ToString();

            using (MainDataRepository repository = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                RefDataContext _dataContext = new RefDataContext();
                // Returns every trace regardless of status or send flag.
                return repository.All<StandAloneTrace>().ToList();
            }
        }

        /// <summary>
        /// Deletes the specified LST trace.
        /// </summary>
        /// <param name="lstTrace">The LST trace.</param>
        public void DeleteTraceData(List<StandAloneTrace> lstTrace)
        {
            string brand = _brand.ToString();

            using (MainDataRepository repository = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                // All deletions go through one repository instance, one trace at a time in list
                // order.
                foreach (StandAloneTrace sat in lstTrace)
                {
                    RefDataContext _dataContext = new RefDataContext();
                    repository.Delete(sat);
                }
            }
        }

        public int DeleteTraceData()
        {
            string brand = _brand.ToString();

            using (MainDataRepository repository = new MainDataRepository(DatabasePath, DatabasePassword))
            {
                RefDataContext _dataContext = new RefDataContext();
                // Removes the traces that UpdateTraces has marked (status 1, not to send) and
                // returns the repository's Delete result.
                return repository.Delete<StandAloneTrace>(t => t.TraceStatus == 1 && t.IsTraceToSend == false);
            }
        }

        /// <summary>
        /// Saves the trace data.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <param name="user">The user.</param>
        /// <param name="objectToTrace">The object to trace.</param>
        /// <param name="traceType">Type of the trace.</param>
        /// <param name="brand">The brand.</param>
        /// <param name="project">The project.</param>
        /// <example>log.SaveTraceData(license, user, ssTS, TraceType.GallaviaSynapseScope, "GALLAVIA", uns.Project);</example>
        public bool SaveTraceData<T>(LicenseInfo license, User user, T objectToTrace, TraceType traceType, string brand, Project project, string basicsVersion)
        {
            // Failures are handled at two levels, and both report false instead of throwing. The
            // inner catch handles failures while building or creating the trace and logs the
            // repository's validation errors. The outer catch handles failures while opening or
            // disposing the repository.
            try
            {
                string currentBrand = _brand.ToString();

                using (MainDataRepository repository = new MainDataRepository(DatabasePath, DatabasePassword))
                {
                    try
                    {
                        // A missing user gives UserID -1 and UserName "UNKNOWN". A missing project
                        // gives empty strings for its text fields and null for its id,
                        // application, country, market and segment. The payload is serialized to
                        // XML only when objectToTrace is not null, and every trace gets a new
                        // UserTraceId.
                        StandAloneTrace sat = new StandAloneTrace
                        {
                            TraceDate = DateTime.Now,
                            CreationDate = DateTime.Now,
                            Brandreference = brand,
                            TraceData = objectToTrace == null ? null : XmlHelper.Serialize(objectToTrace),
                            UserID = user != null ? user.UserID : -1,
                            TraceType = traceType.ToString(),
                            UserName = user != null ? user.UserName : "UNKNOWN",
                            PCName = license.MachineName,
                            DomainName = license.MachineDomainName,
                            TraceStatus = 0,
                            IsTraceToSend = true,
                            ProjectId = project?.ProjectIdentifier,
                            BaSiCsVersion = basicsVersion,
                            ProjectName = project == null ? "" : project.ProjectName,
                            ProjectReference = project == null ? "" : project.ProjectReference,
                            ProjectApplication = project != null && project.ProjectApplication != null ? project.ProjectApplication.ApplicationId : (int?)null,
                            ProjectInstallationCountry = project == null || project.ProjectInstallationCountry == null ? null : project.ProjectInstallationCountry.CountryCode,
                            ProjectCustomerReference = project == null ? "" : project.CustomerName,
                            EndUserName = project == null ? "" : project.EndUserName,
                            OpportunityID = project == null ? "" : project.OpportunityID,
                            EndUserMarket = project != null && project.EndUserMarket != null ? project.EndUserMarket.MarketId : (int?)null,
                            EndUserBusiness = project != null && project.ProjectSegment != null ? project.ProjectSegment.SegmentId : (int?)null,
                            ExtractionStatus = null,
                            UserTraceId = Guid.NewGuid()
                        };

                        repository.Create(sat);
                    }
                    catch (Exception)
                    {

                        string context = repository.GetValidationErrors<StandAloneTrace>();
                        _log.Debug($"Error  : SaveTraceData - Context{context}");
                        return false;
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                _log.Debug("Error  : SaveTraceData - Technical", ex);
                return false;
            }
        }

        /// <summary>
        /// Saves the trace data.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <param name="user">The user.</param>
        /// <param name="objectToTrace">The object to trace.</param>
        /// <param name="traceType">Type of the trace.</param>
        /// <param name="brand">The brand.</param>
        /// <param name="project">The project.</param>
        /// <example>log.SaveTraceData(license, user, ssTS, TraceType.GallaviaSynapseScope, "GALLAVIA", uns.Project);</example>
        public bool SaveTraceDataWithoutProject<T>(LicenseInfo license, User user, T objectToTrace, TraceType traceType, string brand, Project project, string basicsVersion)
        {
            // Writes the same trace as SaveTraceData but leaves every project field unset. A
            // single catch logs any failure and returns false, without reading validation errors.
            try
            {
                using (MainDataRepository repository = new MainDataRepository(DatabasePath, DatabasePassword))
                {

                    StandAloneTrace sat = new StandAloneTrace
                    {
                        TraceDate = DateTime.Now,
                        CreationDate = DateTime.Now,
                        Brandreference = brand,
                        TraceData = objectToTrace == null ? null : XmlHelper.Serialize(objectToTrace),
                        UserID = user != null ? user.UserID : -1,
                        TraceType = traceType.ToString(),
                        UserName = user != null ? user.UserName : "UNKNOWN",
                        PCName = license.MachineName,
                        DomainName = license.MachineDomainName,
                        TraceStatus = 0,
                        IsTraceToSend = true,
                        BaSiCsVersion = basicsVersion,
                        ExtractionStatus = null,
                        UserTraceId = Guid.NewGuid()
                    };

                    repository.Create(sat);
                }

                return true;
            }
            catch (Exception ex)
            {
                _log.Debug("Error  : SaveTraceData - Technical", ex);
                return false;
            }
        }

        /// <summary>
        /// updates the traces.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <param name="user">The user.</param>
        /// <param name="lstTrace">The LST trace.</param>
        public bool UpdateTraces(LicenseInfo license, User user, List<StandAloneTrace> lstTrace)
        {
            try
            {
                // A null or empty list returns false without opening the database.
                if (lstTrace == null || lstTrace.Count == 0)
                {
                    return false;
                }

                string brand = _brand.ToString();

                using (MainDataRepository repository = new MainDataRepository(DatabasePath, DatabasePassword))
                {
                    try
                    {
                        foreach (StandAloneTrace sat in lstTrace)
                        {
                            // Each trace gets the update time and user ("UNKNOWN" when user is
                            // null) and moves to status 1 with IsTraceToSend false. That removes
                            // it from LoadTraceData's results and makes it eligible for the
                            // parameterless DeleteTraceData.
                            sat.UpdateDate = DateTime.Now;
                            sat.UpdateUser = user != null ? user.UserName : "UNKNOWN";
                            sat.TraceStatus = 1;
                            sat.IsTraceToSend = false;
                            repository.Update(sat);
                        }

                    }
                    catch (Exception)
                    {

                        string context = repository.GetValidationErrors<StandAloneTrace>();
                        _log.Debug($"Error  : SaveTraceData - Context{context}");
                        return false;
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                _log.Debug("Error  : SaveTraceData - Technical", ex);
                return false;
            }
        }

       /// <summary>
        /// Gets the list terminal connexion.
       /// </summary>
       /// <param name="element">The element.</param>
       /// <param name="refDataContext">The ref data context.</param>
       public void GetListTerminalConnexion(Element element, RefDataContext refDataContext)
       {
            // Works like GetListStringConnexion but selects "BatteryConnectionOption" variants,
            // and only rows flagged stdCell are kept.
            refDataContext.LstTerminalConnexion = refDataContext.LstCellCellVariants
                    .Where(c => c.stdCell
                        && c.EquippedElementPartNumber == element.EquippedElementPartNumber
                        && c.CellVariant.CellVariantTypeId == "BatteryConnectionOption")
                    .ToList();
        }

        /// <summary>
        /// The same lookup as GetStringConnectionAccessory, keyed on the selected terminal
        /// connection's CellVariantId. It returns null when no accessory matches.
        /// </summary>
        public Accessory GetTerminalConnectionAccessory(Configuration config, RefDataContext refDataContext)
        {
            List<Accessory> lstAccessories = refDataContext.LstAccessories.Where
                (c => c.AccessoryTypeReference == config.TerminalConnection.CellVariantId &&
                      c.DesignResponsibleList != null &&
                      c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString()))
                .ToList();

            if (lstAccessories != null && lstAccessories.Count() > 0)
            {
                return lstAccessories.First();
            }

            return null;
        }

        #endregion
    }
}
