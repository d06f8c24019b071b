// Test helpers: the Rhyme API replacement on 127.0.0.1 serving data written here, and the phone (example/) run
// against it as README says, one screen read back for each typed line.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace BelveNo.Tests
{
    public sealed class Phone : IDisposable
    {
        // What's new is dated at midnight starting this week (Sunday), the first moment of the week the app asks for.
        public static readonly DateTime WeekStart = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
        /// <summary>
        /// Lists print dates with the month unpadded and the day padded ("M/dd/yyyy"), so month 3,
        /// day 5 reads "3/05/" followed by the year. Detail pages pad both parts instead (see
        /// ArtistDetailShowsTheArtistWithAlbumsAndCleanQuotes).
        /// </summary>
        public static readonly string ThisWeek = WeekStart.ToString("M/dd/yyyy");
        /// <summary>
        /// One shared server starts the first time Phone is touched, and every Phone without an
        /// explicit api uses it. Tests that stop a server start their own, so this one stays up.
        /// </summary>
        public static readonly string Api = Serve().Url;
        public static readonly string EmptyApi = Serve(new JObject { ["artists"] = new JArray(), ["albums"] = new JArray(), ["quotes"] = new JArray() }).Url;

        readonly Process process;

        public Phone(string api = null, string culture = null)
        {
            // Both streams are redirected so that Do can type lines and read the printed screens
            // back.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Phone.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["RHYME_API_URL"] = api ?? Api;
            // Without a culture, the app inherits the test runner's locale.
            if (culture != null)
                start.Environment["LC_ALL"] = culture;
            process = Process.Start(start);
            // The first block of lines up to a blank line is the splash, and the second is the
            // start screen. Read blocks until each block ends, so the order matters.
            Splash = Read();
            Screen = Read();
        }

        public string Splash { get; }
        public string Screen { get; private set; }

        // Types a line and returns the screen printed after the app's work.
        public string Do(string line)
        {
            process.StandardInput.WriteLine(line);
            // One line is read and dropped before the screen is collected, so the screen starts at
            // the line after it.
            process.StandardOutput.ReadLine();
            return Screen = Read();
        }

        string Read()
        {
            var screen = new StringBuilder();
            string line;
            // A screen ends at the first empty line. It also ends at end of stream, where ReadLine
            // returns null, so an app that has exited yields what was collected so far.
            while (!string.IsNullOrEmpty(line = process.StandardOutput.ReadLine()))
                screen.AppendLine(line);
            return screen.ToString();
        }

        public void Dispose()
        {
            // The app gets up to 10 seconds to quit. The process is disposed whether or not it
            // exited.
            process.StandardInput.WriteLine("quit");
            process.WaitForExit(10000);
            process.Dispose();
        }

        public static (string Url, HttpListener Listener) Serve(JObject data = null)
        {
            data = data ?? Data();
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());
            // Port 0 makes the OS pick a free loopback port. The probe is stopped so the API
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The listener is returned so a test can Stop it and make the API unreachable mid-run.
            return ("http://127.0.0.1:" + port + "/api/", RhymeApi.Program.Start(file, port));
        }

        // 33 artists and 33 albums (lists page by 30); only artist 1 and album 1 have images, for the lists' headers.
        // Quotes 1 to 10 by artist 1 on album 2 of artist 2; 2 and 9 explicit, 3 with no explanation; 1 to 3 new this week.
        public static JObject Data()
        {
            // Items of this week are dated WeekStart in sortable form. All others get a fixed 2001
            // date, which album 2 shows as its release date.
            string Day(bool thisWeek) => thisWeek ? WeekStart.ToString("s") : "2001-03-03T00:00:00";
            var artists = Enumerable.Range(1, 33).Select(i => new JObject
            {
                ["ArtistId"] = i, ["Name"] = $"Artist {i:00}", ["Image"] = i == 1 ? "a.jpg" : "", ["RealName"] = $"Real {i:00}", ["Location"] = "Town",
                ["Biography"] = $"Bio {i:00}", ["BirthDate"] = Day(i == 1), ["DateCreated"] = Day(i == 1)
            });
            var albums = Enumerable.Range(1, 33).Select(i => new JObject
            {
                ["AlbumId"] = i, ["Title"] = $"Album {i:00}", ["Image"] = i == 1 ? "b.jpg" : "", ["ArtistId"] = i == 2 ? 2 : 1,
                ["ReleaseDate"] = Day(i == 1), ["DateCreated"] = Day(i == 1)
            });
            var quotes = Enumerable.Range(1, 10).Select(i => new JObject
            {
                ["QuoteId"] = i, ["Text"] = $"Quote {i:00}", ["FormattedText"] = $"Quote {i:00}<br/>line two", ["Explanation"] = i == 3 ? "" : $"Explained {i:00}",
                ["Explicit"] = i == 2 || i == 9, ["ArtistId"] = 1, ["ArtistName"] = "Artist 01", ["TrackId"] = i, ["TrackName"] = $"Track {i:00}",
                ["AlbumId"] = 2, ["AlbumName"] = "Album 02", ["AlbumArtistId"] = 2, ["AlbumArtistName"] = "Artist 02", ["DateCreated"] = Day(i <= 3)
            }).ToList();
            // Only quote 1 carries a timestamp, a rhyme scheme and a track with a sales link. That
            // makes Buy appear on the first quote page only.
            quotes[0]["Timestamp"] = "0:42";
            quotes[0]["RhymeScheme"] = "A<br/>A";
            quotes[0]["RhymedWords"] = "two / too";
            quotes[0]["Track"] = new JObject
            {
                ["TrackId"] = 1, ["Title"] = "Track 01", ["SalesHtml"] = "https://store.example/tracks/1",
                ["Album"] = new JObject { ["AlbumId"] = 2, ["Title"] = "Album 02", ["Artist"] = new JObject { ["ArtistId"] = 2, ["Name"] = "Artist 02" } }
            };
            // Tests edit these arrays by key before serving them, so the key names must match what
            // they index.
            return new JObject { ["artists"] = new JArray(artists), ["albums"] = new JArray(albums), ["quotes"] = new JArray(quotes) };
        }
    }
}
