/*
 * Walks through the quotes pager, a quote's detail page and the share sheet, matching the printed
 * screens. Quote 01 is the only quote with track, timestamp and rhyme data, so it alone carries
 * the Buy entry and the full detail layout.
 */
using Xunit;

namespace BelveNo.Tests
{
    public class QuoteTests
    {
        /// <summary>
        /// Ten quotes minus explicit 2 and 9 leave eight: the first page loads seven, and on
        /// reaching the sixth the next page brings only Quote 10, raising the count to 8 and, being
        /// short, the all-loaded alert. Quote 03 has no track, so it shows no Buy.
        /// </summary>
        [Fact]
        public void QuotesPageBySevenUntilAllAreLoaded()
        {
            using (var phone = new Phone())
            {
                phone.Do("menu");
                var first = phone.Do("tap QUOTES");
                Assert.Contains("Page 1 of 7\n\"Quote 01", first);
                Assert.Contains("| Buy |", first);
                var second = phone.Do("swipe");
                Assert.Contains("Page 2 of 7\n\"Quote 03", second);
                Assert.DoesNotContain("Buy", second);
                for (var i = 0; i < 3; i++)
                    Assert.DoesNotContain("ALERT", phone.Do("swipe"));
                var sixth = phone.Do("swipe");
                Assert.Contains("Page 6 of 8", sixth);
                Assert.Contains("ALERT Alert: All quotes have been loaded. [OK]", sixth);
            }
        }

        /// <summary>
        /// The &lt;br/&gt; in the formatted text and in the rhyme scheme print as line breaks; the
        /// quote's own artist, its album and that album's artist each open their page.
        /// </summary>
        [Fact]
        public void QuoteDetailShowsTheQuoteAndOpensWhatItNames()
        {
            using (var phone = new Phone())
            {
                var quote = phone.Do("tap Quote 01");
                Assert.Contains("Toolbar: Share | Comments | Buy | Explore - Artist 01 | Explore - Artist 02 | Explore - Album 02", quote);
                Assert.Contains("\"Quote 01\nline two\"\n<- Artist 01>\n<ALBUM : Album 02>\n<ARTIST : Artist 02>\nTRACK : Track 01\n"
                    + "QUOTE TIMESTAMP : 0:42\nRHYME SCHEME \nA\nA\ntwo / too\nExplained 01\n", quote);
                Assert.Contains("OPENED https://store.example/tracks/1", phone.Do("tap Buy"));
                Assert.Contains("OPENED mailto:support@quotes.example", phone.Do("tap Comments"));
                Assert.Contains("ALBUM 02", phone.Do("tap ALBUM : Album 02"));
                phone.Do("back");
                Assert.Contains("ARTIST 01", phone.Do("tap - Artist 01"));
                phone.Do("back");
                Assert.Contains("ARTIST 02", phone.Do("tap Explore - Artist 02"));
            }
        }

        /// <summary>
        /// Each share message joins a fixed heading, the item, and a link whose path uses the names
        /// with spaces turned into underscores.
        /// </summary>
        [Fact]
        public void SharesHandTheComposedMessageToTheShareSheet()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap Quote 01");
                Assert.Contains("SHARED Quote sent from Rhyme 4 Rhyme | \"Quote 01\" - Artist 01 | http://www.quotes.example/Quotes/Artist_01/Quote_01", phone.Do("tap Share"));
                phone.Do("tap Explore - Album 02");
                Assert.Contains("SHARED Album info sent from Rhyme 4 Rhyme | Album 02 by Artist 02 | http://www.brasanor.example/Albums/Artist_02/Album_02", phone.Do("tap Share"));
                phone.Do("tap Artist 02");
                Assert.Contains("SHARED Artist sent from Rhyme 4 Rhyme | Artist 02 | http://www.lyrics-site.example/Artists/Artist_02", phone.Do("tap Share"));
            }
        }
    }
}
