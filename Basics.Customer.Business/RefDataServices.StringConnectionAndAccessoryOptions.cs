/*
 * Builds the option lists the context offers for string connections (cable length, hole diameter,
 * cover-kit area, end-lug quantity) and trims the terminal-access and between-row connector
 * variants. Each list builder creates the target list if it is null, clears it, and adds one
 * ComboBind per catalogue row. A row is added only when it has an accessory of the expected type
 * whose DesignResponsibleList contains the cell range's DesignResponsible. The builder then
 * assigns a new copy sorted by Value. The last method picks an element's LoadCodeRef, preferring
 * seismic rack loads over plain ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arcade.Tools;
using Basics.Entities;
namespace Basics.Customer.Business
{
    public partial class RefDataServices : BaseServices
    {
        #region Public

        /// <summary>
        /// Lists the lug cable lengths for the element's terminal thread and the given cable area.
        /// </summary>
        public void GetStringListCableLength(Configuration config, RefDataContext refDataContext, Preference prefUser, double Area)
        {
            // Area is compared with exact double equality. Because a row must equal the given
            // area, its Area has a value when read further down.
            var lstblcModel = refDataContext.LstBLCModelParameters.Where(c => c.ModelComponent == TerminalConnectionType.LUG.ToString() && c.Thread == config.Element.TerminalType && c.Area == Area).ToList();
            var lstAccessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.LUG.ToString()).ToList();
          
            if (refDataContext.LstStringConnexionCableLength == null)
            {
                refDataContext.LstStringConnexionCableLength = new List<ComboBind>();
            }
            refDataContext.LstStringConnexionCableLength.Clear();
            foreach (var blcModel in lstblcModel)
            {
                var lstAccessory = lstAccessories.Where(c => c.AccesssoryPartnumber == blcModel.Partnumber && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                // Models without a matching accessory, or without a length, are skipped.
                if (lstAccessory != null && lstAccessory.Count != 0)
                {
                    if (blcModel.Lenght.HasValue)
                    {
                        // Length is converted to the user's dimension unit and rounded to two
                        // decimals, and area to the user's square unit and rounded to three.
                        var length = Math.Round(MetricConvertHelper.Instance.ConvertLength((double)blcModel.Lenght.Value, default(UnitLength), prefUser.PrefDimensionUnit), 2);
                        var area = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, default(UnitSquare), prefUser.PrefSquareMM2Unit), 3);

                        // Value is the raw length in the default unit, truncated to an int (150.7
                        // becomes 150). Text and Designation show the converted figures with unit
                        // suffixes.
                        var ComboBind = new ComboBind
                        {
                            Value = (int)blcModel.Lenght.Value,
                            Text = length.ToString() + GetLengthUnit(prefUser),
                            Data = lstAccessory.First().PictureURL,
                            PartNumber = blcModel.Partnumber,
                            Designation = string.Format("{0} L={1} A={2} ", blcModel.Partnumber, length.ToString() + GetLengthUnit(prefUser), area.ToString() + GetSurfaceUnit(prefUser)),
                            Accessory = lstAccessory.First()

                        };

                        refDataContext.LstStringConnexionCableLength.Add(ComboBind);
                    }
                }
            }
            // Sorting builds a new list, so a caller holding the list from before this line still
            // sees the unsorted entries.
            refDataContext.LstStringConnexionCableLength = refDataContext.LstStringConnexionCableLength.OrderBy(c => c.Value).ToList();

        }
        /// <summary>
        /// Lists the hole diameters of the terminal plates whose ID matches the working connector's
        /// plate, using STRING accessories matched on the negative plate part number.
        /// </summary>
        public void GetStringListHoleDiameter(Configuration config, RefDataContext refDataContext, Preference prefUser)
        {
            var lstAccessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.STRING.ToString()).ToList();
            var terminalPlates = refDataContext.LstTerminalPlates.Where(c => c.TerminalPlateID == config.WorkingConnector.TerminalPlate).ToList();

            if (refDataContext.LstStringConnexionHoleDiameter == null)
            {
                refDataContext.LstStringConnexionHoleDiameter = new List<ComboBind>();
            }
            refDataContext.LstStringConnexionHoleDiameter.Clear();
            foreach (var String in terminalPlates)
            {
                var lstAccessory = lstAccessories.Where(c => c.AccesssoryPartnumber == String.TerminalPlateNegPN && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                if (lstAccessory != null && lstAccessory.Count != 0)
                {
                    if (String.HoleDiameter.HasValue)
                    {
                        var holeDiameter = Math.Round(MetricConvertHelper.Instance.ConvertLength(String.HoleDiameter.Value, default(UnitLength), prefUser.PrefDimensionUnit), 2);

                        // Value is the hole diameter truncated to an int. The designation shows
                        // the positive part number only when it differs from the negative one: neg
                        // A and pos B give "A, B - designation", while A and A give "A -
                        // designation".
                        var ComboBind = new ComboBind
                        {
                            Value = (int)String.HoleDiameter.Value,
                            Text = holeDiameter.ToString() + GetLengthUnit(prefUser),
                            Data = lstAccessory.First().PictureURL,
                            PartNumber = String.TerminalPlateNegPN,
                            SecondPartNumber = String.TerminalPlatePosPN,
                            Designation = String.TerminalPlateNegPN + (String.TerminalPlatePosPN != String.TerminalPlateNegPN ? ", " + String.TerminalPlatePosPN : null) + " - " + lstAccessory.First().AccesssoryDesignation,
                            Accessory = lstAccessory.First()
                        };

                        refDataContext.LstStringConnexionHoleDiameter.Add(ComboBind);
                    }
                }
            }
            refDataContext.LstStringConnexionHoleDiameter = refDataContext.LstStringConnexionHoleDiameter.OrderBy(c => c.Value).ToList();

        }
        /// <summary>
        /// Lists the terminal plate cover kits for a hole diameter and end-lug count that fit the
        /// element's terminal thread and terminal count.
        /// </summary>
        public void GetStringListHoleDiameterArea(Configuration config, RefDataContext refDataContext, Preference prefUser, double holeDiameter, double quantity)
        {
            var lstAccessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.TPCOVERKIT.ToString()).ToList();
            var lstTerminalPlateCoverKit = refDataContext.LstTerminalPlateCoverKits.Where(c => c.HoleDiameter == holeDiameter && c.NbrOfEndLug == quantity && c.TerminalThread == config.Element.TerminalType && c.TerminalsNumber == config.Element.TerminalsNumber).ToList();

            if (refDataContext.LstStringConnexionArea == null)
            {
                refDataContext.LstStringConnexionArea = new List<ComboBind>();
            }
            refDataContext.LstStringConnexionArea.Clear();
            foreach (var StringCover in lstTerminalPlateCoverKit)
            {
                var lstAccessory = lstAccessories.Where(c => c.AccesssoryPartnumber == StringCover.TerminalPlateCoverKitPN && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                if (lstAccessory != null && lstAccessory.Count != 0)
                {
                    var area = Math.Round(MetricConvertHelper.Instance.ConvertSquare((double)StringCover.EndLugArea, default(UnitSquare), prefUser.PrefSquareMM2Unit), 3);

                    // Text and Designation are the same string, and Value is the end-lug area
                    // truncated to an int.
                    var ComboBind = new ComboBind
                    {
                        Value = (int)StringCover.EndLugArea,
                        Text = string.Format("String plate cover kit {0}x{1} {2}", StringCover.NbrOfEndLug, area.ToString(), GetSurfaceUnit(prefUser)),
                        Data = lstAccessory.First().PictureURL,
                        PartNumber = StringCover.TerminalPlateCoverKitPN,
                        Designation = string.Format("String plate cover kit {0}x{1} {2}", StringCover.NbrOfEndLug, area.ToString(), GetSurfaceUnit(prefUser)),
                        Accessory = lstAccessory.First()
                    };

                    // When several kit rows share a part number, only the first is kept.
                    if (!refDataContext.LstStringConnexionArea.Any(c => c.PartNumber == StringCover.TerminalPlateCoverKitPN))
                    {
                        refDataContext.LstStringConnexionArea.Add(ComboBind);
                    }
                }
            }
            refDataContext.LstStringConnexionArea = refDataContext.LstStringConnexionArea.OrderBy(c => c.Value).ToList();

        }
        /// <summary>
        /// Lists the end-lug counts offered for a hole diameter, based on the first terminal plate
        /// with that diameter and the working connector's plate ID.
        /// </summary>
        public void GetStringListHoleDiameterQuantity(Configuration config, RefDataContext refDataContext, Preference prefUser, double holeDiameter)
        {
            var lstAccessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.STRING.ToString()).ToList();
            var terminalPlate = refDataContext.LstTerminalPlates.FirstOrDefault(c => c.HoleDiameter == holeDiameter && c.TerminalPlateID == config.WorkingConnector.TerminalPlate);
            var lstTerminalPlateCoverKit = refDataContext.LstTerminalPlateCoverKits.Where(c => c.HoleDiameter == holeDiameter && c.TerminalThread == config.Element.TerminalType && c.TerminalsNumber == config.Element.TerminalsNumber).ToList();

            if (refDataContext.LstStringConnexionEndLugQuantity == null)
            {
                refDataContext.LstStringConnexionEndLugQuantity = new List<ComboBind>();
            }
            refDataContext.LstStringConnexionEndLugQuantity.Clear();
            // Without a matching plate the list stays cleared and empty.
            if (terminalPlate == null)
            {
                return;
            }

            foreach (var String in lstTerminalPlateCoverKit)
            {
                // Only kits with fewer end lugs than the plate has holes qualify. For example, a
                // 4-hole plate with kits of 1, 2, 2 and 4 lugs yields the values 1 and 2.
                if (String.NbrOfEndLug < terminalPlate.NbrHoles)
                {
                    // The accessory lookup uses the plate's part number, not the kit's, so either
                    // every qualifying kit finds an accessory or none does.
                    var lstAccessory = lstAccessories.Where(c => c.AccesssoryPartnumber == terminalPlate.TerminalPlateNegPN && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                    if (lstAccessory != null && lstAccessory.Count != 0)
                    {

                        var ComboBind = new ComboBind
                        {
                            Value = String.NbrOfEndLug,
                            Text = String.NbrOfEndLug.ToString(),
                            Data = lstAccessory.First().PictureURL,
                            PartNumber = terminalPlate.TerminalPlateNegPN,
                            SecondPartNumber = terminalPlate.TerminalPlatePosPN,
                            Designation = terminalPlate.TerminalPlateNegPN + (terminalPlate.TerminalPlatePosPN != terminalPlate.TerminalPlateNegPN ? ", " + terminalPlate.TerminalPlatePosPN : null) + " - " + lstAccessory.First().AccesssoryDesignation,
                            Accessory = lstAccessory.First()
                        };

                        // Entries are de-duplicated by lug count, and the first kit with a given
                        // count wins.
                        if (!refDataContext.LstStringConnexionEndLugQuantity.Any(c => c.Value == ComboBind.Value))
                        {
                            refDataContext.LstStringConnexionEndLugQuantity.Add(ComboBind);
                        }
                    }
                }
            }
            refDataContext.LstStringConnexionEndLugQuantity = refDataContext.LstStringConnexionEndLugQuantity.OrderBy(c => c.Value).ToList();

        }
        /// <summary>
        /// Sets LstTerminalAccess to the element's standard BatteryTerminalAccess variants.
        /// Distinct relies on the variants' own equality.
        /// </summary>
        public void GetListTerminalAccess(Element element, RefDataContext refDataContext, BatterySupport batterySupport)
        {
            var lstCellStandVarient = refDataContext.LstCellCellVariants.Where(c => c.EquippedElementPartNumber == element.EquippedElementPartNumber && c.CellVariant.CellVariantTypeId == "BatteryTerminalAccess" && c.stdCell == true).Distinct().ToList();

            // With a battery support other than None or FullEnclosure, FrontAccess is removed.
            // Because Count must exceed one, the last remaining option is never removed.
            if (batterySupport != BatterySupport.None && batterySupport != BatterySupport.FullEnclosure && lstCellStandVarient.Count > 1)
            {
                var frontAccess = lstCellStandVarient.FirstOrDefault(c => c.CellVariant.CellVariantId == "FrontAccess");
                if (frontAccess != null)
                {
                    lstCellStandVarient.Remove(frontAccess);
                }
            }
            refDataContext.LstTerminalAccess = lstCellStandVarient;

        }
        /// <summary>
        /// Sets LstConnectorBetweenRow to the element's standard ConnectorBetweenRow variants,
        /// removing RigidConnector for a Step stand when another option remains. A null stand keeps
        /// every variant.
        /// </summary>
        public void GetListConnectorsBetweenRow(Element element, RefDataContext refDataContext, StandModel standModel)
        {
            var lstCellStandVarient = refDataContext.LstCellCellVariants.Where(c => c.EquippedElementPartNumber == element.EquippedElementPartNumber && c.CellVariant.CellVariantTypeId == "ConnectorBetweenRow" && c.stdCell == true).Distinct().ToList();

            if (standModel != null)
            {
                if (standModel.StepRowString == "Step" && lstCellStandVarient.Count > 1)
                {
                    var rigidConnector = lstCellStandVarient.FirstOrDefault(c => c.CellVariant.CellVariantId == "RigidConnector");
                    if (rigidConnector != null)
                    {
                        lstCellStandVarient.Remove(rigidConnector);
                    }
                }
            }
            refDataContext.LstConnectorBetweenRow = lstCellStandVarient;

        }
        /// <summary>
        /// Sets element.LoadCodeRef from the stand's rack-load tables, filtered by the given load
        /// code or, when it is null, by none. If neither branch applies, LoadCodeRef is left
        /// unchanged.
        /// </summary>
        public void GetListLoadCode(StandModel stand, int? loadCode, Element element, RefDataContext refDataContext)
        {
            var lstStandEQRacksLoad = refDataContext.LstStandEQRacksLoads.
                Where(c => c.IdentificationStandModel == stand.EQRackLoadIdentificationStandModel && (c.LoadCode == loadCode || loadCode == null)).ToList();
            var lstStandRacksLoad = refDataContext.LstStandRacksLoads.
                Where(c => c.IdentificationStandModel == stand.RackLoadIdentificationStandModel && (c.LoadCode == loadCode || loadCode == null)).ToList();


            // The seismic table is tried first, whatever stand.Seismic holds. It applies when
            // LstStandLengths has a length of this stand with one of its load codes that is made
            // in the element's factory.
            if (lstStandEQRacksLoad != null && lstStandEQRacksLoad.Count > 0
                &&
                refDataContext.LstStandLengths.Any(c => lstStandEQRacksLoad.Any(s => c.StandModelPartNumber == stand.StandModelPartNumber && c.LoadCode == s.LoadCode)
                    && c.ManufacturedFactories.Any(t => t.ManufacturedFactoryReference == element.FactoryReference))
                 )
            {
                // Takes the load code of the first entry in the filtered EQ list.
                element.LoadCodeRef = lstStandEQRacksLoad.First().LoadCode;
            }
            else if (lstStandRacksLoad != null && lstStandRacksLoad.Count > 0
                &&
                refDataContext.LstStandLengths.Any(c => lstStandRacksLoad.Any(s => c.StandModelPartNumber == stand.StandModelPartNumber && c.LoadCode == s.LoadCode)
                    && c.ManufacturedFactories.Any(t => t.ManufacturedFactoryReference == element.FactoryReference))
                )
            {
                // Falls back to the first plain rack-load code under the same stand-length and
                // factory test.
                element.LoadCodeRef = lstStandRacksLoad.First().LoadCode;
            }
        }
        #endregion
    }
}
