using System.Collections.Generic;
using System.Linq;

namespace Basics.Entities
{
    /// <summary>Maps the oil type references of files older than 3.5.7 to the current references.</summary>
    public static class OldOilTypeReferenceMapper
    {
        private static readonly Dictionary<string, string> OldToCurrent = new Dictionary<string, string>
        {
            { "SAE10W", "SAE 10W" },
            { "SAE30", "SAE 30" },
            { "SAE40", "SAE 40" },
            { "SAE10W30", "SAE 10W-30" },
            { "SAE15W40", "SAE 15W-40" }
        };

        /// <summary>The current reference of an old or current one; null for a reference it does not know.</summary>
        public static string Get(string reference)
        {
            if (reference == null) return null;
            string current;
            if (OldToCurrent.TryGetValue(reference, out current)) return current;
            return OldToCurrent.ContainsValue(reference) ? reference : null;
        }
    }
}
