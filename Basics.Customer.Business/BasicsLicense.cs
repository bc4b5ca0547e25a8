/*
 * Declares an empty license class with only a parameterless constructor and no data.
 */
namespace Basics.Customer.Business
{
    public class BasicsLicense
    {
        public BasicsLicense()
        {
        }
    }
}
