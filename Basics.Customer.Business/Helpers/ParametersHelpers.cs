namespace Basics.Customer.Business.Helpers
{
    public static class ParametersHelpers
    {
        /// <summary>Code of the reference parameter that holds the generation date of a brand's database.</summary>
        public static string GetDbGenDatePk(string brand)
        {
            return "DB_GEN_DATE_" + brand.ToUpperInvariant();
        }
    }
}
