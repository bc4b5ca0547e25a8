/*
 * Exercises the trace store against a fresh database from TestDatabase.Create per test, covering a
 * full trace lifecycle: save, load back as pending, mark as sent with UpdateTraces, then purge.
 * LoadTraceData returns only traces still to send, while LoadTraceDataAll also returns sent ones,
 * and the assertions rely on that split.
 */
using System.Linq;
using Basics.Entities;
using Xunit;

namespace Basics.Tests
{
    public class TraceStoreTests
    {
        /// <summary>
        /// Shared machine identity; the round-trip test expects its MachineName to come back as
        /// each trace's PCName.
        /// </summary>
        private static readonly LicenseInfo License = new LicenseInfo { MachineName = "PC1", MachineDomainName = "DOMAIN" };
        private static readonly User User = new User { UserID = 4, UserName = "jdoe" };

        [Fact]
        public void SavedTraceIsLoadedBackAsNotSent()
        {
            var services = TestDatabase.Create();
            var project = new Project { ProjectIdentifier = "P-1", ProjectName = "Plant", ProjectReference = "REF1", CustomerName = "ACME", ProjectInstallationCountry = new Country { CountryCode = "FR" }, EndUserMarket = new CRMMarket { MarketId = 3 } };

            // The country passed here is serialized into TraceData, while the project's own
            // installation country and market are stored as separate columns.
            Assert.True(services.SaveTraceData(License, User, new Country { CountryCode = "DE" }, TraceType.Sizing, "Basics", project, "3.6.0"));
            // With a null user, the stored UserName falls back to "UNKNOWN", and ProjectName stays
            // null even though a project is passed.
            Assert.True(services.SaveTraceDataWithoutProject(License, null, "text", TraceType.Licence, "Basics", project, "3.6.0"));

            // Ordering by IdTrace relies on identifiers rising in insertion order, so index 0 is
            // the sizing trace.
            var traces = services.LoadTraceData().OrderBy(t => t.IdTrace).ToList();
            Assert.Equal(2, traces.Count);
            Assert.All(traces, t => Assert.True(t.TraceStatus == 0 && t.IsTraceToSend && t.PCName == "PC1"));
            Assert.Equal("Plant", traces[0].ProjectName);
            Assert.Equal("FR", traces[0].ProjectInstallationCountry);
            Assert.Equal(3, traces[0].EndUserMarket);
            Assert.Contains("<CountryCode>DE</CountryCode>", traces[0].TraceData);
            Assert.Equal("Sizing", traces[0].TraceType);
            Assert.Null(traces[1].ProjectName);
            Assert.Equal("UNKNOWN", traces[1].UserName);
        }

        [Fact]
        public void SaveWithoutProjectFailsWithoutLicence()
        {
            var services = TestDatabase.Create();

            // A missing licence makes the save return false and write nothing, which
            // LoadTraceDataAll confirms.
            Assert.False(services.SaveTraceDataWithoutProject(null, User, "text", TraceType.Licence, "Basics", null, "3.6.0"));
            Assert.Empty(services.LoadTraceDataAll());
        }

        [Fact]
        public void UpdatedTracesAreMarkedSentAndOnlySentOnesAreDeleted()
        {
            var services = TestDatabase.Create();
            services.SaveTraceData(License, User, "first", TraceType.Sizing, "Basics", null, "3.6.0");
            services.SaveTraceData(License, User, "second", TraceType.Sizing, "Basics", null, "3.6.0");
            var first = services.LoadTraceData().OrderBy(t => t.IdTrace).First();

            Assert.True(services.UpdateTraces(License, User, new[] { first }.ToList()));
            // An empty list counts as a failed update rather than a no-op success.
            Assert.False(services.UpdateTraces(License, User, new System.Collections.Generic.List<StandAloneTrace>()));

            Assert.Single(services.LoadTraceData());
            var sent = services.LoadTraceDataAll().Single(t => t.IdTrace == first.IdTrace);
            Assert.Equal(1, sent.TraceStatus);
            Assert.False(sent.IsTraceToSend);
            Assert.Equal("jdoe", sent.UpdateUser);

            // Only the one sent trace is removed, and the call returns the count; repeating it
            // finds nothing left to delete.
            Assert.Equal(1, services.DeleteTraceData());
            Assert.Equal(0, services.DeleteTraceData());
            var remaining = services.LoadTraceDataAll();
            Assert.Single(remaining);

            // The overload taking traces deletes the given rows whatever their status, here the
            // unsent one.
            services.DeleteTraceData(remaining);
            Assert.Empty(services.LoadTraceDataAll());
        }
    }
}
