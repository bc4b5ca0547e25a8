using System.Linq;
using Basics.Entities;
using Xunit;

namespace Basics.Tests
{
    public class SmokeDbTests
    {
        [Fact]
        public void Smoke()
        {
            var svc = TestDatabase.Create();
            Assert.Equal("Basics", svc.LoadBrandInfo().BrandCode);
            var profile = new Profile { ProfileID = 7, ProfileName = "Small customer", CustomerProfile = true };
            var rc = svc.LoadRefData(profile, null, new Preference { IetfLanguageTag = "en-US" });
            Assert.NotNull(rc.LstCellRange);
        }
    }
}
