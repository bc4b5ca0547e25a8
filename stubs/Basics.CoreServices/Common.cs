// Stand-in for the common services of the core engine (Basics.CoreServices.Common), which no registry serves.
// TcoService fills the user's financial block from the reference operations. The host program keeps the
// user's password protected for the current user (DPAPI, base64); CTools.DecryptString gives it back in clear.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Basics.Entities;
using System.Security.Cryptography;
using System.Text;

namespace Basics.CoreServices.Common
{
    public static class CTools
    {
        public static string DecryptString(string protectedText)
        {
            byte[] clear = ProtectedData.Unprotect(Convert.FromBase64String(protectedText), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(clear);
        }
    }

    public class TcoService
    {
        private const string FinancialConsideration = "FinancialConsideration";
        private readonly List<TcoOperation> _operations;
        private readonly Preference _preference;

        public TcoService(List<Parameter> parameters, List<CellRange> cellRanges, object configuration, object system, object project,
            List<TcoOperation> operations, List<TcoOperationType> operationTypes, ResourceManager resourceManager, object user,
            Preference preference, List<TcoStandardOperation> standardOperations, List<TcoOperationFrequency> frequencies,
            List<TcoInterventionCost> interventionCosts, List<TcoStandardOperationDetail> standardOperationDetails,
            List<StartingCoefficient> startingCoefficients, List<ServiceTimeStorage> serviceTimeStorages, object extra)
        {
            _operations = operations;
            _preference = preference;
        }

        /// <summary>Gives the preference a financial block holding the reference financial operations.</summary>
        public void InitFinancialConsideration()
        {
            _preference.FinancialBlock = new FinancialBlock
            {
                Operations = _operations.Where(o => o.TcoOperationTypeReference == FinancialConsideration).ToList()
            };
        }

        /// <summary>Adds the reference financial operations that the preference's block does not hold yet.</summary>
        public void UpdateFinancialConsideration()
        {
            var known = new HashSet<int>(_preference.FinancialBlock.Operations.Select(o => o.TcoOperationID));
            _preference.FinancialBlock.Operations.AddRange(_operations.Where(o => o.TcoOperationTypeReference == FinancialConsideration && !known.Contains(o.TcoOperationID)));
        }
    }
}
