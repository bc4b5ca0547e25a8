// Stand-in for the sizing services of the core engine (Basics.CoreServices.SizingServices), which no registry
// serves: the cranking current polynomial and the TCO financial block, computed from the reference data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Basics.Entities;

namespace Basics.CoreServices.SizingServices
{
    public class StartingService
    {
        private readonly List<StartingCoefficient> _coefficients;

        public StartingService(Brand brand, List<StartingCoefficient> coefficients)
        {
            _coefficients = coefficients;
        }

        /// <summary>c0 + c1 x + c2 x² + c3 x³ with the coefficients of the reference; 0 for an unknown reference.</summary>
        public double Polynom(string reference, double x)
        {
            var c = _coefficients.FirstOrDefault(s => s.StartingCoefficientReference == reference);
            if (c == null) return 0;
            return c.Coefficient0 + x * (c.Coefficient1 + x * (c.Coefficient2 + x * c.Coefficient3));
        }
    }
}

namespace Basics.CoreServices.PartlistServices
{
    public static class IntelliConnectService
    {
        /// <summary>True when an IntelliConnect accessory fits the design responsible of the configuration's cell range.</summary>
        public static bool GetIntelliConnectAccess(SystemData system, Configuration configuration, List<Accessory> accessories)
        {
            string designResponsible = configuration.CellRange?.DesignResponsible?.ToString();
            return accessories != null && accessories.Any(a => a.AccessoryTypeReference == "IntelliConnect"
                && a.DesignResponsibleList != null && designResponsible != null && a.DesignResponsibleList.Contains(designResponsible));
        }
    }
}
