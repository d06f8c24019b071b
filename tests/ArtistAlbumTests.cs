/*
 * Drives the phone app through the artists and albums screens and matches fragments of the text
 * each screen prints. The shared data has 33 artists and 33 albums, and only item 01 of each
 * carries an image, so list headers show item 01 and each list ends with a short second page of
 * three. The last two tests stop their own server part way through, to reach the error and
 * empty-list alerts.
 */
using System;
using System.Linq;
using Xunit;

namespace BelveNo.Tests
{
    public class ArtistAlbumTests
    {
        /// <summary>
        /// Names sort into pages of 30, so Artist 31 to 33 arrive as a short second page, after
        /// which the all-loaded alert shows; the header is the one artist with an image.
        /// </summary>
        [Fact]
        public void ArtistsListByNameThirtyAPageWithARandomArtistWithAnImage()
        {
            using (var phone = new Phone())
            {
                phone.Do("menu");
                var artists = phone.Do("tap ARTISTS");
                Assert.Contains("<Artist 01>\nReal Name : Real 01\nBirthday : " + Phone.ThisWeek + "\nARTISTS\n- Artist 01\n- Artist 02\n", artists);
                Assert.Contains("- Artist 30\n- Artist 31\n- Artist 32\n- Artist 33\nALERT Alert: All artists have been loaded [OK]", artists);
                Assert.Contains("OPENED mailto:support@lyricsapp.example", phone.Do("tap Comments"));
                Assert.Contains("ARTIST 02", phone.Do("tap Artist 02"));
            }
        }

        /// <summary>
        /// Quote 02 is explicit, so it stays off the artist page while the switch is off; the birth
        /// date is printed as MM/dd/yyyy here but as M/dd/yyyy in the list header.
        /// </summary>
        [Fact]
        public void ArtistDetailShowsTheArtistWithAlbumsAndCleanQuotes()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap Artist");
                var artist = phone.Do("tap Artist 01");
                Assert.Contains("Toolbar: Share | Comments\nARTIST 01\nREAL NAME : Real 01\nDATE OF BIRTH : " + Phone.WeekStart.ToString("MM/dd/yyyy")
                    + "\nORIGIN : Town\nBio 01\nAlbums\n- Album 01\nQuotes\n- Quote 01\n", artist);
                Assert.DoesNotContain("Quote 02", artist);
                Assert.Contains("OPENED mailto:support@lyrics-site.example", phone.Do("tap Comments"));
                // The <br/> in the formatted text prints as a line break.
                Assert.Contains("\"Quote 01\nline two\"", phone.Do("tap Quote 01"));
                phone.Do("back");
                Assert.Contains("ALBUM 01", phone.Do("tap Album 01"));
            }
        }

        /// <summary>
        /// Album 2 is the only album by Artist 02, so Album 33 pairs with Artist 01; unlike the
        /// artists alert, this one ends with a period.
        /// </summary>
        [Fact]
        public void AlbumsListByTitleWithTheirArtistsThirtyAPage()
        {
            using (var phone = new Phone())
            {
                phone.Do("menu");
                var albums = phone.Do("tap ALBUMS");
                Assert.Contains("<Album 01>\n<Artist 01>\n" + Phone.ThisWeek + "\nALBUMS\n- Album 01 | Artist 01\n- Album 02 | Artist 02\n", albums);
                Assert.Contains("- Album 33 | Artist 01\nALERT Alert: All albums have been loaded. [OK]", albums);
                Assert.Contains("OPENED mailto:support@musicapp.example", phone.Do("tap Comments"));
                Assert.Contains("ARTIST 01", phone.Do("tap Artist 01"));
            }
        }

        /// <summary>
        /// Album 02 is dated 2001-03-03 in the data and printed as 03/03/2001; the Explore entry
        /// and the artist line both open Artist 02.
        /// </summary>
        [Fact]
        public void AlbumDetailShowsTheAlbumAndOpensItsArtist()
        {
            using (var phone = new Phone())
            {
                phone.Do("menu");
                phone.Do("tap ALBUMS");
                var album = phone.Do("tap Album 02");
                Assert.Contains("Toolbar: Explore - Artist 02 | Share | Comments\nALBUM 02\n<Artist 02>\nRelease Date : " + new DateTime(2001, 3, 3).ToString("MM/dd/yyyy") + "\n", album);
                Assert.Contains("OPENED mailto:support@brasanor.example", phone.Do("tap Comments"));
                Assert.Contains("ARTIST 02", phone.Do("tap Explore - Artist 02"));
                phone.Do("back");
                Assert.Contains("ARTIST 02", phone.Do("tap Artist 02"));
            }
        }

        /// <summary>
        /// With no image anywhere, a header still appears; the check stops at the label so that any
        /// artist may fill it.
        /// </summary>
        [Fact]
        public void ListsTakeTheirHeaderFromAnyRowWhenNoneHasAnImage()
        {
            // A fresh copy of the data goes to a second server of its own, leaving the shared one
            // untouched.
            var data = Phone.Data();
            foreach (var item in data["artists"].Concat(data["albums"]))
                item["Image"] = "";
            using (var phone = new Phone(Phone.Serve(data).Url))
            {
                phone.Do("menu");
                Assert.Contains("\nReal Name : Real ", phone.Do("tap ARTISTS"));
                phone.Do("menu");
                Assert.Contains("ALBUMS\n- Album 01 | Artist 01\n", phone.Do("tap ALBUMS"));
            }
        }

        /// <summary>
        /// After the server stops, Artist 02's page and Album 02's page each give the connection
        /// alert; the failed album page shares nothing, yet its Comments entry still opens.
        /// </summary>
        [Fact]
        public void DetailPagesSaySoWhenTheServerCannotBeReached()
        {
            var (url, server) = Phone.Serve();
            using (var phone = new Phone(url))
            {
                phone.Do("menu");
                phone.Do("tap ARTISTS");
                server.Stop();
                Assert.Contains("ALERT Error: Artist could not be loaded. Please check your internet connection. [OK]", phone.Do("tap Artist 02"));
                phone.Do("back");
                phone.Do("tap Artist 01");
                phone.Do("tap Quote 01");
                Assert.Contains("ALERT Error: Album could not be loaded. Please check your internet connection. [OK]", phone.Do("tap ALBUM : Album 02"));
                Assert.DoesNotContain("SHARED", phone.Do("tap Share"));
                Assert.Contains("OPENED mailto:support@brasanor.example", phone.Do("tap Comments"));
            }
        }

        /// <summary>
        /// With the server down before either list opens, both lists report that nothing was found
        /// rather than an error.
        /// </summary>
        [Fact]
        public void ListsSayNothingWasFoundWhenTheServerCannotBeReached()
        {
            var (url, server) = Phone.Serve();
            using (var phone = new Phone(url))
            {
                server.Stop();
                phone.Do("menu");
                Assert.Contains("ALERT Alert: No artists found [OK]", phone.Do("tap ARTISTS"));
                phone.Do("menu");
                Assert.Contains("ALERT Alert: No albums found [OK]", phone.Do("tap ALBUMS"));
            }
        }
    }
}
