// Stand-in for the company's version server (WCF VersionServices): the application version and the reference
// database generation date of a brand, read from version-{brand}.txt and dbdate-{brand}.txt of the data folder.
// The files themselves are downloaded from WebEndpoints (Download/).
using System;
using System.Globalization;
using System.ServiceModel;
using Basics.Customer.Business.VersionSvcProxy;
using Basics.Entities;

namespace BasicsServer
{
    public class VersionServices : IVersionServices
    {
        public DateTime GetCeDBGenerationDateNew(string brandCode, BrandInfo brand)
        {
            return GetCeDBGenerationDate(brandCode);
        }

        public Version GetApplicationVersionNew(string brandCode, BrandInfo brand)
        {
            return GetApplicationVersion(brandCode);
        }

        public DateTime GetCeDBGenerationDate(string brandCode)
        {
            return DatabaseDate(brandCode);
        }

        public Version GetApplicationVersion(string brandCode)
        {
            return Version.Parse(Required("version-" + brandCode + ".txt"));
        }

        public static DateTime DatabaseDate(string brandCode)
        {
            return DateTime.Parse(Required("dbdate-" + brandCode + ".txt"), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        private static string Required(string name)
        {
            string text = Program.ReadData(name);
            if (string.IsNullOrEmpty(text))
            {
                throw new FaultException("Nothing known: " + name + " is missing.");
            }
            return text;
        }
    }
}
