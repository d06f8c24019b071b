/*
 * Checks the search screen: found items are listed by type and opened by tap, and a hint appears
 * when explicit filtering may have hidden matches.
 */
using Xunit;

namespace BelveNo.Tests
{
    public class SearchTests
    {
        [Fact]
        public void SearchListsQuotesArtistsAndAlbumsFoundAndOpensThem()
        {
            using (var phone = new Phone())
            {
                Assert.StartsWith("== WHAT'S NEW ==", phone.Do("search"));
                // The server also matches Track 01 for the term 01, but the screen lists only the
                // quote, artist and album.
                var results = phone.Do("search 01");
                Assert.Contains("== Search Results: 01 ==\nToolbar: Comments\nSearch Results : 01\n3 result(s) found.\n- Quote 01 | quote\n- Artist 01 | artist\n- Album 01 | album\n", results);
                Assert.DoesNotContain("track", results);
                Assert.Contains("\"Quote 01\nline two\"", phone.Do("tap Quote 01"));
                phone.Do("back");
                Assert.Contains("ARTIST 01", phone.Do("tap Artist 01"));
                phone.Do("back");
                Assert.Contains("ALBUM 01", phone.Do("tap Album 01"));
            }
        }

        /// <summary>
        /// The explicit line flips the switch here without opening the menu; once the switch is on,
        /// a search that finds nothing drops the hint about explicit lyrics.
        /// </summary>
        [Fact]
        public void SearchLeavesExplicitOutAndSaysWhyNothingWasFoundUntilTheSwitchIsOn()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("No results found. There may be quotes available with explicit lyrics. You currently have explicit lyrics turn off.", phone.Do("search Quote 02"));
                phone.Do("explicit");
                Assert.Contains("1 result(s) found.\n- Quote 02 | quote\n", phone.Do("search Quote 02"));
                var none = phone.Do("search zzz");
                Assert.Contains("No results found.\n", none);
                Assert.DoesNotContain("There may be", none);
            }
        }
    }
}
