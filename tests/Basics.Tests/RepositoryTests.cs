/*
 * Exercises MainDataRepository, the generic data access over the test database file. The tests
 * cover reads with predicates, keys and included navigation properties, paging with a total,
 * writes, and validation messages. Each test rebuilds the database through Open. The write test
 * then reopens the file with new repository instances to see what was stored.
 */
using System.Collections.Generic;
using System.Linq;
using Basics.Customer.DataAccess.RefData;
using Basics.Entities;
using Xunit;

namespace Basics.Tests
{
    public class RepositoryTests
    {
        /// <summary>
        /// TestDatabase.Create runs first so that each test starts from the same rows; only the
        /// file it leaves at TestDatabase.Path is used, not its return value.
        /// </summary>
        private static MainDataRepository Open()
        {
            TestDatabase.Create();
            return new MainDataRepository(TestDatabase.Path, string.Empty);
        }

        [Fact]
        public void ReadsWithFiltersKeysAndIncludes()
        {
            using (var repo = Open())
            {
                Assert.Equal(3, repo.All<Country>().Count());
                // Count gives the same number as enumerating All.
                Assert.Equal(3, repo.Count<Country>());
                Assert.Equal(new[] { "DE" }, repo.Filter<Country>(c => c.Name.StartsWith("G")).Select(c => c.CountryCode).ToArray());
                // Find with a value looks the entity up by its key; the overload with a predicate
                // returns the matching row.
                Assert.Equal("France", repo.Find<Country>("FR").Name);
                Assert.Equal("UC", repo.Find<Country>(c => c.Name == "Unknown").CountryCode);
                Assert.True(repo.Contains<Country>(c => c.CountryCode == "DE"));
                Assert.False(repo.Contains<Country>(c => c.CountryCode == "US"));

                // The two included navigation properties are loaded with the principle, so both
                // directions can be read after the query.
                var crosswise = repo.AllIncluding<WiringPrinciple>(w => w.HorizontalDirection, w => w.VerticalDirection).Single(w => w.WiringPrincipleId == 2);
                Assert.Equal("LEFT", crosswise.HorizontalDirection.LayoutDirectionReference);
                Assert.Equal("UP", crosswise.VerticalDirection.LayoutDirectionReference);
            }
        }

        [Fact]
        public void FilterPagesAndCountsTheWholeSet()
        {
            using (var repo = Open())
            {
                int total;
                // Page 0 of size 1: the total counts every row the filter matches (two, without
                // UC), while the page holds one.
                var firstPage = repo.Filter<Country>(c => c.CountryCode != "UC", out total, 0, 1).ToList();
                Assert.Equal(2, total);
                Assert.Single(firstPage);

                // rows written out of key order: every page follows the key, so the pages give each row once
                repo.Create(new Country { CountryCode = "IT", Name = "Italy" });
                repo.Create(new Country { CountryCode = "BE", Name = "Belgium" });
                // A null filter pages over all rows: three pages of two give five rows, with the
                // last page holding one.
                var pages = Enumerable.Range(0, 3).SelectMany(i => repo.Filter<Country>(null, out total, i, 2).ToList()).ToList();
                Assert.Equal(5, total);
                // BE and IT were added last yet come first and fourth, so paging follows the key
                // rather than the order of insertion.
                Assert.Equal(new[] { "BE", "DE", "FR", "IT", "UC" }, pages.Select(c => c.CountryCode).ToArray());
            }
        }

        [Fact]
        public void CreatesUpdatesAndDeletes()
        {
            using (var repo = Open())
            {
                repo.Create(new Country { CountryCode = "IT", Name = "Italy" });
                repo.AddRange(new List<Country> { new Country { CountryCode = "ES", Name = "Spain" }, new Country { CountryCode = "PT", Name = "Portugal" } });
                // An empty list adds nothing: the 3 starting rows plus IT, ES and PT make 6.
                repo.AddRange(new List<Country>());
                Assert.Equal(6, repo.Count<Country>());
            }

            // A fresh repository on the same file shows that the writes were saved, not just kept
            // in the previous instance.
            using (var repo = new MainDataRepository(TestDatabase.Path, string.Empty))
            {
                var italy = repo.All<Country>().Single(c => c.CountryCode == "IT");
                italy.Name = "Italia";
                // Update and Delete return the number of rows written.
                Assert.Equal(1, repo.Update(italy));
                Assert.Equal(1, repo.Delete(repo.All<Country>().Single(c => c.CountryCode == "ES")));
                // The predicate overload deletes every match, here two rows.
                Assert.Equal(2, repo.Delete<Country>(c => c.CountryCode == "PT" || c.CountryCode == "UC"));
            }

            using (var repo = new MainDataRepository(TestDatabase.Path, string.Empty))
            {
                // 6 rows less ES, PT and UC leaves three, with IT under its new name.
                Assert.Equal(new[] { "DE", "FR", "IT" }, repo.All<Country>().OrderBy(c => c.CountryCode).Select(c => c.CountryCode).ToArray());
                Assert.Equal("Italia", repo.Find<Country>("IT").Name);
            }
        }

        [Fact]
        public void ValidationErrorsNameTheFaultyProperty()
        {
            using (var repo = Open())
            {
                // A parameter without ParCode is rejected on create.
                Assert.ThrowsAny<System.Exception>(() => repo.Create(new Parameter { ParValue = "no code" }));

                // The errors left by the failed create name the entity in brackets and the
                // property at fault.
                string errors = repo.GetValidationErrors<Parameter>();
                Assert.Contains("[Parameter]", errors);
                Assert.Contains("ParCode", errors);
            }
        }
    }
}
