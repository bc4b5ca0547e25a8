// Stand-in for the sizing core engine (Basics.CoreServices), which no registry serves. GetConfigurationParam
// really sets the configuration from its arguments; Configure and ConfigureWithoutPackaging stand in for the
// engine's full battery computation: they only fill the configuration's price from its inputs so that the
// business code runs.
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Basics.Entities;

namespace Basics.CoreServices
{
    /// <summary>Layout engine; the business code only reads its assembly's version.</summary>
    public class LayoutService
    {
    }

    public class ConfigurationService
    {
        private readonly Configuration _configuration;
        private readonly List<Price> _prices;

        public ConfigurationService(Configuration configuration, object system, List<Price> prices, List<ChargeState> chargeStates,
            List<ManufacturedFactory> manufacturedFactories, List<PackingBoxe> packingBoxes, List<PackingItemQuantity> packingItemQuantities,
            List<Electrolyte> electrolytes, List<Parameter> parameters, List<Oil> oils, int maxRows)
        {
            _configuration = configuration;
            _prices = prices;
        }

        /// <summary>Sets the element, its cell range and wiring principle, the cell count, the stand and the support on the configuration.</summary>
        public static Configuration GetConfigurationParam(Element element, int cellsNumber, StandModel standModel, int rowsNumber,
            BatterySupport supportType, Configuration configuration)
        {
            configuration = configuration ?? new Configuration();
            configuration.Element = element;
            configuration.WiringPrinciple = element.WiringPrinciple;
            configuration.CellsNumber = cellsNumber;
            configuration.StandModel = standModel;
            configuration.SupportType = supportType;
            return configuration;
        }

        public void Configure(ResourceManager resourceManager, bool withPackaging, int imageWidthReport, int imageHeightReport,
            int imageWidthWpf, int imageHeightWpf)
        {
            ComputePrice();
        }

        public void ConfigureWithoutPackaging(Dictionary<string, string> translations, bool withPrices, bool removeLayout,
            int imageWidthReport, int imageHeightReport, int imageWidthWpf, int imageHeightWpf)
        {
            ComputePrice();
        }

        private void ComputePrice()
        {
            var cellPrice = _prices.FirstOrDefault(p => p.EquippedElementPartNumber == _configuration.Element.EquippedElementPartNumber);
            _configuration.CellsPrice = cellPrice == null ? 0 : cellPrice.PriceValue * _configuration.CellsNumber;
        }
    }
}
