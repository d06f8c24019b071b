// Stand-in for the Rhyme web API (see README): a small server on 127.0.0.1 that answers every request
// RhymeRepository makes by computing from a JSON data file of artists, albums and quotes.
// A date written "today", "today+N" or "today-N" in the data file is that many days from the day the server starts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RhymeApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFile = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data.json");
            var port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            Start(dataFile, port);
            Console.WriteLine("http://127.0.0.1:" + port + "/api/");
            Thread.Sleep(Timeout.Infinite);
        }

        // Serves the data file on 127.0.0.1:port, at the base address http://127.0.0.1:port/api/.
        public static HttpListener Start(string dataFile, int port)
        {
            var api = new Api(JObject.Parse(File.ReadAllText(dataFile)));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => api.Answer(context));
                }
            });
            return listener;
        }
    }

    class Api
    {
        readonly List<JObject> artists, albums, quotes;

        public Api(JObject data)
        {
            foreach (var value in data.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                var match = Regex.Match((string)value, @"^today([+-]\d+)?$");
                if (match.Success)
                    value.Value = DateTime.Today.AddDays(match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : 0);
            }
            artists = data["artists"].Children<JObject>().ToList();
            albums = data["albums"].Children<JObject>().ToList();
            quotes = data["quotes"].Children<JObject>().ToList();
        }

        public void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var segments = context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var path = string.Join("/", segments.Skip(segments.Length - 2)).ToLowerInvariant();
            JToken result;
            try
            {
                result = Compute(path, key => query[key]);
            }
            catch (Exception)
            {
                result = null;
            }
            context.Response.StatusCode = result == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            var body = Encoding.UTF8.GetBytes(result?.ToString(Formatting.None) ?? "");
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }

        JToken Compute(string path, Func<string, string> query)
        {
            int Number(string key) => int.Parse(query(key));
            bool Flag(string key) => bool.Parse(query(key));
            DateTime Date(string key) => DateTime.Parse(query(key), CultureInfo.InvariantCulture);
            IEnumerable<JObject> Page(IEnumerable<JObject> items) => items.Skip((Number("page") - 1) * Number("resultsperpage")).Take(Number("resultsperpage"));
            bool Between(JObject item, string field) => item[field]?.Type == JTokenType.Date && (DateTime)item[field] >= Date("start") && (DateTime)item[field] <= Date("end");
            bool DayBetween(JObject item, string field) => item[field]?.Type == JTokenType.Date && DayOfYearBetween((DateTime)item[field], Date("start"), Date("end"));
            bool HasExplanation(JObject quote) => !string.IsNullOrEmpty((string)quote["Explanation"]);

            switch (path)
            {
                case "artists/getartists": return List(Page(artists.OrderBy(a => (string)a["Name"], StringComparer.OrdinalIgnoreCase)));
                case "artists/getartistbyid": return artists.FirstOrDefault(a => (int)a["ArtistId"] == Number("id"));
                case "artists/newartists": return List(artists.Where(a => Between(a, "DateCreated")));
                case "artists/birthdays": return List(artists.Where(a => DayBetween(a, "BirthDate")));
                case "albums/getalbums": return List(Page(albums.OrderBy(a => (string)a["Title"], StringComparer.OrdinalIgnoreCase)).Select(WithArtist));
                case "albums/getalbumbyid": return albums.Where(a => (int)a["AlbumId"] == Number("id")).Select(WithArtist).FirstOrDefault();
                case "albums/getalbumsbyartistid": return List(albums.Where(a => (int)a["ArtistId"] == Number("artistId")).Select(WithArtist));
                case "albums/newalbums": return List(albums.Where(a => Between(a, "DateCreated")).Select(WithArtist));
                case "albums/anniversaries": return List(albums.Where(a => DayBetween(a, "ReleaseDate")).Select(WithArtist));
                case "albums/albumsreleasing": return List(albums.Where(a => Between(a, "ReleaseDate")).Select(WithArtist));
                case "quotes/getquotes":
                    return List(Page(quotes.Where(q => (Flag("allowExplicit") || (bool?)q["Explicit"] != true) && (Flag("allowEmptyExplanation") || HasExplanation(q)))));
                case "quotes/getquotebyid": return quotes.FirstOrDefault(q => (int)q["QuoteId"] == Number("id"));
                case "quotes/getquotesbyartistid": return List(quotes.Where(q => (int)q["ArtistId"] == Number("artistId")));
                case "quotes/newquotes": return List(quotes.Where(q => Between(q, "DateCreated") && (Flag("allowEmptyExplanation") || HasExplanation(q))));
                case "searchapi/find": return new JArray(Search(query("searchTerm"), Flag("filter")));
                default: return null;
            }
        }

        static JArray List(IEnumerable<JObject> items) => new JArray(items);

        // Albums carry their artist.
        JObject WithArtist(JObject album)
        {
            var copy = (JObject)album.DeepClone();
            copy["Artist"] = artists.FirstOrDefault(a => (int)a["ArtistId"] == (int)album["ArtistId"]);
            return copy;
        }

        // Month and day between those of start and end, across the turn of the year too.
        static bool DayOfYearBetween(DateTime day, DateTime start, DateTime end)
        {
            int Key(DateTime d) => d.Month * 100 + d.Day;
            return Key(start) <= Key(end) ? Key(day) >= Key(start) && Key(day) <= Key(end) : Key(day) >= Key(start) || Key(day) <= Key(end);
        }

        // Quotes, artists, albums and tracks whose text holds the term; without the filter, explicit ones are left out.
        IEnumerable<JObject> Search(string term, bool allowExplicit)
        {
            var found = quotes.Select(q => Result(q["QuoteId"], "quote", q["Text"], q["Explicit"]))
                .Concat(artists.Select(a => Result(a["ArtistId"], "artist", a["Name"], a["Explicit"])))
                .Concat(albums.Select(a => Result(a["AlbumId"], "album", a["Title"], a["Explicit"])))
                .Concat(quotes.GroupBy(q => (int)q["TrackId"]).Select(t => Result(t.Key, "track", t.First()["TrackName"], t.First()["Explicit"])));
            return found.Where(r => ((string)r["Text"] ?? "").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0 && (allowExplicit || !(bool)r["Explicit"]));
        }

        static JObject Result(JToken id, string type, JToken text, JToken isExplicit) =>
            new JObject { ["Id"] = id, ["ResultType"] = type, ["Text"] = text, ["Explicit"] = isExplicit?.Type == JTokenType.Boolean && (bool)isExplicit };
    }
}
