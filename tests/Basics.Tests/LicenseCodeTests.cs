/*
 * Tests the licence code service: a validation code is accepted for its own login in any letter
 * case and refused for another. Encode and Decode give back the same text, and a code altered in
 * its last character is refused.
 */
using Basics.Customer.Business;
using Xunit;

namespace Basics.Tests
{
    public class LicenseCodeTests
    {
        [Fact]
        public void ValidationCodeIsValidForItsLoginOnly()
        {
            string code = new BasicsLicenseValidationCode("jdoe@example.com", "secret", "cipher").GetValidationCode();

            Assert.True(BasicsLicenseCodeService.IsValid(code, "JDOE@example.com"));
            Assert.False(BasicsLicenseCodeService.IsValid(code, "other@example.com"));
        }

        [Fact]
        public void DecodeGivesBackWhatWasEncoded()
        {
            Assert.Equal("login|pwd|info", BasicsLicenseCodeService.Decode(BasicsLicenseCodeService.Encode("login|pwd|info")));
        }

        [Fact]
        public void CodeWithWrongCrcIsRejected()
        {
            string code = BasicsLicenseCodeService.Encode("login|pwd|info");
            char last = code[code.Length - 1];
            // Only the last character changes: '0' becomes '1' and anything else becomes '0', so
            // the code always differs.
            string tampered = code.Substring(0, code.Length - 1) + (last == '0' ? '1' : '0');

            Assert.Throws<System.Exception>(() => BasicsLicenseCodeService.Decode(tampered));
            Assert.False(BasicsLicenseCodeService.IsValid(tampered, "login"));
        }
    }
}
