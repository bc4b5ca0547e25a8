/*
 * Holds a user name, password and brand, with no checks.
 */
namespace Basics.Customer.Business.Models
{
    public class TempTokenRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Brand { get; set; }
    }
}
