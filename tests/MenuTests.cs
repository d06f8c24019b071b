/*
 * Checks the menu's About and Help pages, and how an incoming push is turned into a local
 * notification.
 */
using Xunit;

namespace BelveNo.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Each About link is checked by the address the app hands off to be opened.
        /// </summary>
        [Fact]
        public void AboutOpensTheWebsiteFacebookAndTwitter()
        {
            using (var phone = new Phone())
            {
                phone.Do("menu");
                Assert.StartsWith("== ABOUT ==", phone.Do("tap ABOUT"));
                Assert.Contains("OPENED http://www.lyricsapp.example/", phone.Do("tap www.lyricsapp.example"));
                Assert.Contains("OPENED https://www.facebook.com/lyricsapp/", phone.Do("tap facebook.com/lyricsapp/"));
                Assert.Contains("OPENED https://twitter.com/lyricsapp", phone.Do("tap twitter.com/lyricsapp"));
            }
        }

        [Fact]
        public void HelpShowsTheHelpText()
        {
            using (var phone = new Phone())
            {
                phone.Do("menu");
                var help = phone.Do("tap HELP");
                Assert.StartsWith("== Help ==\nHELP\nBy default only non-explicit lyrics are displayed", help);
                Assert.Contains("Please submit comments and questions to support@lyricquotes.example.", help);
            }
        }

        /// <summary>
        /// The app removes notification 1 before showing the push as notification 1, so each new
        /// push replaces the last one instead of stacking.
        /// </summary>
        [Fact]
        public void PushNotificationShowsAsLocalNotificationOneReplacingTheLast()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("NOTIFICATION 1 removed\nNOTIFICATION 1: New quote: Check it out", phone.Do("push New quote: Check it out"));
            }
        }
    }
}
