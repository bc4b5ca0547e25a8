// Stand-in for the company's licence server (WCF LicenseServices). It refuses every licence request and check: it
// never sends licence data, a licence or a key. It answers the representatives' contacts of a brand from its folder.
using System;
using Basics.Customer.Business.LicenseSvcProxy;
using Basics.Entities;

namespace BasicsServer
{
    public class LicenseServices : ILicenseServices
    {
        public LicenseDataContract RequestLicense(LicenseDataContract request)
        {
            return new LicenseDataContract
            {
                LicenseId = request == null ? Guid.Empty : request.LicenseId,
                ResponseCode = "ERR_LICENSEREFUSED",
                ResponseDetail = "This server issues no licences."
            };
        }

        public LicenseDataContract CheckLicense(Guid licenseId, RequestSource requestSource)
        {
            return new LicenseDataContract
            {
                LicenseId = licenseId,
                ResponseCode = "ERR_LICENSEUNKNOWN",
                ResponseDetail = string.Format("Licence {0} ({1} check) is not registered here.", licenseId, requestSource)
            };
        }

        public LicenseDataContract RepresentativesContacts(string brandReference, int userId)
        {
            string contacts = Program.ReadData("contacts-" + brandReference + ".txt");
            return new LicenseDataContract
            {
                ResponseCode = contacts == null ? "ERR_NOCONTACTS" : "OK",
                ResponseDetail = contacts ?? string.Empty
            };
        }

        public bool SendLicenseFile(Guid licenseId)
        {
            return false;
        }
    }
}
