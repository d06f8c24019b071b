/*
 * Declares the same asynchronous reads as the repository interface: artists, albums and quotes by
 * id, paged, by artist or by date range, plus search. Both interfaces have the same fifteen method
 * signatures, so an implementation can pass each call straight through.
 */
using BelveNo.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelveNo.Services
{
    public interface IRhymeDataService
    {
        Task<Artist> GetArtistById(int ArtistId);
        Task<Album> GetAlbumById(int AlbumId);
        Task<Quote> GetQuoteById(int QuoteId);
        Task<List<SearchResult>> Search(string term, bool explicitLyrics);
        Task<List<Album>> NewAlbums(DateTime start, DateTime end);
        Task<List<Album>> AlbumAnniversaries(DateTime start, DateTime end);
        Task<List<Album>> AlbumsReleasing(DateTime start, DateTime end);

        /// <summary>
        /// The paging arguments come in the same order as on the repository.
        /// </summary>
        Task<List<Quote>> GetQuotes(int pageNumber, int pageResults, bool explictLyrics);
        Task<List<Quote>> NewQuotes(DateTime start, DateTime end);
        Task<List<Artist>> NewArtists(DateTime start, DateTime end);
        Task<List<Artist>> Birthdays(DateTime start, DateTime end);
        Task<List<Artist>> GetArtists(int pageNumber, int pageResults);
        Task<List<Album>> GetAlbums(int pageNumber, int pageResults);        
        Task<List<Quote>> GetQuotesByArtistId(int artistId);
        Task<List<Album>> GetAlbumsByArtistId(int artistId);
    }
}
