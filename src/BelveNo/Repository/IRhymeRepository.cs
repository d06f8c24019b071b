/*
 * Declares asynchronous reads for artists, albums, quotes and search, grouped by kind. The reads
 * are paged lists, lookups by id, lists by artist id, and lists bounded by a start and an end
 * date. Each call returns a Task for callers to await.
 */
using BelveNo.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelveNo.Repository
{
    public interface IRhymeRepository
    {
        //artists
        Task<List<Artist>> GetArtists(int pageNumber, int pageResults);
        Task<Artist> GetArtistById(int ArtistId);
        Task<List<Artist>> NewArtists(DateTime start, DateTime end);
        Task<List<Artist>> Birthdays(DateTime start, DateTime end);

        //albums
        Task<List<Album>> GetAlbums(int pageNumber, int pageResults);
        Task<Album> GetAlbumById(int AlbumId);
        Task<List<Album>> NewAlbums(DateTime start, DateTime end);
        Task<List<Album>> AlbumAnniversaries(DateTime start, DateTime end);
        Task<List<Album>> AlbumsReleasing(DateTime start, DateTime end);
        Task<List<Album>> GetAlbumsByArtistId(int artistId);

        //quotes
        Task<List<Quote>> GetQuotes(int pageNumber, int pageResults, bool explictLyrics);
        Task<Quote> GetQuoteById(int QuoteId);
        Task<List<Quote>> NewQuotes(DateTime start, DateTime end);

        //artists quote
        Task<List<Quote>> GetQuotesByArtistId(int artistId);

        /// <summary>
        /// Search takes a free-text term and the same explicit-lyrics flag as GetQuotes.
        /// </summary>
        Task<List<SearchResult>> Search(string term, bool explicitLyrics);
    }
}
