/*
 * Implements IRhymeDataService by passing each call, with its arguments unchanged, to one
 * RhymeRepository and returning the awaited result. It adds no caching, filtering or error
 * handling. Exceptions and null results from the repository reach the caller as they are.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelveNo.Models;
using BelveNo.Repository;

namespace BelveNo.Services {
    public class RhymeDataService : IRhymeDataService {

        /// <summary>
        /// Static, so every RhymeDataService instance shares a single repository created once for
        /// the type, along with any state that repository holds.
        /// </summary>
        static RhymeRepository _rhymeRepository = new RhymeRepository();
        
        /// <summary>
        /// Each method awaits the repository task instead of returning it directly; the caller
        /// still sees the same result or exception.
        /// </summary>
        public async Task<Artist> GetArtistById(int ArtistId) {
            return await _rhymeRepository.GetArtistById(ArtistId);
        }
        public async Task<Album> GetAlbumById(int AlbumId) {
            return await _rhymeRepository.GetAlbumById(AlbumId);
        }
        public async Task<Quote> GetQuoteById(int QuoteId) {
            return await _rhymeRepository.GetQuoteById(QuoteId);
        }
        public async Task<List<SearchResult>> Search(string term, bool explicitLyrics) {
            return await _rhymeRepository.Search(term,explicitLyrics);
        }
        /// <summary>
        /// The start and end bounds go to the repository as given, and the repository decides
        /// whether they are inclusive.
        /// </summary>
        public async Task<List<Quote>> NewQuotes(DateTime start, DateTime end) {
            return await _rhymeRepository.NewQuotes(start, end);
        }
        public async Task<List<Album>> NewAlbums(DateTime start, DateTime end) {
            return await _rhymeRepository.NewAlbums(start, end);
        }
        public async Task<List<Album>> AlbumAnniversaries(DateTime start, DateTime end) {
            return await _rhymeRepository.AlbumAnniversaries(start, end);
        }
        public async Task<List<Album>> AlbumsReleasing(DateTime start, DateTime end) {
            return await _rhymeRepository.AlbumsReleasing(start, end);
        }
        public async Task<List<Artist>> NewArtists(DateTime start, DateTime end) {
            return await _rhymeRepository.NewArtists(start, end);
        }
        public async Task<List<Artist>> Birthdays(DateTime start, DateTime end) {
            return await _rhymeRepository.Birthdays(start, end);
        }
        /// <summary>
        /// Paging values and the lyric flag pass through untouched; how pages are numbered and
        /// sized is left to the repository.
        /// </summary>
        public async Task<List<Quote>> GetQuotes(int pageNumber, int pageResults, bool explictLyrics) {
            return await _rhymeRepository.GetQuotes(pageNumber, pageResults, explictLyrics);
        }
        public async Task<List<Artist>> GetArtists(int pageNumber, int pageResults) {
            return await _rhymeRepository.GetArtists(pageNumber, pageResults);
        }
        public async Task<List<Album>> GetAlbums(int pageNumber, int pageResults) {
            return await _rhymeRepository.GetAlbums(pageNumber, pageResults);
        }
        public async Task<List<Album>> GetAlbumsByArtistId(int artistId) {
            return await _rhymeRepository.GetAlbumsByArtistId(artistId);
        }
        public async Task<List<Quote>> GetQuotesByArtistId(int artistId) {
            return await _rhymeRepository.GetQuotesByArtistId(artistId);
        }
    }
}
