/*
 * Builds semicolon-separated part list export files for ordering, plus a few helpers around them.
 * Construct3MData turns one PartList into text lines and derives a file name from the same data.
 * It adds a header row, accessory rows and, when asked, test rows. ExportRowTo3M writes one part
 * list per file, while ExportRowTo3MGlobal appends the lines of every configuration into one
 * shared StringBuilder and writes once; Write3MFile does the disk output for both. The export
 * folder is kept per user and per brand through RegistryHelper, and separate helpers build a label
 * translation map and a date-based order number.
 */
#region Usings

using log4net;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Basics.Entities;
using Basics.DataAccess;
using Basics.DataAccess.DTO;
using System.Globalization;

#endregion

namespace Basics.Customer.Business
{
    /// <summary>
    /// Service methods bound to one brand; _brand, which names the registry values below, is
    /// inherited from BaseServices and set through the constructor.
    /// </summary>
    public class PartListService : BaseServices
    {
        #region Fields

        private readonly log4net.ILog _log = LogManager.GetLogger(typeof(PartListService));

        #endregion

        #region Constructors

        /// <summary>
        /// Passes brand, brand info and reference data context straight to BaseServices; no state
        /// of its own is set here.
        /// </summary>
        public PartListService(Brand brand, BrandInfo brandInfo, RefDataContext refDataContext)
            : base(brand, brandInfo, refDataContext)
        {
        }

        #endregion

        /// <summary>
        /// Returns the export folder stored for the current brand. If the read throws, the user's
        /// Personal (Documents) folder is written as the new value and returned, so a later read
        /// can find it. The using block disposes the helper on either path.
        /// </summary>
        public string GetExportM3Folder()
        {
            string exportPath = "";
            using (var regUser = new Arcade.Tools.RegistryHelper("Software\\BaSiCs"))
            {
                // The value name is the brand's ToString text, so each brand keeps its own folder
                // setting.
                try { exportPath = regUser.GetHKCurrentUserStringValue(_brand.ToString(), "ExportM3Folder"); }
                catch
                {
                    regUser.SetHKCurrentUserValue(_brand.ToString(), "ExportM3Folder", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    exportPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
            return exportPath;
            
        }

        /// <summary>
        /// Stores path as the brand's export folder. If that write throws, the Personal folder is
        /// stored instead and the exception is swallowed, so the caller gets no signal that its
        /// path was not kept.
        /// </summary>
        public void SetExportM3Folder(string path)
        {
            using (var regUser = new Arcade.Tools.RegistryHelper("Software\\BaSiCs"))
            {
                try { regUser.SetHKCurrentUserValue(_brand.ToString(), "ExportM3Folder", path); }
                catch
                {
                    regUser.SetHKCurrentUserValue(_brand.ToString(), "ExportM3Folder", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }
            }
        }

        /// <summary>
        /// Appends export lines for orderPartList to sb and sets fileName. The builder is appended
        /// to, never cleared, which is what lets ExportRowTo3MGlobal gather several part lists in
        /// one builder. With a null part list nothing is appended and fileName keeps its incoming
        /// value. AddlineNumbers decides whether the header row is written and adds part list and
        /// line numbers as trailing fields; withTests adds test rows.
        /// </summary>
        public void Construct3MData(CultureInfo ci, PartList orderPartList, int nbrConfigToOrder, ref StringBuilder sb, ref string fileName, bool AddlineNumbers, bool withTests)
        {
            if (orderPartList != null)
            {
                string StandNum = "";
                string StandTag = "";
                // Read once, so every line of this call carries the same stock date even if the
                // loop runs across midnight.
                DateTime stockDate = DateTime.Now;
                // Stand lines and test lines are buffered apart and added to sb only after all
                // other lines, so within one part list the order is regular rows, then stands,
                // then tests.
                StringBuilder Standssb = new StringBuilder();
                StringBuilder TestSb = new StringBuilder();
                // Rows are sorted by part list number, then line number. ToList builds a new list,
                // so the inserts and additions below change only this working list, not
                // orderPartList.Details.
                List<PartListRow> PartListRows = orderPartList.Details.OrderBy(c => c.PartListNumber).ThenBy(c => c.LineNumber).ToList().Copy();

                // Test flag written into battery lines and into the file name: "T" once any test
                // is checked, otherwise "N".
                string battChecked = "N";
                foreach (PartlistTest tst in orderPartList.PartlistTest)
                {
                    if (tst.IsTestchecked)
                        battChecked = "T";
                }
                string ChargeMark = "";
                string DeliveryMark = "";
                // Charge and delivery marks come from the state of charge; any other state leaves
                // both empty, which drops them from the lines and the file name. Example: FreshWet
                // gives "F" and "D".
                switch (orderPartList.ChargeStateReference)
                {
                    case StateOfCharge.DryCharged: ChargeMark = "F"; DeliveryMark = "C"; break;
                    case StateOfCharge.FreshWet: ChargeMark = "F"; DeliveryMark = "D"; break;
                    case StateOfCharge.RefreshedWet: ChargeMark = "W"; DeliveryMark = "D"; break;
                    default: ChargeMark = ""; DeliveryMark = ""; break;
                }
                int lastCell = 0;
                foreach (PartListRow r in PartListRows)
                {
                    if (r.Type <= PartListRowType.ForwardAsAccountSold)
                        lastCell++;
                }
                // The insert position starts at the last existing row and is incremented before
                // each insert. Each accessory therefore lands after all detail rows and after the
                // previous accessory, keeping accessory order. Example: 4 rows give lastCell 3,
                // and accessories go to indexes 4, 5 and so on.
                lastCell = PartListRows.Count - 1;
                foreach (Accessory accs in orderPartList.PartListAccessories.OrderBy(c => c.PartListNumber).ThenBy(c => c.LineNumber))
                {
                    PartListRow pr = new PartListRow();
                    pr.Type = PartListRowType.AccessorySection;
                    // The designation is picked by UI language: the L2 text for French, the first
                    // designation for English and any other language. An empty designation leaves
                    // Description as the new row had it.
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        case "en": if (!string.IsNullOrEmpty(accs.AccesssoryDesignation)) pr.Description = accs.AccesssoryDesignation; break;
                        case "fr": if (!string.IsNullOrEmpty(accs.AccesssoryDesignationL2)) pr.Description = accs.AccesssoryDesignationL2; break;
                        default: if (!string.IsNullOrEmpty(accs.AccesssoryDesignation)) pr.Description = accs.AccesssoryDesignation; break;
                    }
                    pr.PartNumber = accs.AccesssoryPartnumber;
                    pr.Quantity = accs.Quantity;
                    pr.LineNumber = accs.LineNumber;
                    pr.PartListNumber = accs.PartListNumber;
                    lastCell++;
                    PartListRows.Insert(lastCell, pr);
                }

                // Header row for the whole delivery, with the battery system label as part number
                // and the configuration string as description. It has no line number and goes to
                // index 0, ahead of everything inserted above.
                PartListRow prList = new PartListRow();
                prList.Type = PartListRowType.DeliveryBatteries;
                prList.PartNumber = orderPartList.BattSysLabel;
                prList.Quantity = orderPartList.BattSysQuantity;
                prList.Description = orderPartList.ConfigurationString;
                prList.LineNumber = null;
                prList.PartListNumber = orderPartList.PartListNumber;
                PartListRows.Insert(0, prList);
                if (withTests)
                {
                    // Only tests with a positive quantity become rows; they are added at the end
                    // and later routed to TestSb.
                    foreach (PartlistTest tt in orderPartList.PartlistTest.Where(t => t.Quantity > 0))
                    {
                        PartListRow pr = new PartListRow();
                        pr.Type = PartListRowType.TestsSection;
                        switch (ci.TwoLetterISOLanguageName)
                        {
                            case "en": if (!string.IsNullOrEmpty(tt.Test.TestDesignation)) pr.Description = tt.Test.TestDesignation; break;
                            case "fr": if (!string.IsNullOrEmpty(tt.Test.TestDesignationL2)) pr.Description = tt.Test.TestDesignationL2; break;
                            default: if (!string.IsNullOrEmpty(tt.Test.TestDesignation)) pr.Description = tt.Test.TestDesignation; break;
                        }
                        pr.PartNumber = tt.Test.TestPartNumber;
                        pr.Quantity = (int)tt.Quantity;
                        pr.LineNumber = tt.LineNumber;
                        pr.PartListNumber = tt.PartListNumber;
                        PartListRows.Add(pr);
                    }
                }
                PartListRowType prt = PartListRowType.DeliveryBatteries;

                foreach (PartListRow row in PartListRows)
                {
                    // Without line numbers the header row is skipped entirely, so single exports
                    // list only parts; the global export keeps it as the first line of each part
                    // list.
                    if (!AddlineNumbers && row.Type == PartListRowType.DeliveryBatteries) continue; //first row "ENTITE"
                    prt = row.Type;
                    // A row with no positive quantity (the larger of Quantity and QuantitySaisie)
                    // or no part number produces no line at all.
                    if (Math.Max(row.Quantity, row.QuantitySaisie) > 0 && row.PartNumber != null && row.PartNumber != "")
                    {
                        int iQty = Math.Max(row.Quantity, row.QuantitySaisie);
                        // A part number cell can hold several comma-separated numbers. Each gets
                        // its own line, with dashes and surrounding spaces removed, and the
                        // quantity is shared out by rounding up. Example: quantity 5 and "A-1,
                        // B-2" give lines "A1" and "B2", each with quantity 3.
                        string[] partnumbers = row.PartNumber.Split(',');
                        for (int j = 0; j < partnumbers.Length; j++)
                        {
                            StringBuilder lineSB = new StringBuilder();
                            lineSB.Append(partnumbers[j].Trim().Replace("-", ""));
                            // Field order on a line: part number, description, quantity, test
                            // flag, charge mark, delivery mark, date, an empty field,
                            // configuration count. With line numbers these are followed by another
                            // empty field, the part list number and the line number.
                            lineSB.Append(";");
                            lineSB.Append(row.Description);
                            lineSB.Append(";");
                            lineSB.Append(Math.Ceiling((decimal)iQty / (decimal)partnumbers.Length).ToString());
                            lineSB.Append(";");
                            // The three marks are filled only for rows whose type is at or below
                            // ForwardAsAccountSold in enum order, excluding the header. Other rows
                            // keep the fields empty, so every line has the same number of
                            // separators.
                            if (prt != PartListRowType.DeliveryBatteries && prt <= PartListRowType.ForwardAsAccountSold)
                            {
                                // StandNum comes from the first such row: its description up to
                                // the first dash, with spaces removed, so "AB 12-X" gives "AB12".
                                // It feeds only the file name.
                                if (StandNum == "")
                                    StandNum = row.Description.Split('-')[0].Replace(" ", "");
                                lineSB.Append(battChecked);
                            }
                            lineSB.Append(";");
                            if (prt != PartListRowType.DeliveryBatteries && prt <= PartListRowType.ForwardAsAccountSold)
                            {
                                lineSB.Append(ChargeMark);
                            }
                            lineSB.Append(";");
                            if (prt != PartListRowType.DeliveryBatteries && prt <= PartListRowType.ForwardAsAccountSold)
                            {
                                lineSB.Append(DeliveryMark);
                            }
                            lineSB.Append(";");
                            lineSB.Append(stockDate.ToString("yyyyMMdd"));    // yyyyMMdd
                            lineSB.Append(";");
                            lineSB.Append(";");
                            // The configuration count is repeated on every line, so a reader of
                            // the file needs no header to know it.
                            lineSB.Append(nbrConfigToOrder.ToString());
                            lineSB.Append(";");
                            if (AddlineNumbers)
                            {
                                lineSB.Append(";");
                                lineSB.Append(row.PartListNumber);
                                lineSB.Append(";");
                                lineSB.Append(row.LineNumber);
                            }
                            lineSB.AppendLine();
                            // Stand rows also extend StandTag for the file name with their
                            // quantity and a reworked description. Example: quantity 2 and "Stand
                            // 2-3" append "_2xSTAND_2_3".
                            if (row.IsStand)
                            {
                                Standssb.Append(lineSB);
                                StandTag = StandTag + "_" + Math.Ceiling((decimal)iQty / (decimal)partnumbers.Length).ToString() + row.Description.Replace("Stand", "xSTAND_").Replace("-", "_").Replace(" ", "");
                            }
                            else
                            {
                                if (row.Type == PartListRowType.TestsSection)
                                    TestSb.Append(lineSB);
                                else
                                    sb.Append(lineSB);
                            }
                        }
                    }
                }
                // Only now does sb receive this part list's buffered stand and test lines, after
                // its regular lines and before any later part list's lines.
                sb.Append(Standssb);
                sb.Append(TestSb);

                // The name joins the element quantity, "x", StandNum, the test flag with the
                // charge and delivery marks, StandTag, the configuration count and the first six
                // characters of the order reference. Example: 24, "AB12", "N", "F", "C",
                // "_2xSTAND_2_3", 3 and "ABCDEF123" give "24xAB12_NFC_2xSTAND_2_3_3_ABCDEF.txt".
                // Substring throws if the reference is shorter than six characters.
                fileName = orderPartList.EquippedElementQuantity.ToString() + "x" + StandNum + "_" + battChecked + ChargeMark + DeliveryMark + StandTag + "_" + nbrConfigToOrder.ToString() + "_" + orderPartList.OrderPartListReference.Substring(0, 6) + ".txt";
            }
        }

        /// <summary>
        /// Exports one part list to its own file in exportRootPath, creating the folder if needed.
        /// Its lines carry no line numbers, no header row and no test rows, and fullPath receives
        /// the path of the written file.
        /// </summary>
        public void ExportRowTo3M(CultureInfo ci, Project project, string exportRootPath, Configuration config, PartList orderPartList, int nbrConfigToOrder, ref string fullPath)
        {
            string fileName = "";
            StringBuilder sb = new StringBuilder();
            string exportPath = exportRootPath;
            if (!System.IO.Directory.Exists(exportPath))
            {
                System.IO.Directory.CreateDirectory(exportPath);
            }
            Construct3MData(ci, orderPartList, nbrConfigToOrder, ref sb, ref fileName, false, false);
            // fullPath is assigned before the write, so the caller's variable already holds the
            // intended path even if Write3MFile throws.
            fullPath = System.IO.Path.Combine(exportPath, fileName);
            Write3MFile(exportPath, fileName, sb);
        }

        /// <summary>
        /// Writes the part list of every configuration into one file named after the project
        /// reference, for example "P100_Partlist_All.txt" for reference "P100". Each part list is
        /// exported with line numbers, its header row and its tests, using its own BattSysQuantity
        /// as the configuration count.
        /// </summary>
        public void ExportRowTo3MGlobal(CultureInfo ci, Project project, string exportRootPath, List<Configuration> configs, ref string fullPath)
        {
            string fileName = "";
            string basefilename = "";
            StringBuilder sb = new StringBuilder();
            string exportPath = exportRootPath;
            if (!System.IO.Directory.Exists(exportPath))
            {
                System.IO.Directory.CreateDirectory(exportPath);
            }
            foreach (Configuration cfg in configs)
            {
                // All calls share sb, so lines pile up in configuration order. Each call's
                // computed fileName is overwritten by the next, and the combined file uses
                // basefilename instead. cfg.PartList is read before the call, so a configuration
                // without a part list throws here rather than being skipped.
                Construct3MData(ci, cfg.PartList, cfg.PartList.BattSysQuantity, ref sb, ref fileName, true, true);
            }
            basefilename = project.ProjectReference + "_Partlist_All.txt";
            fullPath = System.IO.Path.Combine(exportPath, basefilename);
            Write3MFile(exportPath, basefilename, sb);
        }

        /// <summary>
        /// Replaces any file at exportPath, a backslash and fileName with the builder's text. It is
        /// written as UTF-8 with Encoding.UTF8, which emits a byte order mark.
        /// </summary>
        private void Write3MFile(string exportPath, string fileName, StringBuilder sb)
        {
            if (System.IO.File.Exists(exportPath + "\\" + fileName))
                System.IO.File.Delete(exportPath + "\\" + fileName);
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(exportPath + "\\" + fileName, false, System.Text.Encoding.UTF8))
            {
                sw.Write(sb.ToString());
                sw.Close();
            }
        }

        /// <summary>
        /// Maps each English label to its translation from the shared TranslationManager in the
        /// current language. Dictionary.Add throws on a duplicate key, so every label here and in
        /// getTranslation must be distinct. The default comparer is case-sensitive, so "End lug"
        /// and "End Lug" are separate entries.
        /// </summary>
        public Dictionary<string,string> GetTranslationDictionnary()
        {
            Dictionary<string, string> translations = new Dictionary<string, string>();
            translations.Add("Electrolyte", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Electrolyte").ToString());
            translations.Add("Oil", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Oil").ToString());
            translations.Add("Stand", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Stand").ToString());
            translations.Add("Spacers, bars of", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Spacers, bars of").ToString());
            translations.Add("Connector between blocks", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector between blocks").ToString());
            translations.Add("Rigid conn. between rows, inside-inside", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Rigid conn. between rows, inside-inside").ToString());
            translations.Add("Connector cover between blocks", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover between blocks").ToString());
            translations.Add("Connector cover between rows", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover between rows").ToString());
            translations.Add("Connector cover inter-row ins-ins", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover inter-row ins-ins").ToString());
            translations.Add("Connector cover inter-row ins-outs", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover inter-row ins-outs").ToString());

            translations.Add("End Lug cover", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("End Lug cover").ToString());
            translations.Add("End lug", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("End lug").ToString());
            translations.Add("Connector cover, bars of", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover, bars of").ToString());
            translations.Add("Connector cover between rows, bars of", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover between rows, bars of").ToString());
            translations.Add("End of row connector cover", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("End of row connector cover").ToString());
            translations.Add("Installation and operating instructions", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Installation and operating instructions").ToString());
            translations.Add("IP2X Assembly instructions", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("IP2X Assembly instructions").ToString());
            translations.Add("End Lug", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("End Lug").ToString());
            translations.Add("Cable between tiers", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between tiers").ToString());
            translations.Add("Collecting bar", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Collecting bar").ToString());
            translations.Add("Cable between steps/rows, inside-outside", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between steps/rows, inside-outside").ToString());
            translations.Add("Cable between steps/rows, inside-inside", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between steps/rows, inside-inside").ToString());
            translations.Add("Cable between steps/rows, outside-outside", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between steps/rows, outside-outside").ToString());
            translations.Add("Connector between steps/rows, inside-outside", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector between steps/rows, inside-outside").ToString());

            translations.Add("inter-step cable, 6 AWG (13.3mm^2), 1/4 lugs, heat shrink, 534mm", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("inter-step cable, 6 AWG (13.3mm^2), 1/4 lugs, heat shrink, 534mm").ToString());
            translations.Add("inter-row cable, 6 AWG (13mm^2), 1/4 lugs, heatshrink, 356mm", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("inter-row cable, 6 AWG (13mm^2), 1/4 lugs, heatshrink, 356mm").ToString());
            translations.Add("inter-tier cable, 6 AWG (13.3mm^2), 1/4 lug, heat shrink, 1169mm", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("inter-tier cable, 6 AWG (13.3mm^2), 1/4 lug, heat shrink, 1169mm").ToString());
            translations.Add("Fill-up blocks", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Fill-up blocks").ToString());
            translations.Add("Inter-module link", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Inter-module link").ToString());
            translations.Add("Installation kit (one per string)", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Installation kit (one per string)").ToString());
            translations.Add("Connector cover", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover").ToString());
            translations.Add("Long Rigid conn. between rows, inside-inside", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Long Rigid conn. between rows, inside-inside").ToString());
            translations.Add("Long Rigid conn", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Long Rigid conn").ToString());
            translations.Add("Turned cable", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Turned cable").ToString());
            translations.Add("Front Adapter Connector Kit", Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Front Adapter Connector Kit").ToString());

            // The same set of base labels is added three times through getTranslation, once for
            // each tag suffix.
            string TagArm = "-Non IP2X";
            getTranslation(TagArm, ref translations);
            TagArm = "-IP2X Sol";
            getTranslation(TagArm, ref translations);
            TagArm = "-IP2X Chantier";
            getTranslation(TagArm, ref translations);
            return translations;
        }

        /// <summary>
        /// Adds the suffixed variants, such as "Collecting bar-IP2X Sol"; each key is the exact
        /// string passed to Translate. Calling this twice with the same tag makes Add throw on the
        /// first repeated key.
        /// </summary>
        private void getTranslation(string sTag, ref Dictionary<string, string> translations)
        {
            translations.Add("Connector between blocks" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector between blocks" + sTag).ToString());
            translations.Add("Collecting bar" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Collecting bar" + sTag).ToString());
            translations.Add("Collecting bar cover" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Collecting bar cover" + sTag).ToString());
            translations.Add("End lug" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("End lug" + sTag).ToString());
            translations.Add("Cable between steps/rows, inside-outside" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between steps/rows, inside-outside" + sTag).ToString());
            translations.Add("Cable between steps/rows, inside-inside" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between steps/rows, inside-inside" + sTag).ToString());
            translations.Add("Cable between steps/rows, outside-outside" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between steps/rows, outside-outside" + sTag).ToString());
            translations.Add("Cable between tiers" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Cable between tiers" + sTag).ToString());
            translations.Add("Rigid conn. between rows, inside-inside" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Rigid conn. between rows, inside-inside" + sTag).ToString());
            translations.Add("Connector cover, bars of" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover, bars of" + sTag).ToString());
            translations.Add("Connector cover gables" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover gables" + sTag).ToString());
            translations.Add("Connector between steps/rows, inside-outside" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector between steps/rows, inside-outside" + sTag).ToString());

            translations.Add("SPH Connector cover gables" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("SPH Connector cover gables" + sTag).ToString());
            translations.Add("End of row connector cover" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("End of row connector cover" + sTag).ToString());
            translations.Add("Connector between steps/rows, inside-inside" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector between steps/rows, inside-inside" + sTag).ToString());
            translations.Add("Connector between steps/rows, outside-outside" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector between steps/rows, outside-outside" + sTag).ToString());
            translations.Add("Connector cover" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover" + sTag).ToString());
            translations.Add("Connector cover between rows, bars of" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover between rows, bars of" + sTag).ToString());
            translations.Add("Connector cover between rows" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover between rows" + sTag).ToString());
            translations.Add("SPH Connector cover gables inter row" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("SPH Connector cover gables inter row" + sTag).ToString());
            translations.Add("Connector cover gables inter row" + sTag, Arcade.Wpf.i18n.TranslationManager.Instance.Translate("Connector cover gables inter row" + sTag).ToString());
            
        }
        /// <summary>
        /// Builds an order number from the current date as yyMMdd followed by OrderPartListID,
        /// padded to at least two digits. The project reference does not appear in the result.
        /// Example: month 3, day 7 and ID 5 give a number ending "030705"; ID 123 keeps all three
        /// digits.
        /// </summary>
        public string Ord_Ur01(Project project, PartList orderPartList)
        {
            string orderNumber = string.Empty;
            string project_ref = project.ProjectReference;
            try
            {
                if (project_ref == null || project_ref == "")
                {
                    project_ref = "XXXX";
                }
                // Day and month are zero-padded to two characters by hand, and only the last two
                // digits of the year are used.
                string day = System.DateTime.Now.Day.ToString();
                if (day.Length == 1)
                {
                    day = "0" + day;
                }
                string month = System.DateTime.Now.Month.ToString();
                if (month.Length == 1)
                {
                    month = "0" + month;
                }
                string year = System.DateTime.Now.Year.ToString();
                // Either branch yields the two-digit year, month, day and padded ID; a null or
                // empty reference has already been replaced by "XXXX".
                if (project_ref.Length > 4)
                {
                    orderNumber = year.Substring(year.Length - 2, 2) + month + day + orderPartList.OrderPartListID.ToString().PadLeft(2, '0');
                }
                else
                {
                    orderNumber = year.Substring(year.Length - 2, 2) + month + day + orderPartList.OrderPartListID.ToString().PadLeft(2, '0');
                }
                return orderNumber;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
