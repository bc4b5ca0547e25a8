/*
 * Builds the option lists for a terminal-connection picker. It filters reference data held in a
 * RefDataContext against the current Configuration and turns each match into a ComboBind whose
 * text uses the user's preferred units. Each public method works on one of the context's shared
 * lists (area, cable length, hole diameter or end-lug quantity): it creates the list if null,
 * clears it, fills it, then replaces it with a copy sorted by Value. GetEndLugListArea,
 * GetListCableArea and GetListHoleDiameterArea all write the same area list, so the one called
 * last decides its contents. Every method except GetListCableArea keeps a row only when an
 * accessory with the matching part number lists the configuration's design-responsible code. The
 * picture and Accessory come from the first such accessory.
 */
using Arcade.Tools;
using Basics.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Basics.Customer.Business
{
    public partial class RefDataServices : BaseServices
    {
        /// <summary>
        /// Candidate rows have a component equal to the cell variant, a thread equal to the
        /// element's terminal type, and an area at least the connector's end-lug area. Because the
        /// comparison is lifted over nullable values, a null area on either side drops the row.
        /// </summary>
        public void GetEndLugListArea(Configuration config, RefDataContext refDataContext, Preference prefUser, string partnumberToKeep)
        {
            List<BLCModelParameter> listParam_ = refDataContext.LstBLCModelParameters.Where(c => c.ModelComponent == config.TerminalConnection.CellVariantId && c.Thread == config.Element.TerminalType && c.Area >= config.WorkingConnector.EndLugArea).ToList();

            List<Accessory> lstAccsessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == config.TerminalConnection.CellVariantId).ToList();

            // Only for design-responsible code 1. partnumberToKeep is a single string, so Contains
            // is a substring test: part "AB" counts as listed when partnumberToKeep is "XABY".
            // When a collecting bar cover part number is set, only listed parts stay; otherwise
            // listed parts are removed. partnumberToKeep must be non-null on this path.
            if(config.CellRange.DesignResponsible == 1)
            {
                if (!string.IsNullOrEmpty(config.WorkingConnector.CollectingBarCoverPartNumber))
                    listParam_ = listParam_.Where(c=>partnumberToKeep.Contains(c.Partnumber)).ToList();
                else
                    listParam_ = listParam_.Where(c => !partnumberToKeep.Contains(c.Partnumber)).ToList();
            }

            // The existing list instance is reused and filled in place; only a null list is
            // replaced with a new one.
            if (refDataContext.LstTerminalConnexionArea == null)
                refDataContext.LstTerminalConnexionArea = new List<ComboBind>();

            // Clearing drops entries left by an earlier call, including those written by the
            // cable-area and cover-kit methods that share this list.
            refDataContext.LstTerminalConnexionArea.Clear();
            //Boucle sur le paramétrique
            foreach (var blcModel in listParam_)
            {
                //boucle sur les accessoires 
                var acc_listt = lstAccsessories.Where(c => c.AccesssoryPartnumber == blcModel.Partnumber && (c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString()))).ToList() ;
                // A parameter row becomes an option only when at least one accessory of this cell
                // variant has the same part number and a design-responsible list containing the
                // configuration's code as text.
                if(acc_listt != null  && acc_listt.Count > 0)
                {
                    if (blcModel.Area != null)
                    {
                        ComboBind cellTerminalConnectExit = new ComboBind();
                        // The cast truncates toward zero, so 2.5 mm² gives Value 2. The final sort
                        // uses this truncated number.
                        cellTerminalConnectExit.Value = (int)blcModel.Area.Value;
                        // Areas are stored in mm² and converted to PrefSquareMM2Unit, rounded to 3
                        // decimals. The unit label appended below comes from GetSurfaceUnit, which
                        // reads PrefSquareUnit instead.
                        double ricationConverted = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.MM2, prefUser.PrefSquareMM2Unit), 3);
                        // For part "P1", area 50 and thread "M8" with an mm² preference, the text
                        // is "P1 : A=50 (mm²) : M8". ToString follows the current culture, so the
                        // decimal separator can vary. Designation repeats the same text.
                        cellTerminalConnectExit.Text = blcModel.Partnumber + " : A=" + ricationConverted.ToString() + GetSurfaceUnit(prefUser) + " : " + blcModel.Thread;
                        // When several accessories match, only the first supplies the picture and
                        // the Accessory; the rest are ignored.
                        cellTerminalConnectExit.Data = acc_listt.First().PictureURL;
                        cellTerminalConnectExit.PartNumber = blcModel.Partnumber;
                        cellTerminalConnectExit.Designation = blcModel.Partnumber + " : A=" + ricationConverted.ToString() + GetSurfaceUnit(prefUser) + " : " + blcModel.Thread;
                        cellTerminalConnectExit.Accessory = acc_listt.First();
                        refDataContext.LstTerminalConnexionArea.Add(cellTerminalConnectExit);
                    }
                }
            }

            // The sorted result is a new list assigned back to the context. Anyone still holding
            // the old reference sees the same items in insertion order.
            refDataContext.LstTerminalConnexionArea = refDataContext.LstTerminalConnexionArea.OrderBy(c => c.Value).ToList();

        }

        /// <summary>
        /// Lists cable rows for the element's thread whose area is at least the connector's cable
        /// area. No accessory check is made here, so Data and Accessory stay unset on these
        /// options.
        /// </summary>
        public void GetListCableArea(Configuration config, RefDataContext refDataContext, Preference prefUser)
        {
            List<BLCModelParameter> listParam_ = refDataContext.LstBLCModelParameters.Where(c => c.ModelComponent == TerminalConnectionType.Cable.ToString() && c.Thread == config.Element.TerminalType && c.Area >= config.WorkingConnector.CableArea).ToList();

            if (refDataContext.LstTerminalConnexionArea == null)
                refDataContext.LstTerminalConnexionArea = new List<ComboBind>();

            refDataContext.LstTerminalConnexionArea.Clear();

            foreach (var blcModel in listParam_)
            {
                if (blcModel.Area != null)
                {
                    ComboBind cellTerminalConnectExit = new ComboBind();
                    cellTerminalConnectExit.Value = (int)blcModel.Area.Value;
                    double ricationConverted = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.MM2, prefUser.PrefSquareMM2Unit), 3);
                    // Text shows only the converted area and its unit. Designation below carries
                    // the part number and thread but no unit label.
                    cellTerminalConnectExit.Text = ricationConverted.ToString() + GetSurfaceUnit(prefUser);
                    cellTerminalConnectExit.PartNumber = blcModel.Partnumber;
                    cellTerminalConnectExit.Designation = blcModel.Partnumber + " : A=" + ricationConverted.ToString() + " : " + blcModel.Thread;
                    // Options are de-duplicated by truncated Value, keeping the first row in
                    // parameter order. Areas 16.0 and 16.5 both give 16, so only the first of them
                    // is listed.
                    if (!refDataContext.LstTerminalConnexionArea.Any(c => c.Value == cellTerminalConnectExit.Value))
                        refDataContext.LstTerminalConnexionArea.Add(cellTerminalConnectExit);
                }
            }
            refDataContext.LstTerminalConnexionArea = refDataContext.LstTerminalConnexionArea.OrderBy(c => c.Value).ToList();
        }

        /// <summary>
        /// Area is compared with exact equality, so it should be an area exactly as stored, taken
        /// from a parameter row. Passing a truncated option Value such as 2 for a 2.5 mm² cable
        /// matches nothing.
        /// </summary>
        public void GetListCableLength(Configuration config, RefDataContext refDataContext, Preference prefUser, double Area)
        {
            List<BLCModelParameter> listParam_ = refDataContext.LstBLCModelParameters.Where(c => c.ModelComponent == TerminalConnectionType.Cable.ToString() && c.Thread == config.Element.TerminalType && c.Area == Area).ToList();

            List<Accessory> lstAccsessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.Cable.ToString()).ToList();

            if (refDataContext.LstTerminalConnexionCableLength == null)
                refDataContext.LstTerminalConnexionCableLength = new List<ComboBind>();

            refDataContext.LstTerminalConnexionCableLength.Clear();

            foreach (var blcModel in listParam_)
            {
                //boucle sur les accessoires 
                var acc_list = lstAccsessories.Where(c => c.AccesssoryPartnumber == blcModel.Partnumber && (c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString()))).ToList();
                if (acc_list != null && acc_list.Count > 0)
                {
                    // Rows without a length are skipped. Area is read without a null check here;
                    // the equality filter already excluded rows whose Area is null.
                    if (blcModel.Lenght != null)
                    {
                        ComboBind cellTerminalConnectExit = new ComboBind();
                        // Value is the length in mm, truncated. No de-duplication happens, so two
                        // cables of the same length both appear.
                        cellTerminalConnectExit.Value = (int)blcModel.Lenght.Value;
                        // Lengths are rounded to 2 decimals and areas to 3 before formatting.
                        double ricationL = Math.Round(MetricConvertHelper.Instance.ConvertLength(blcModel.Lenght.Value, UnitLength.MM, prefUser.PrefDimensionUnit), 2);
                        double ricationS = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.MM2, prefUser.PrefSquareMM2Unit), 3);
                        cellTerminalConnectExit.Text = ricationL.ToString() + GetLengthUnit(prefUser);
                        cellTerminalConnectExit.Data = acc_list.First().PictureURL;
                        cellTerminalConnectExit.PartNumber = blcModel.Partnumber;
                        // Part "P2" with length 1000 and area 35 in millimetre preferences gives
                        // "P2 L=1000 (mm) A=35 (mm²) ", including the trailing space.
                        cellTerminalConnectExit.Designation = string.Format("{0} L={1} A={2} ", blcModel.Partnumber, ricationL.ToString() + GetLengthUnit(prefUser), ricationS.ToString() + GetSurfaceUnit(prefUser));
                        cellTerminalConnectExit.Accessory = acc_list.First();
                        refDataContext.LstTerminalConnexionCableLength.Add(cellTerminalConnectExit);
                    }
                }
            }

            refDataContext.LstTerminalConnexionCableLength = refDataContext.LstTerminalConnexionCableLength.OrderBy(c => c.Value).ToList();



        }

        /// <summary>
        /// Lists terminal plates with the connector's TerminalPlate id. Each plate is kept only if
        /// a hole-by-hole accessory matches its negative part number for the current
        /// design-responsible code.
        /// </summary>
        public void GetListHoleDiameter(Configuration config, RefDataContext refDataContext, Preference prefUser)
        {
            List<Accessory> lstAccsessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.HoleByHole.ToString()).ToList();

            List<TerminalPlate> lstTerminalList_ = refDataContext.LstTerminalPlates.Where(c => c.TerminalPlateID == config.WorkingConnector.TerminalPlate).ToList();

            if (refDataContext.LstTerminalConnexionHoleDiameter == null)
                refDataContext.LstTerminalConnexionHoleDiameter = new List<ComboBind>();

            refDataContext.LstTerminalConnexionHoleDiameter.Clear();

            foreach (var terminal in lstTerminalList_)
            {
                //boucle sur les accessoires 
                var acc_list = lstAccsessories.Where(c => c.AccesssoryPartnumber == terminal.TerminalPlateNegPN && (c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString()))).ToList();

                if (acc_list != null && acc_list.Count > 0)
                {
                    if (terminal.HoleDiameter != null)
                    {
                        ComboBind cmbConnect = new ComboBind();
                        cmbConnect.Value = (int)terminal.HoleDiameter.Value;
                        double riCationConverted = Math.Round(MetricConvertHelper.Instance.ConvertLength(terminal.HoleDiameter.Value, UnitLength.MM, prefUser.PrefDimensionUnit), 2);
                        cmbConnect.Text = riCationConverted.ToString() + GetLengthUnit(prefUser);
                        cmbConnect.Data = acc_list.First().PictureURL;
                        cmbConnect.PartNumber = terminal.TerminalPlateNegPN;
                        cmbConnect.SecondPartNumber = terminal.TerminalPlatePosPN;
                        // When the positive and negative part numbers are equal, the null branch
                        // concatenates as empty, giving "N1 - desc". Otherwise the result is "N1,
                        // P1 - desc".
                        cmbConnect.Designation = terminal.TerminalPlateNegPN + (terminal.TerminalPlatePosPN != terminal.TerminalPlateNegPN ? ", " + terminal.TerminalPlatePosPN : null) + " - " + acc_list.First().AccesssoryDesignation;
                        cmbConnect.Accessory = acc_list.First();
                        refDataContext.LstTerminalConnexionHoleDiameter.Add(cmbConnect);
                    }
                }
            }
            refDataContext.LstTerminalConnexionHoleDiameter = refDataContext.LstTerminalConnexionHoleDiameter.OrderBy(c => c.Value).ToList();

        }

        /// <summary>
        /// Cover kits must match the hole diameter and end-lug count exactly, plus the element's
        /// thread and terminal count. The results go into the shared area list, replacing any
        /// end-lug or cable area options there.
        /// </summary>
        public void GetListHoleDiameterArea(Configuration config, RefDataContext refDataContext, Preference prefUser, double holeDiameter, double quantity)
        {
            List<Accessory> lstAccsessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.CoverKit.ToString()).ToList();

            List<TerminalPlateCoverKit> lstTerminalCoverKit_ = refDataContext.LstTerminalPlateCoverKits.Where(c => c.HoleDiameter == holeDiameter && c.NbrOfEndLug == quantity && c.TerminalThread == config.Element.TerminalType && c.TerminalsNumber == config.Element.TerminalsNumber).ToList();

            if (refDataContext.LstTerminalConnexionArea == null)
                refDataContext.LstTerminalConnexionArea = new List<ComboBind>();

            refDataContext.LstTerminalConnexionArea.Clear();

            foreach (var terminalCover in lstTerminalCoverKit_)
            {
                //boucle sur les accessoires 
                var acc_list = lstAccsessories.Where(c => c.AccesssoryPartnumber == terminalCover.TerminalPlateCoverKitPN && (c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString()))).ToList();
                if (acc_list != null && acc_list.Count > 0)
                {
                    ComboBind cellTerminalConnectExit = new ComboBind();
                    // EndLugArea is used without a null check and truncated like the other areas.
                    cellTerminalConnectExit.Value = (int)terminalCover.EndLugArea;
                    double ricationConverted = Math.Round(MetricConvertHelper.Instance.ConvertSquare(terminalCover.EndLugArea, UnitSquare.MM2, prefUser.PrefSquareMM2Unit), 3);
                    // With quantity 2, area 95 and an mm² preference, the text is "Terminal plate
                    // cover kit 2x95  (mm²)". There are two spaces because the format adds one and
                    // the unit label starts with one.
                    cellTerminalConnectExit.Text = string.Format("Terminal plate cover kit {0}x{1} {2}", terminalCover.NbrOfEndLug, ricationConverted.ToString(), GetSurfaceUnit(prefUser));
                    cellTerminalConnectExit.Data = acc_list.First().PictureURL;
                    cellTerminalConnectExit.PartNumber = terminalCover.TerminalPlateCoverKitPN;
                    cellTerminalConnectExit.Designation = string.Format("Terminal plate cover kit {0}x{1} {2}", terminalCover.NbrOfEndLug, ricationConverted.ToString(), GetSurfaceUnit(prefUser));
                    cellTerminalConnectExit.Accessory = acc_list.First();
                    // Duplicates are detected by kit part number, not Value. Different kits with
                    // the same area each appear once; repeats of one kit are dropped.
                    if (!refDataContext.LstTerminalConnexionArea.Any(c => c.PartNumber == terminalCover.TerminalPlateCoverKitPN))
                        refDataContext.LstTerminalConnexionArea.Add(cellTerminalConnectExit);
                }
            }
            refDataContext.LstTerminalConnexionArea = refDataContext.LstTerminalConnexionArea.OrderBy(c => c.Value).ToList();
        }


        /// <summary>
        /// Finds the single plate with this diameter and the configured plate id. Kits are filtered
        /// by diameter, thread and terminal count but not by quantity, since the quantities
        /// themselves are what is listed.
        /// </summary>
        public void GetListHoleDiameterQuantity(Configuration config, RefDataContext refDataContext, Preference prefUser, double holeDiameter)
        {
            List<Accessory> lstAccsessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.HoleByHole.ToString()).ToList();

            TerminalPlate terminal = refDataContext.LstTerminalPlates.FirstOrDefault(c => c.HoleDiameter == holeDiameter && c.TerminalPlateID == config.WorkingConnector.TerminalPlate);

            List<TerminalPlateCoverKit> lstTerminalCoverKit_ = refDataContext.LstTerminalPlateCoverKits.Where(c => c.HoleDiameter == holeDiameter && c.TerminalThread == config.Element.TerminalType && c.TerminalsNumber == config.Element.TerminalsNumber).ToList();

            if (refDataContext.LstTerminalConnexionEndLugQuantity == null)
                refDataContext.LstTerminalConnexionEndLugQuantity = new List<ComboBind>();

            refDataContext.LstTerminalConnexionEndLugQuantity.Clear();
            // The list is cleared before this early return, so an unknown plate leaves an empty
            // list rather than stale options.
            if (terminal == null)
                return;

            foreach (var terminalCover in lstTerminalCoverKit_)
            {
                // Only end-lug counts below the plate's hole count qualify: a plate with 4 holes
                // admits kits for 1, 2 or 3 lugs.
                if (terminalCover.NbrOfEndLug < terminal.NbrHoles)
                {
                    //boucle sur les accessoires 
                    var acc_list = lstAccsessories.Where(c => c.AccesssoryPartnumber == terminal.TerminalPlateNegPN && (c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString()))).ToList();

                    // The accessory lookup depends only on the plate, not the kit. Either every
                    // qualifying kit passes this gate or none does.
                    if (acc_list != null && acc_list.Count > 0)
                    {
                        ComboBind cmbConnect = new ComboBind();
                        cmbConnect.Value = terminalCover.NbrOfEndLug;
                        cmbConnect.Text = terminalCover.NbrOfEndLug.ToString();
                        cmbConnect.Data = acc_list.First().PictureURL;
                        cmbConnect.PartNumber = terminal.TerminalPlateNegPN;
                        cmbConnect.SecondPartNumber = terminal.TerminalPlatePosPN;
                        cmbConnect.Designation = terminal.TerminalPlateNegPN + (terminal.TerminalPlatePosPN != terminal.TerminalPlateNegPN ? ", " + terminal.TerminalPlatePosPN : null) + " - " + acc_list.First().AccesssoryDesignation;
                        cmbConnect.Accessory = acc_list.First();
                        // Only one entry is kept per distinct end-lug count.
                        if (!refDataContext.LstTerminalConnexionEndLugQuantity.Any(c => c.Value == cmbConnect.Value))
                            refDataContext.LstTerminalConnexionEndLugQuantity.Add(cmbConnect);
                    }
                }
            }

            refDataContext.LstTerminalConnexionEndLugQuantity = refDataContext.LstTerminalConnexionEndLugQuantity.OrderBy(c => c.Value).ToList();
        }

        /// <summary>
        /// MM2 and CM2 both yield the mm² label; any other preference value yields inches.
        /// </summary>
        private string GetSurfaceUnit(Preference prefUser)
        {
            if (prefUser.PrefSquareUnit == UnitSquare.MM2 || prefUser.PrefSquareUnit == UnitSquare.CM2)
                return " (mm²)";
            return " (in²)";
        }

        /// <summary>
        /// Any unit other than CM, Meter or MM falls through to the inch label.
        /// </summary>
        private string GetLengthUnit(Preference prefUser)
        {
            if (prefUser.PrefDimensionUnit == UnitLength.CM)
                return " (cm)";
            if (prefUser.PrefDimensionUnit == UnitLength.Meter)
                return " (m)";
            if (prefUser.PrefDimensionUnit == UnitLength.MM)
                return " (mm)";
            return " (in)";
        }

    }
}
