/*
 * Builds the choice lists shown for battery cables and string connections, using only the
 * reference data already held in a RefDataContext. The cable and end lug methods filter
 * LstBLCModelParameters, either by model component, terminal thread and a length or area bound,
 * or, for default cables, by the working connector's part numbers. All of them except
 * GetStringListCableArea keep only rows that have an accessory for the range's design responsible.
 * Each surviving row becomes a ComboBind whose Value is the millimetre length or square-millimetre
 * area cut to an int, and whose Text and Designation are converted into the user's preferred
 * units. Cable lists are returned to the caller, while the string connection lists are written
 * into the context, so callers read the context property afterwards.
 */
using Arcade.Net;
using Arcade.Tools;
using Basics.Customer.DataAccess;
using Basics.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Basics.Customer.Business
{
    public partial class RefDataServices : BaseServices
    {
        /// <summary>
        /// Récupère la liste des câbles disponibles en fonction de leur longueur
        /// </summary>
        /// <param name="config"></param>
        /// <param name="refDataContext"></param>
        /// <param name="prefUser"></param>
        /// <param name="length"></param>
        /// <param name="area"></param>
        /// <param name="CableSuffix"></param>
        /// <returns></returns>
        public List<ComboBind> GetCablesLengthData(Configuration config, RefDataContext refDataContext, Preference prefUser, double length, double area, string CableSuffix)
        {
            var result = new List<ComboBind>();

            //Allow to know if there are cables in Straight or End + Straight
            var endLugType = "Straight";

            // The end lug type comes from the first flexible cable row whose part number is the
            // working connector's Ins-Outs floor cable or between-tiers cable. When neither
            // exists, the Straight default stays, so only straight cables are offered.
            BLCModelParameter param = refDataContext.LstBLCModelParameters.FirstOrDefault(c => c.ModelComponent == TerminalConnectionType.FlexibleCable.ToString() && (c.Partnumber == config.WorkingConnector.CableConnectorInsOutsFloor || c.Partnumber == config.WorkingConnector.CableConnectorBetweenTiers));

            if (param != null)
            {
                endLugType = param.EndLugType;
            }
            // Lenght and Area are nullable, so the lifted >= and == comparisons are false for a
            // row missing either value, and such rows drop out here. Length is a minimum but area
            // must match exactly. For example, asking for 1200 mm and 50 mm² keeps a 1500 mm, 50
            // mm² cable but not a 1500 mm, 70 mm² one.
            var lstParameterBase = refDataContext.LstBLCModelParameters.Where(c =>
                                                                       c.ModelComponent == TerminalConnectionType.FlexibleCable.ToString()
                                                                       && c.Thread == config.Element.TerminalType
                                                                       && (c.Lenght >= length)
                                                                       && (c.Area == area)
                                                                       && (c.EndLugType == endLugType)).Distinct().ToList();
            // Accessories are narrowed to flexible cables once, before the loop, and then matched
            // to each row by part number.
            var listAccessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.FlexibleCable.ToString()).ToList();
            foreach (var blcModel in lstParameterBase)
            {
                // A row survives only when some accessory has its part number and a
                // DesignResponsibleList that contains the range's DesignResponsible as text. The
                // first such accessory supplies the picture.
                var accessory = listAccessories.Where(c => c.AccesssoryPartnumber == blcModel.Partnumber && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                if (accessory != null && accessory.Count > 0)
                {
                    ComboBind cableOption;
                    if (blcModel.Lenght.HasValue)
                    {
                        cableOption = new ComboBind();
                        // Value keeps the raw millimetre length cut to an int, so 1250.7 becomes
                        // 1250. Text shows the length converted to the user's dimension unit and
                        // rounded to two decimals, and the area is rounded to three decimals.
                        cableOption.Value = (int)blcModel.Lenght.Value;
                        var displayLength = Math.Round(MetricConvertHelper.Instance.ConvertLength(blcModel.Lenght.Value, UnitLength.Millimeter, prefUser.PrefDimensionUnit), 2);
                        var displayArea = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.SquareMillimeter, prefUser.PrefSquareMM2Unit), 3);
                        cableOption.Text = displayLength.ToString() + GetLengthUnit(prefUser);
                        cableOption.Data = accessory.First().PictureURL;
                        cableOption.PartNumber = blcModel.Partnumber;
                        // Designation has the form "<suffix> : <part number> L=<length><unit>
                        // A=<area><unit> ", ending with a space.
                        cableOption.Designation = string.Format("{0} : {1} L={2} A={3} ", CableSuffix, blcModel.Partnumber, (displayLength.ToString() + GetLengthUnit(prefUser)), (displayArea.ToString() + GetSurfaceUnit(prefUser)));
                        result.Add(cableOption);
                    }
                }
            }

            // No duplicate check is made here, so two part numbers with the same length both
            // appear. OrderBy is stable, so equal lengths keep their source order.
            result = result.OrderBy(c => c.Value).ToList();
            return result;
        }

        /// <summary>
        /// Returns the cable or cables that the working connector already names for the given
        /// CableSuffix. They are formatted as in GetCablesLengthData but selected by part number
        /// only, with no thread, length, area or end lug filter.
        /// </summary>
        public List<ComboBind> GetDefaultCablesLengthData(Configuration config, RefDataContext refDataContext, Preference prefUser, double length, double area, string CableSuffix)
        {
            var result = new List<ComboBind>();
            // Because && binds tighter than ||, this condition has three alternatives. The first
            // is the step part numbers for TwinMultitiersExhaustCenter, the second is the floor
            // part numbers for MultiTierCell, and the third is the between-tiers part number with
            // suffix "Tiers", whatever the layout type. For example, a MultiTierCell config with
            // suffix "Ins-Outs" keeps the row whose part number is CableConnectorInsOutsFloor. A
            // suffix other than "Ins-Ins", "Ins-Outs", "Outs-Outs" or "Tiers" yields an empty
            // list.
            var lstParameterBase = refDataContext.LstBLCModelParameters.Where(c => (
                                                                       (config.LayoutType == LayoutType.TwinMultitiersExhaustCenter
                                                                       && (c.Partnumber == config.WorkingConnector.CableConnectorInsInsStep && CableSuffix == "Ins-Ins"
                                                                       || c.Partnumber == config.WorkingConnector.CableConnectorInsOutsStep && CableSuffix == "Ins-Outs"
                                                                       || c.Partnumber == config.WorkingConnector.CableConnectorOutsOutsStep && CableSuffix == "Outs-Outs"))
                                                                       || (config.LayoutType == LayoutType.MultiTierCell
                                                                       && (c.Partnumber == config.WorkingConnector.CableConnectorInsInsFloor && CableSuffix == "Ins-Ins"
                                                                       || c.Partnumber == config.WorkingConnector.CableConnectorInsOutsFloor && CableSuffix == "Ins-Outs"
                                                                       || c.Partnumber == config.WorkingConnector.CableConnectorOutsOutsFloor && CableSuffix == "Outs-Outs")
                                                                       || c.Partnumber == config.WorkingConnector.CableConnectorBetweenTiers && CableSuffix == "Tiers"
                                                                       ))).Distinct().ToList();
            var listAccessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.FlexibleCable.ToString()).ToList();
            foreach (var blcModel in lstParameterBase)
            {
                // The accessory and design responsible check is the same as in
                // GetCablesLengthData, so a named part number without a matching accessory is not
                // offered.
                var accessory = listAccessories.Where(c => c.AccesssoryPartnumber == blcModel.Partnumber && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                if (accessory != null && accessory.Count > 0)
                {
                    ComboBind cableOption;
                    if (blcModel.Lenght.HasValue)
                    {
                        cableOption = new ComboBind();
                        cableOption.Value = (int)blcModel.Lenght.Value;
                        var displayLength = Math.Round(MetricConvertHelper.Instance.ConvertLength(blcModel.Lenght.Value, UnitLength.Millimeter, prefUser.PrefDimensionUnit), 2);
                        var displayArea = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.SquareMillimeter, prefUser.PrefSquareMM2Unit), 3);
                        cableOption.Text = displayLength.ToString() + GetLengthUnit(prefUser);
                        cableOption.Data = accessory.First().PictureURL;
                        cableOption.PartNumber = blcModel.Partnumber;
                        cableOption.Designation = string.Format("{0} : {1} L={2} A={3} ", CableSuffix, blcModel.Partnumber, (displayLength.ToString() + GetLengthUnit(prefUser)), (displayArea.ToString() + GetSurfaceUnit(prefUser)));
                        result.Add(cableOption);
                    }
                }
            }

            // Results are ordered by integer length, like the other cable lists.
            result = result.OrderBy(c => c.Value).ToList();
            return result;
        }

        /// <summary>
        /// Récupère la liste des câbles disponibles en fonction de leur surface
        /// </summary>
        /// <param name="config"></param>
        /// <param name="refDataContext"></param>
        /// <param name="prefUser"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public List<ComboBind> GetCablesAreaData(Configuration config, RefDataContext refDataContext, Preference prefUser, double length)
        {
            var result = new List<ComboBind>();

            //Allow to know if there are cables in Straight or End + Straight
            var endLugType = "Straight";
            // The end lug type is chosen as in GetCablesLengthData. The null-conditional operator
            // lets a config without a working connector keep Straight at this step.
            BLCModelParameter param = refDataContext.LstBLCModelParameters.FirstOrDefault(c => c.ModelComponent == TerminalConnectionType.FlexibleCable.ToString() && (c.Partnumber == config.WorkingConnector?.CableConnectorInsOutsFloor || c.Partnumber == config.WorkingConnector?.CableConnectorBetweenTiers));
            if (param != null)
            {
                endLugType = param.EndLugType;
            }
            // Here both length and area are lower bounds. Any flexible cable of the element's
            // thread and the chosen end lug type qualifies if it is at least as long as requested
            // and at least the working connector's CableArea.
            var lstParameterBase = refDataContext.LstBLCModelParameters.Where(c =>
                                                                       c.ModelComponent == TerminalConnectionType.FlexibleCable.ToString()
                                                                       && c.Thread == config.Element.TerminalType
                                                                       && ((c.Lenght >= length))
                                                                       && (c.Area >= config.WorkingConnector.CableArea)
                                                                       && (c.EndLugType == endLugType)).ToList();

            var listAccessories = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == TerminalConnectionType.FlexibleCable.ToString()).ToList();
            foreach (var blcModel in lstParameterBase)
            {
                ComboBind cableOption;
                var accessory = listAccessories.Where(c => c.AccesssoryPartnumber == blcModel.Partnumber && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                if (accessory != null && accessory.Count > 0)
                {
                    if (blcModel.Area.HasValue)
                    {
                        cableOption = new ComboBind();
                        // Value is the area in mm² cut to an int, and it also serves as the
                        // deduplication key below.
                        cableOption.Value = (int)blcModel.Area.Value;
                        var area = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.SquareMillimeter, prefUser.PrefSquareMM2Unit), 3);
                        cableOption.Text = area.ToString() + GetSurfaceUnit(prefUser);
                        cableOption.Data = accessory.First().PictureURL;
                        cableOption.PartNumber = blcModel.Partnumber;
                        cableOption.Designation = blcModel.Partnumber + " : A=" + area.ToString() + GetSurfaceUnit(prefUser) + " : " + blcModel.Thread;
                        // Only the first row for each integer area is kept, in
                        // LstBLCModelParameters order. For example, 35.0 and 35.5 mm² cables both
                        // give Value 35, so only the earlier one is listed.
                        if (!result.Any(c => c.Value == cableOption.Value))
                        {
                            result.Add(cableOption);
                        }
                    }
                }
            }

            result = result.OrderBy(c => c.Value).ToList();
            return result;
        }

        /// <summary>
        /// Stores in the context every cell variant link for the element's equipped part number
        /// whose variant type is "StringConnectionOption", replacing the previous list.
        /// </summary>
        public void GetListStringConnexion(Element element, RefDataContext refDataContext)
        {
            refDataContext.LstStringConnexion = refDataContext.LstCellCellVariants.Where(c => c.EquippedElementPartNumber == element.EquippedElementPartNumber && c.CellVariant.CellVariantTypeId == "StringConnectionOption").ToList();
        }

        /// <summary>
        /// Returns the first accessory whose type reference is the selected string connection's
        /// CellVariantId and whose DesignResponsibleList contains the range's DesignResponsible. It
        /// returns null when none matches.
        /// </summary>
        public Accessory GetStringConnectionAccessory(Configuration config, RefDataContext refDataContext)
        {
            var listAccessory = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == config.StringConnection.CellVariantId && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
            if (listAccessory != null && listAccessory.Count != 0)
            {
                return listAccessory.First();
            }
            return null;
        }


        /// <summary>
        /// Récupère la liste des possibilités concernant les embouts
        /// </summary>
        /// <param name="config"></param>
        /// <param name="refDataContext"></param>
        /// <param name="prefUser"></param>
        /// <param name="partnumberToKeep"></param>
        public void GetStringEndLugListArea(Configuration config, RefDataContext refDataContext, Preference prefUser, string partnumberToKeep)
        {
            //Récupération des données 
            List<BLCModelParameter> dataBase = refDataContext.LstBLCModelParameters.Where(c => c.ModelComponent == config.StringConnection.CellVariantId
                && c.Thread == config.Element.TerminalType
                && (c.Area >= config.WorkingConnector.EndLugArea)).ToList();


            //geter les liste d'accessoires correpondant aux deux en requettant dans le referentiel le CellVariantId
            var listAccessory = refDataContext.LstAccessories.Where(c => c.AccessoryTypeReference == config.StringConnection.CellVariantId).ToList();

            //S'il sagit d'un producteur on filtre sur le now des modesls et on affiche que les collecting bar cover
            if (config.CellRange.DesignResponsible == 1)//On filtre le bar cover ou pas 
            {
                // This filter runs only for design responsible 1. With a collecting bar cover part
                // number set, rows whose part number occurs in partnumberToKeep are kept;
                // otherwise those rows are removed. partnumberToKeep is a string, so Contains is a
                // substring test: "P12" counts as present in "P123". Other design responsible
                // values skip this step.
                if(!string.IsNullOrEmpty(config.WorkingConnector.CollectingBarCoverPartNumber))
                    dataBase = dataBase.Where(c => partnumberToKeep.Contains(c.Partnumber)).ToList();

                else
                    dataBase = dataBase.Where(c => !partnumberToKeep.Contains(c.Partnumber)).ToList();
            }
                


            // The list is created on first use and then cleared rather than replaced, so earlier
            // entries are dropped before filling. GetStringListCableArea writes into this same
            // property.
            if (refDataContext.LstStringConnexionArea == null)
                refDataContext.LstStringConnexionArea = new List<ComboBind>();
            refDataContext.LstStringConnexionArea.Clear();

            //dataBase contient le resultat de la requete SQL correspondant à la table BLCParameter
            foreach (var blcModel in dataBase)
            {
                //On recupere le model dans la liste et on recupere ensuite l'accessoire correspondant à l'acc cover correspondant au model
                var accessory = listAccessory.Where(c => c.AccesssoryPartnumber == blcModel.Partnumber && c.DesignResponsibleList != null && c.DesignResponsibleList.Contains(config.CellRange.DesignResponsible.ToString())).ToList();
                if (accessory != null && accessory.Count > 0)//Si le BLCModel a bien été trouvé
                {
                    ComboBind result;
                    if (blcModel.Area.HasValue)//grace à l'area on peut avoir la referene du model
                    {
                        result = new ComboBind();
                        // Unlike the cable lists, Text equals Designation, the matching accessory
                        // itself is attached, and rows are not deduplicated by area.
                        result.Value = (int)blcModel.Area.Value;
                        var area = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.SquareMillimeter, prefUser.PrefSquareMM2Unit), 3);
                        result.Text = blcModel.Partnumber + " : A=" + area.ToString() + GetSurfaceUnit(prefUser) + " : " + blcModel.Thread;
                        result.Data = accessory.First().PictureURL;
                        result.PartNumber = blcModel.Partnumber;
                        result.Designation = blcModel.Partnumber + " : A=" + area.ToString() + GetSurfaceUnit(prefUser) + " : " + blcModel.Thread;
                        result.Accessory = accessory.First();
                        refDataContext.LstStringConnexionArea.Add(result);
                    }
                }
            }
            // The sort assigns a new list to the property. A reference taken before the call still
            // points to the old instance, filled in unsorted order.
            refDataContext.LstStringConnexionArea = refDataContext.LstStringConnexionArea.OrderBy(c => c.Value).ToList();

        }

        /// <summary>
        /// Fills LstStringConnexionArea with string-type model rows for the element's thread whose
        /// area is at least the working connector's CableArea. No accessory or design responsible
        /// filter applies here and no picture is set.
        /// </summary>
        public void GetStringListCableArea(Configuration config, RefDataContext refDataContext, Preference prefUser)
        {
            var lstParameterBase = refDataContext.LstBLCModelParameters.Where(c =>
                                                                       c.ModelComponent == TerminalConnectionType.String.ToString()
                                                                       && c.Thread == config.Element.TerminalType
                                                                       && (c.Area >= config.WorkingConnector.CableArea)).ToList();
            if (refDataContext.LstStringConnexionArea == null)
                refDataContext.LstStringConnexionArea = new List<ComboBind>();
            refDataContext.LstStringConnexionArea.Clear();
            foreach (var blcModel in lstParameterBase)
            {
                ComboBind result;
                if (blcModel.Area.HasValue)
                {
                    result = new ComboBind();
                    result.Value = (int)blcModel.Area.Value;
                    var area = Math.Round(MetricConvertHelper.Instance.ConvertSquare(blcModel.Area.Value, UnitSquare.SquareMillimeter, prefUser.PrefSquareMM2Unit), 3);
                    result.Text = area.ToString() + GetSurfaceUnit(prefUser);
                    result.PartNumber = blcModel.Partnumber;
                    // Designation carries the converted area without a unit, while Text includes
                    // the unit.
                    result.Designation = blcModel.Partnumber + " : A=" + area.ToString() + " : " + blcModel.Thread;
                    // Rows are deduplicated by integer area as in GetCablesAreaData, so the first
                    // row of each area wins.
                    if (!refDataContext.LstStringConnexionArea.Any(c => c.Value == result.Value))
                    {
                        refDataContext.LstStringConnexionArea.Add(result);
                    }
                }
            }

            // As in GetStringEndLugListArea, the sorted result is a new list assigned to the
            // property.
            refDataContext.LstStringConnexionArea = refDataContext.LstStringConnexionArea.OrderBy(c => c.Value).ToList();
        }


    }
}
