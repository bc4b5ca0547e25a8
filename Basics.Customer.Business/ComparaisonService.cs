/*
 * Derives charge-state flags for a performance curve module from reference data.
 * SetCellRangeFullyChargedFloating marks whether the module's cell range has Kt factor rows of
 * type "CC" with a nonzero KtWithoutFloating or Kt. SetFullyChargeFloating turns two such
 * availability flags into IsFloatingEnabled, IsFloating and IsFullyCharged. The only state they
 * share is the module passed in and the reference data given to the constructor.
 */
using System;
using System.Linq;
using Arcade.Net;
using Basics.Entities;
using log4net;

namespace Basics.Customer.Business
{
    /// <summary>
    /// Service for the comparaison
    /// </summary>
    public class ComparaisonService : BaseServices
    {
        #region Fields
        private readonly NetworkListener _networkListener;
        private readonly ILog _log = LogManager.GetLogger("ComparaisonService");
        #endregion


        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="brand">Gallavia brand</param>
        /// <param name="brandInfo">Specific brand informations</param>
        /// <param name="refDataContext">Reference data</param>
        /// <param name="networkListener">Listen PowerLink message events</param>

        public ComparaisonService(Brand brand, BrandInfo brandInfo, RefDataContext refDataContext, NetworkListener networkListener)
            : base(brand, brandInfo, refDataContext)
        {
            _networkListener = networkListener;
        }
        #endregion

        #region Methodes


        #region 


        /// <summary>
        /// Set the fully charged and floating states of the module
        /// </summary>
        /// <param name="performanceCurveModule"></param>
        /// <param name="hasFloating"></param>
        /// <param name="hasFullyCharged"></param>
        public void SetFullyChargeFloating(PerformanceCurveModule performanceCurveModule, bool hasFloating,
            bool hasFullyCharged)
        {
            // Parsed as CellRange == null || (!hasFloating && !hasFullyCharged); with a cell range
            // the four branches cover every flag combination, so each call sets all three flags.
            if (performanceCurveModule.CellRange == null || !hasFloating && !hasFullyCharged)
            {
                performanceCurveModule.IsFloatingEnabled = false;
                performanceCurveModule.IsFloating = false;
                performanceCurveModule.IsFullyCharged = false;
            }
            else if (performanceCurveModule.CellRange != null && hasFloating && hasFullyCharged)
            {
                // This is the only branch that enables floating; when both options exist, floating
                // wins and fully charged is cleared.
                performanceCurveModule.IsFloatingEnabled = true;
                performanceCurveModule.IsFloating = true;
                performanceCurveModule.IsFullyCharged = false;
            }
            else if (performanceCurveModule.CellRange != null && hasFloating && !hasFullyCharged)
            {
                // Floating only: IsFloating is set but IsFloatingEnabled stays false.
                performanceCurveModule.IsFloatingEnabled = false;
                performanceCurveModule.IsFloating = true;
                performanceCurveModule.IsFullyCharged = false;
            }
            else if ((performanceCurveModule.CellRange != null) && !hasFloating && hasFullyCharged)
            {
                // Fully charged only, e.g. (false, true) gives IsFullyCharged alone.
                performanceCurveModule.IsFloatingEnabled = false;
                performanceCurveModule.IsFloating = false;
                performanceCurveModule.IsFullyCharged = true;
            }
        }

        /// <summary>
        /// Determine if the cell has fully charged and floating
        /// </summary>
        /// <param name="performanceCurveModule"></param>
        public void SetCellRangeFullyChargedFloating(PerformanceCurveModule performanceCurveModule)
        {

            // Without a cell range both CellRange flags keep their previous values.
            if (performanceCurveModule.CellRange == null)
                return;

            // A null or zero KtWithoutFloating counts as absent, and the row must share the
            // range's charging reference.
            performanceCurveModule.CellRangeHasFullyCharged =
                _refDataContext.LstKtFactors.Any(kt => kt.KtChargingReference == performanceCurveModule.CellRange.KtChargingReference &&
                    kt.KtWithoutFloating != null && kt.KtWithoutFloating != 0 && kt.Type == "CC");

            // Same lookup as above, but tested on Kt.
            performanceCurveModule.CellRangeHasFloating =
                (_refDataContext.LstKtFactors.Any(kt => kt.KtChargingReference == performanceCurveModule.CellRange.KtChargingReference &&
                    kt.Kt != null && kt.Kt != 0 && kt.Type == "CC"));

        }


        #endregion


        #endregion
    }
}
