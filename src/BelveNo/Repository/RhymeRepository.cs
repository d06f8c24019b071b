/*
 * Reads quotes, artists and albums from an HTTP JSON API and keeps every item it fetches in
 * per-type in-memory lists, with at most one entry per id. The paged GetQuotes, GetArtists and
 * GetAlbums set an "all loaded" flag when a page comes back short. From then on, the by-id, "new"
 * and paged reads for that type answer from memory, and a by-id miss returns null without a
 * request. The anniversary, release and birthday reads keep one whole result per "week" or "month"
 * window length. Any exception, including a non-success status, makes a method return null instead
 * of throwing.
 */
using Newtonsoft.Json;
using BelveNo.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelveNo.Repository
{
	public class RhymeRepository : IRhymeRepository
	{
		/// <summary>
		/// Read on each access, so a change to RHYME_API_URL applies to the next request; the
		/// literal is used only when the variable is unset.
		/// </summary>
		private static string baseAPIURL => Environment.GetEnvironmentVariable("RHYME_API_URL") ?? "http://api.lyricsquotes.example/api/";
		private const string artistURL = "http://api.lyricsquotes.example/api/artists/getartists";

		/// <summary>
		/// Filled by every successful fetch through the Cache* helpers and never cleared or
		/// trimmed.
		/// </summary>
		private List<Quote> _quotes = new List<Quote>();
		private List<Artist> _artists = new List<Artist>();
		private List<Album> _albums = new List<Album>();
		private List<SearchResult> _searchResults = new List<SearchResult>();
		/// <summary>
		/// Null means not fetched yet; once set, the list is returned for any later call with the
		/// same window length, whatever its start and end dates.
		/// </summary>
		private List<Artist> _artistsBirthDaysWeek;
		private List<Artist> _artistsBirthDaysMonth;
		private List<Album> _albumsAnniversariesWeek;
		private List<Album> _albumsAnniversariesMonth;
		private List<Album> _albumsReleaseWeek;
		private List<Album> _albumsReleaseMonth;

		/// <summary>
		/// Shared by the stream-based reads below; Search uses JsonConvert on the whole body string
		/// instead.
		/// </summary>
		private JsonSerializer _serializer = new JsonSerializer();

		readonly HttpClient _httpClient = new HttpClient();

		/// <summary>
		/// Set only by the paged Get* methods when a page is short, and never reset; while true,
		/// the matching reads skip the network.
		/// </summary>
		bool _allAlbumsLoaded = false;
		bool _allArtistsLoaded = false;
		bool _allQuotesLoaded = false;
		#region Get By Id
		/// <summary>
		/// Looks in the cache first. On a miss it asks the API only while the album list is not
		/// complete, since a complete cache means the id is unknown. A fetched album is cached
		/// before it is returned.
		/// </summary>
		public async Task<Album> GetAlbumById(int AlbumId)
		{
			if (_albums.Count > 0)
			{
				var result = _albums.FirstOrDefault(a => a.AlbumId == AlbumId);
				if (result != null)
					return result;
			}
			if (!_allAlbumsLoaded)
			{
				try
				{
					var response = await _httpClient.GetAsync(baseAPIURL + "/albums/GetAlbumById" + "?id=" + AlbumId);
					// Turns an error status into an exception, so the catch returns null and no
					// error body is parsed as an album.
					response.EnsureSuccessStatusCode();
					using (var content = await response.Content.ReadAsStreamAsync())
					{
						using (var reader = new StreamReader(content))
						using (JsonTextReader jsonReader = new JsonTextReader(reader))
						{
							var result = _serializer.Deserialize<Album>(jsonReader);
							CacheAlbum(result);
							return result;
						}
					}
				}
				catch (Exception ex)
				{
					return null;
				}
			}
			return null;
		}

		

		/// <summary>
		/// Same cache-then-API flow as GetAlbumById, keyed on QuoteId and gated by
		/// _allQuotesLoaded.
		/// </summary>
		public async Task<Quote> GetQuoteById(int QuoteId)
        {
			if (_quotes.Count > 0)
			{
				var result = _quotes.FirstOrDefault(q => q.QuoteId == QuoteId);
				if (result != null)
					return result;
			}
			if (!_allQuotesLoaded)
			{
				try
				{
					var response = await _httpClient.GetAsync(baseAPIURL + "/quotes/GetQuoteById" + "?id=" + QuoteId);
					response.EnsureSuccessStatusCode();
					using (var content = await response.Content.ReadAsStreamAsync())
					{
						using (var reader = new StreamReader(content))
						using (JsonTextReader jsonReader = new JsonTextReader(reader))
						{
							var result = _serializer.Deserialize<Quote>(jsonReader);
							CacheQuote(result);
							return result;
						}
					}
				}
				catch (Exception ex)
				{
					return null;
				}
			}
			return null;
		}


		

		/// <summary>
		/// Same cache-then-API flow as GetAlbumById, keyed on ArtistId and gated by
		/// _allArtistsLoaded.
		/// </summary>
		public async Task<Artist> GetArtistById(int ArtistId)
        {

			if (_artists.Count > 0)
			{
				var result = _artists.FirstOrDefault(a => a.ArtistId == ArtistId);
				if (result != null)
					return result;
			}
			if (!_allArtistsLoaded)
			{
				try
				{
					var response = await _httpClient.GetAsync(baseAPIURL + "/artists/GetArtistById" + "?id=" + ArtistId);
					response.EnsureSuccessStatusCode();
					using (var content = await response.Content.ReadAsStreamAsync())
					{
						using (var reader = new StreamReader(content))
						using (JsonTextReader jsonReader = new JsonTextReader(reader))
						{
							var result = _serializer.Deserialize<Artist>(jsonReader);
							CacheArtist(result);
							return result;
						}
					}
				}
				catch (Exception ex)
				{
					return null;
				}
			}
			return null;
		}
		#endregion

		#region cache
		/// <summary>
		/// The first copy of an id wins: a later fetch of the same AlbumId never replaces the
		/// cached object.
		/// </summary>
		private void CacheAlbum(Album album)
		{
			var existingAlbum = _albums.FirstOrDefault(a => a.AlbumId == album.AlbumId);
			if (existingAlbum == null)
				_albums.Add(album);
		}
		/// <summary>
		/// Goes item by item through CacheAlbum, so duplicates within one list are dropped too;
		/// each check scans the whole cache.
		/// </summary>
		private void CacheAlbums(List<Album> albums)
		{
			foreach (var album in albums)
			{
				CacheAlbum(album);
			}
		}

		/// <summary>
		/// Same first-copy-wins rule as CacheAlbum, keyed on ArtistId.
		/// </summary>
		private void CacheArtist(Artist artist)
		{
			var existingArtist = _artists.FirstOrDefault(a => a.ArtistId == artist.ArtistId);
			if (existingArtist == null)
				_artists.Add(artist);
		}
		private void CacheArtists(List<Artist> artists)
		{
			foreach (var artist in artists)
			{
				CacheArtist(artist);
			}
		}

		/// <summary>
		/// Same first-copy-wins rule as CacheAlbum, keyed on QuoteId.
		/// </summary>
		private void CacheQuote(Quote quote)
		{
			var existingQuote = _quotes.FirstOrDefault(q => q.QuoteId == quote.QuoteId);
			if (existingQuote == null)
				_quotes.Add(quote);
		}
		private void CacheQuotes(List<Quote> quotes)
		{
			foreach (var quote in quotes)
			{
				CacheQuote(quote);
			}
		}

		#endregion
		#region Search
		/// <summary>
		/// Never reads or fills the caches, so every call makes a request. It does not call
		/// EnsureSuccessStatusCode, so the body is parsed whatever the status. A null searchTerm
		/// (Trim throws), a network error or a parse error all return null.
		/// </summary>
		public async Task<List<SearchResult>> Search(string searchTerm, bool explicitLyrics)
		{
			try
			{
				searchTerm = searchTerm.Trim();
				// The term is trimmed and then percent-escaped; for example "  love you " is sent
				// as love%20you. The flag is sent as bool.ToString(), that is True or False.
				var response = await _httpClient.GetAsync(baseAPIURL + "/SearchAPI/find"
					+ "?searchTerm=" + Uri.EscapeDataString(searchTerm) + "&searchType=all&wordLink=false&filter=" + explicitLyrics.ToString()
				);
				return Newtonsoft.Json.JsonConvert.DeserializeObject<List<SearchResult>>(await response.Content.ReadAsStringAsync());
			}
			catch (Exception ex)
			{
				return null;
			}
		}
		#endregion
		#region New
		/// <summary>
		/// The invariant culture keeps the text independent of the machine locale, as MM/dd/yyyy
		/// HH:mm:ss. Escaping then turns the slashes, space and colons into %2F, %20 and %3A.
		/// </summary>
		private static string QueryDate(DateTime date)
		{
			return Uri.EscapeDataString(date.ToString(CultureInfo.InvariantCulture));
		}
		/// <summary>
		/// While the quote list is incomplete, it asks the API with allowEmptyExplanation=false and
		/// caches the result.
		/// </summary>
		public async Task<List<Quote>> NewQuotes(DateTime start, DateTime end)
		{
			if (!_allQuotesLoaded)
			{ 
			try
			{
				var response = await _httpClient.GetAsync(baseAPIURL + "/quotes/NewQuotes" + "?start=" + QueryDate(start) + "&end=" + QueryDate(end) + "&allowEmptyExplanation=false");
				response.EnsureSuccessStatusCode();
				using (var content = await response.Content.ReadAsStreamAsync())
				{
					using (var reader = new StreamReader(content))
					using (JsonTextReader jsonReader = new JsonTextReader(reader))
					{
						var result = _serializer.Deserialize<List<Quote>>(jsonReader);
						CacheQuotes(result);
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				return null;
			}
		}
			// Reached only after all quotes are cached. It applies the same rules locally: both
			// bounds inclusive, non-empty explanation, oldest first.
			return _quotes.Where(q=>q.DateCreated >= start && q.DateCreated <= end && !string.IsNullOrEmpty(q.Explanation)).OrderBy(q=>q.DateCreated).ToList();
		}
		/// <summary>
		/// Same API-or-cache split as NewQuotes, gated by _allAlbumsLoaded.
		/// </summary>
		public async Task<List<Album>> NewAlbums(DateTime start, DateTime end)
		{
			if (!_allAlbumsLoaded)
			{ 
			try
			{
				var response = await _httpClient.GetAsync(baseAPIURL + "/albums/NewAlbums" + "?start=" + QueryDate(start) + "&end=" + QueryDate(end));
				response.EnsureSuccessStatusCode();
				using (var content = await response.Content.ReadAsStreamAsync())
				{
					using (var reader = new StreamReader(content))
					using (JsonTextReader jsonReader = new JsonTextReader(reader))
					{
						var result = _serializer.Deserialize<List<Album>>(jsonReader);
						CacheAlbums(result);
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				return null;
			}
		}
			// Cached albums created within [start, end] inclusive, oldest first.
			return _albums.Where(a=>a.DateCreated >= start && a.DateCreated <= end).OrderBy(a=>a.DateCreated).ToList();
		}
		/// <summary>
		/// More than 7 whole days between start and end means "month", otherwise "week". Start to
		/// start plus 7 days 12 hours gives Days = 7, so week; 8 days gives month. An end before
		/// start gives negative Days, so week.
		/// </summary>
		public async Task<List<Album>> AlbumAnniversaries(DateTime start, DateTime end)
		{
			string timeFrame = "week";
			if (end.Subtract(start).Days > 7)
				timeFrame = "month";

			// A filled window is returned without looking at the dates, so the first result stored
			// for a window length is reused by every later call.
			if (timeFrame == "week" && _albumsAnniversariesWeek != null)
				return _albumsAnniversariesWeek;
			if (timeFrame == "month" && _albumsAnniversariesMonth != null)
				return _albumsAnniversariesMonth;

			try
			{
				var response = await _httpClient.GetAsync(baseAPIURL + "/albums/Anniversaries" + "?start=" + QueryDate(start) + "&end=" + QueryDate(end));
				response.EnsureSuccessStatusCode();
				using (var content = await response.Content.ReadAsStreamAsync())
				{
					using (var reader = new StreamReader(content))
					using (JsonTextReader jsonReader = new JsonTextReader(reader))
					{
						var result = _serializer.Deserialize<List<Album>>(jsonReader);
						// Also added to the shared album cache, so GetAlbumById can find these
						// later without a request.
						CacheAlbums(result);
						if (timeFrame == "week")
							_albumsAnniversariesWeek = result;
						else
							_albumsAnniversariesMonth = result;
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				// The window field stays null on failure, so the next call tries again.
				return null;
			}
		}
		/// <summary>
		/// Same week/month choice and per-window caching as AlbumAnniversaries, stored in the
		/// _albumsRelease fields.
		/// </summary>
		public async Task<List<Album>> AlbumsReleasing(DateTime start, DateTime end)
		{
			string timeFrame = "week";
			if (end.Subtract(start).Days > 7)
				timeFrame = "month";

			if (timeFrame == "week" && _albumsReleaseWeek != null)
				return _albumsReleaseWeek;
			if (timeFrame == "month" && _albumsReleaseMonth != null)
				return _albumsReleaseMonth;

			try
			{
				var response = await _httpClient.GetAsync(baseAPIURL + "/albums/AlbumsReleasing" + "?start=" + QueryDate(start) + "&end=" + QueryDate(end));
				response.EnsureSuccessStatusCode();
				using (var content = await response.Content.ReadAsStreamAsync())
				{
					using (var reader = new StreamReader(content))
					using (JsonTextReader jsonReader = new JsonTextReader(reader))
					{
						var result = _serializer.Deserialize<List<Album>>(jsonReader);
						CacheAlbums(result);
						if (timeFrame == "week")
							_albumsReleaseWeek = result;
						else
							_albumsReleaseMonth = result;
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				return null;
			}
		}
		/// <summary>
		/// Same API-or-cache split as NewQuotes, gated by _allArtistsLoaded.
		/// </summary>
		public async Task<List<Artist>> NewArtists(DateTime start, DateTime end)
		{
			if (!_allArtistsLoaded) { 
			try
			{
				var response = await _httpClient.GetAsync(baseAPIURL + "/artists/NewArtists" + "?start=" + QueryDate(start) + "&end=" + QueryDate(end));
				response.EnsureSuccessStatusCode();
				using (var content = await response.Content.ReadAsStreamAsync())
				{
					using (var reader = new StreamReader(content))
					using (JsonTextReader jsonReader = new JsonTextReader(reader))
					{
						var result = _serializer.Deserialize<List<Artist>>(jsonReader);
						CacheArtists(result);
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				return null;
			}
			}
			return _artists.Where(a=>a.DateCreated >= start && a.DateCreated <= end).OrderBy(a=>a.DateCreated).ToList();
		}
		/// <summary>
		/// Same week/month choice and per-window caching as AlbumAnniversaries, stored in the
		/// _artistsBirthDays fields.
		/// </summary>
		public async Task<List<Artist>> Birthdays(DateTime start, DateTime end)
		{
			string timeFrame = "week";
			if (end.Subtract(start).Days > 7)
				timeFrame = "month";

			if (timeFrame == "week" && _artistsBirthDaysWeek != null)
				return _artistsBirthDaysWeek;
			if (timeFrame == "month" && _artistsBirthDaysMonth != null)
				return _artistsBirthDaysMonth;

			try
			{
				var response = await _httpClient.GetAsync(baseAPIURL + "/artists/Birthdays" + "?start=" + QueryDate(start) + "&end=" + QueryDate(end));
				response.EnsureSuccessStatusCode();
				using (var content = await response.Content.ReadAsStreamAsync())
				{
					using (var reader = new StreamReader(content))
					using (JsonTextReader jsonReader = new JsonTextReader(reader))
					{
						var result = _serializer.Deserialize<List<Artist>>(jsonReader);
						CacheArtists(result);
						if (timeFrame == "week")
							_artistsBirthDaysWeek = result;
						else
							_artistsBirthDaysMonth = result;
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				return null;
			}
		}
		#endregion

		#region Get All
		/// <summary>
		/// While the quote list is incomplete, it fetches the requested page from the API and
		/// caches it; otherwise it pages through the cache.
		/// </summary>
		public async Task<List<Quote>> GetQuotes(int pageNumber, int pageResults, bool explictLyrics)
	{
			if (!_allQuotesLoaded)
		{ 
		try
		{
			var response = await _httpClient.GetAsync(baseAPIURL + "/quotes/GetQuotes" + "?page=" + pageNumber + "&resultsperpage=" + pageResults+"&allowEmptyExplanation=true&allowExplicit=" + explictLyrics.ToString());
			response.EnsureSuccessStatusCode();
			using (var content = await response.Content.ReadAsStreamAsync())
			{
				using (var reader = new StreamReader(content))
				using (JsonTextReader jsonReader = new JsonTextReader(reader))
				{
					var result = _serializer.Deserialize<List<Quote>>(jsonReader);
							CacheQuotes(result);
							// The flag is set only when explicit quotes were included, so a short
							// page from a filtered request never marks the cache complete. A page
							// of exactly pageResults leaves the flag false. With 40 quotes and a
							// page size of 20, the empty page 3 is the one that sets it.
							if (result.Count < pageResults && explictLyrics)
								_allQuotesLoaded = true;
					return result;
				}
			}
		}
		catch (Exception ex)
		{
			return null;
		}
		}
			// Pages are 1-based. Page 3 at size 20 skips 40 items and takes 20. Page 0 gives a
			// negative skip, which Skip treats as zero, so it returns the first page. When
			// explictLyrics is false, explicit quotes are left out before paging.
			return _quotes.Where(q=>explictLyrics || !q.Explicit).OrderBy(q=>q.QuoteId).Skip( ( (pageNumber-1) * pageResults) ).Take(pageResults).ToList();
		}
		/// <summary>
		/// If any of the artist's quotes are cached, only those are returned, even when other calls
		/// loaded just part of the artist's quotes. The API is asked only when none are cached.
		/// </summary>
		public async Task<List<Quote>> GetQuotesByArtistId(int artistId)
		{
			List<Quote> result = new List<Quote>();
			if (_quotes.Count > 0)
			{
			result = _quotes.Where(q => q.ArtistId == artistId).ToList();
			}
			if (result.Count == 0)
			{
				try
				{
					var response = await _httpClient.GetAsync(baseAPIURL + "/quotes/GetQuotesByArtistId" + "?artistId=" + artistId);
					response.EnsureSuccessStatusCode();
					using (var content = await response.Content.ReadAsStreamAsync())
					{
						using (var reader = new StreamReader(content))
						using (JsonTextReader jsonReader = new JsonTextReader(reader))
						{
							result = _serializer.Deserialize<List<Quote>>(jsonReader);
							CacheQuotes(result);
						}
					}
				}
				catch (Exception ex)
				{
					// A failure returns null, not the empty list built above.
					return null;
				}
			}
			return result;
		}
		/// <summary>
		/// Same paging scheme as GetQuotes, but any short page marks all artists loaded, since
		/// there is no explicit filter.
		/// </summary>
		public async Task<List<Artist>> GetArtists(int pageNumber, int pageResults)
		{
			if (!_allArtistsLoaded)
			{
				try
				{
					var response = await _httpClient.GetAsync(baseAPIURL + "/artists/GetArtists" + "?page=" + pageNumber+"&resultsperpage=" +pageResults);
					response.EnsureSuccessStatusCode();
					using (var content = await response.Content.ReadAsStreamAsync())
					{
						using (var reader = new StreamReader(content))
						using (JsonTextReader jsonReader = new JsonTextReader(reader))
						{
							var result = _serializer.Deserialize<List<Artist>>(jsonReader);
							CacheArtists(result);
							if (result.Count < pageResults)
								_allArtistsLoaded = true;
							return result;
						}
					}
				}
				catch (Exception ex)
				{
					return null;
				}
			}
			// Cached pages are ordered by Name, with the same 1-based Skip/Take arithmetic as
			// GetQuotes.
			return _artists.OrderBy(a=>a.Name).Skip( ( (pageNumber-1) * pageResults) ).Take(pageResults).ToList();
		}
		/// <summary>
		/// Same paging scheme as GetArtists, gated by _allAlbumsLoaded.
		/// </summary>
		public async Task<List<Album>> GetAlbums(int pageNumber, int pageResults)
		{
			if (!_allAlbumsLoaded)
			{
				try
				{
					var response = await _httpClient.GetAsync(baseAPIURL + "/albums/GetAlbums" +"?page="+pageNumber+"&resultsperpage=" + pageResults);
					response.EnsureSuccessStatusCode();
					using (var content = await response.Content.ReadAsStreamAsync())
					{
						using (var reader = new StreamReader(content))
						using (JsonTextReader jsonReader = new JsonTextReader(reader))
						{
							var result = _serializer.Deserialize<List<Album>>(jsonReader);
							CacheAlbums(result);

							if (result.Count < pageResults)
								_allAlbumsLoaded = true;
							return result;
						}
					}
				}
				catch (Exception ex)
				{
					return null;
				}
			}
			// Cached pages are ordered by Title.
			return _albums.OrderBy(a=>a.Title).Skip( ( (pageNumber-1) * pageResults) ).Take(pageResults).ToList();
		}

		/// <summary>
		/// Same rule as GetQuotesByArtistId: any cached albums for the artist are returned as they
		/// are. Only an empty match triggers the API call, and a failure returns null.
		/// </summary>
		public async Task<List<Album>> GetAlbumsByArtistId(int artistId)
		{
			List<Album> result = new List<Album>();
			if (_albums.Count > 0)
			{
			result = _albums.Where(a => a.ArtistId == artistId).ToList();
			}
			if (result.Count == 0)
			{

				try
				{
					var response = await _httpClient.GetAsync(baseAPIURL + "/albums/GetAlbumsByArtistId" + "?artistId=" + artistId);
					response.EnsureSuccessStatusCode();
					using (var content = await response.Content.ReadAsStreamAsync())
					{
						using (var reader = new StreamReader(content))
						using (JsonTextReader jsonReader = new JsonTextReader(reader))
						{
							result = _serializer.Deserialize<List<Album>>(jsonReader);
							CacheAlbums(result);
						}
					}
				}
				catch (Exception ex)
				{
					return null;
				}
			}
			return result;
		}
		#endregion
		}
}
