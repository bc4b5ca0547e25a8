using System;
using System.Collections.Generic;
using System.Linq;

namespace Basics.Customer.Business
{
    public class BasicsLicenseValidationCode
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string CipherInfo { get; set; }
        

        public BasicsLicenseValidationCode()
        {}

        public BasicsLicenseValidationCode(string login, string password, string cipherInfo)
        {
            Login = login;
            Password = password;
            CipherInfo = cipherInfo;
        }

        /// <summary>
        /// Converts license into BasicsValidationCode object
        /// </summary>
        /// <param name="license">Valid license</param>
        /// <returns>BasicsLicenseValidationCode object; throws if the license is invalid</returns>
        public static BasicsLicenseValidationCode ToValidationCode(string license)
        {
            var valCodes = license.Split('|');
            if (valCodes.Length < 3)
            {
                throw new Exception("Invalid license");
            }
            var login = valCodes[0];
            var password = valCodes[1];
            var cipherInfo = valCodes[2];
            return new BasicsLicenseValidationCode(login, password, cipherInfo);
        }

        /// <summary>
        /// Get license from login, password and crc which are the content of the BasicsValidationCode object.
        /// </summary>
        /// <returns>encoded license</returns>
        public string GetValidationCode()
        {
            var valCodes = new List<string> { Login, Password, CipherInfo };
            var licenseToEncode = String.Join("|", valCodes);
            return BasicsLicenseCodeService.Encode(licenseToEncode);
        }
    }
}
