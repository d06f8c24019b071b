/*
 * Calls RhymeRepository directly against a private server to check paging, the cache used once
 * that server is stopped, and what comes back for an unknown id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelveNo.Repository;
using Xunit;

namespace BelveNo.Tests
{
    public class RepositoryTests
    {
        [Fact]
        public async Task ListsPageUntilAShortPageThenComeFromTheCache()
        {
            var (url, server) = Phone.Serve();
            Environment.SetEnvironmentVariable("RHYME_API_URL", url);
            var repository = new RhymeRepository();
            Assert.Null(await repository.GetQuoteById(99));
            Assert.Equal(7, (await repository.GetQuotes(1, 7, false)).Count);
            Assert.Equal(new[] { "Quote 10" }, (await repository.GetQuotes(2, 7, false)).Select(q => q.Text));
            // With explicit quotes allowed, all ten quotes count, so page 2 at seven a page holds
            // 8 to 10.
            Assert.Equal(new[] { "Quote 08", "Quote 09", "Quote 10" }, (await repository.GetQuotes(2, 7, true)).Select(q => q.Text));
            Assert.Equal(30, (await repository.GetArtists(1, 30)).Count);
            Assert.Equal(3, (await repository.GetArtists(2, 30)).Count);
            // After the stop, only data already fetched comes back: quotes filtered to the
            // non-explicit ones, only Quote 1 among those new this week, and null for albums,
            // which were never fetched.
            server.Stop();
            Assert.Equal("Artist 33", (await repository.GetArtists(2, 30)).Last().Name);
            Assert.Equal("Artist 05", (await repository.GetArtistById(5)).Name);
            Assert.Equal(new[] { 1, 3, 4, 5, 6, 7, 8, 10 }, (await repository.GetQuotes(1, 10, false)).Select(q => q.QuoteId));
            Assert.Equal(new[] { 1 }, (await repository.NewQuotes(Phone.WeekStart, Phone.WeekStart.AddDays(7))).Select(q => q.QuoteId));
            Assert.Null(await repository.GetAlbums(1, 30));
        }
    }
}
