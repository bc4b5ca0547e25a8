/*
 * Holds a token string and a URL, with no checks.
 */
namespace Basics.Customer.Business.Models
{
    public class TempTokenResponse
    {
        public string Token { get; set; }
        public string Url { get; set; }
    }
}
