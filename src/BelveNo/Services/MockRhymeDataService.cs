/*
 * Serves quotes, artists, albums and search results for IRhymeDataService from private in-memory
 * lists, answering lookups with LINQ instead of calling a repository. It also has public
 * synchronous overloads of GetArtistById, GetAlbumById, GetQuoteById and Search. The explicit
 * interface members with the same names either wrap the synchronous Search or run their own
 * lookup, so a caller can get a different shape through the interface than through the class.
 * Date-range and paged queries return new empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelveNo.Models;

namespace BelveNo.Services {
    public class MockRhymeDataService : IRhymeDataService {

        private List<Quote> _quotes = new List<Quote>();
        private List<Artist> _artists = new List<Artist>();
        private List<Album> _albums = new List<Album>();
        private List<SearchResult> _searchResults = new List<SearchResult>();

        /// <summary>
        /// Builds a view model for the artist. When the artist list is empty or has no matching
        /// ArtistId, it returns a view model with default fields. Quotes are matched on ArtistId.
        /// Albums are rebuilt from quote rows whose AlbumArtistId matches, because each quote
        /// carries its album's id, name and image.
        /// </summary>
        public ArtistViewModel GetArtistById(int ArtistId) {
            ArtistViewModel vm = new ArtistViewModel();
            if (_artists.Count > 0) {
                List<Album> albums = new List<Album>();
                Artist artist = _artists.FirstOrDefault(a => a.ArtistId == ArtistId);
                if (artist != null) {
                    List<Quote> quotes = _quotes.Where(q => q.ArtistId == ArtistId).ToList();
                    List<Album> artistAlbums = _quotes.Where(quote => quote.AlbumArtistId == ArtistId).Select(quote => new Album {
                        AlbumId = quote.AlbumId,
                        Title = quote.AlbumName,
                        Image = quote.AlbumImage,
                        ArtistId = quote.AlbumArtistId
                    }).ToList<Album>();
                    vm.ArtistId = artist.ArtistId;
                    vm.Name = artist.Name;
                    vm.Image = artist.Image;
                    vm.RealName = artist.RealName;
                    vm.Location = artist.Location;
                    vm.Biography = artist.Biography;
                    vm.BirthDate = artist.BirthDate;
                    // Several quotes from one album produce duplicate Album objects, so grouping
                    // by Title keeps the first of each; two quotes from album "X" give one entry.
                    // Albums with different ids but the same title also collapse into one.
                    vm.Albums = artistAlbums.GroupBy(a => a.Title).Select(y => y.First()).ToList();
                    vm.Quotes = quotes;
                }
            }
            return vm;
        }
        public Album GetAlbumById(int AlbumId) {
            return _albums[0];
        }
        public Quote GetQuoteById(int QuoteId) {
            return _quotes[0];
        }

        /// <summary>
        /// Matches case-insensitively against the trimmed term, so " Rain " finds "Purple rain". A
        /// null term throws at Trim once any result is tested. When explicitLyrics is false,
        /// results flagged Explicit are dropped.
        /// </summary>
        public List<SearchResult> Search(string term, bool explicitLyrics) {
            List<SearchResult> searchResults = new List<SearchResult>();
            if (explicitLyrics) {
                searchResults = _searchResults.Where(t => t.Text.ToLower().Contains(term.Trim().ToLower())).ToList();
            }
            else {
                searchResults = _searchResults.Where(t => t.Text.ToLower().Contains(term.Trim().ToLower()) && t.Explicit == false).ToList();
            }
            return searchResults;
        }

        public Task<List<Quote>> GetQuotes(int pageNumber, int pageResults, bool explictLyrics) {
            return Task.FromResult(new List<Quote>());
        }
        /// <summary>
        /// Explicit interface members such as this one are reachable only through an
        /// IRhymeDataService reference, not through the class type.
        /// </summary>
        Task<List<Quote>> IRhymeDataService.NewQuotes(DateTime start, DateTime end) {
            return Task.FromResult(new List<Quote>());
        }
        public Task<List<Artist>> NewArtists(DateTime start, DateTime end) {
            return Task.FromResult(new List<Artist>());
        }
        public Task<List<Artist>> Birthdays(DateTime start, DateTime end) {
            return Task.FromResult(new List<Artist>());
        }
        public Task<List<Album>> NewAlbums(DateTime start, DateTime end) {
            return Task.FromResult(new List<Album>());
        }
        public Task<List<Album>> AlbumAnniversaries(DateTime start, DateTime end) {
            return Task.FromResult(new List<Album>());
        }
        public Task<List<Album>> AlbumsReleasing(DateTime start, DateTime end) {
            return Task.FromResult(new List<Album>());
        }
        public Task<List<Artist>> GetArtists(int pageNumber, int pageResults) {
            return Task.FromResult(new List<Artist>());
        }
        Task<List<Album>> IRhymeDataService.GetAlbums(int pageNumber, int pageResults) {
            return Task.FromResult(new List<Album>());
        }
        /// <summary>
        /// This interface version filters by AlbumId and yields null when nothing matches, unlike
        /// the public GetAlbumById.
        /// </summary>
        Task<Album> IRhymeDataService.GetAlbumById(int AlbumId) {
            return Task.FromResult(_albums.FirstOrDefault(a => a.AlbumId == AlbumId));
        }
        Task<Quote> IRhymeDataService.GetQuoteById(int QuoteId) {
            return Task.FromResult(_quotes.FirstOrDefault());
        }
        /// <summary>
        /// Returns the raw Artist, or null when no ArtistId matches, while the class-level overload
        /// builds an ArtistViewModel.
        /// </summary>
        Task<Artist> IRhymeDataService.GetArtistById(int ArtistId) {
            return Task.FromResult(_artists.FirstOrDefault(a => a.ArtistId == ArtistId));
        }
        public Task<List<Quote>> GetQuotesByArtistId(int artistId) {
            return Task.FromResult(_quotes.Where(q => q.ArtistId == artistId).ToList());
        }
        public Task<List<Album>> GetAlbumsByArtistId(int artistId) {
            return Task.FromResult(_albums.Where(a => a.ArtistId == artistId).ToList());
        }

        /// <summary>
        /// Runs the synchronous Search and returns an already-completed task, so awaiting it does
        /// no asynchronous work.
        /// </summary>
        Task<List<SearchResult>> IRhymeDataService.Search(string term, bool explicitLyrics) {
            return Task.FromResult(Search(term, explicitLyrics));
        }
    }
}
