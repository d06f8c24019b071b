/*
 * Drives a simulated phone with text commands and checks its screen text. The tests check that
 * each tab of the what's-new screen lists this week's items, that the view switches to the month
 * and back, and that each tab shows its own empty message when the data source returns nothing.
 * Each test builds and disposes its own phone, so no state carries between tests.
 */
using Xunit;

namespace BelveNo.Tests
{
    public class WhatsNewTests
    {
        /// <summary>
        /// The date text expected beside each item added this week, read once and shared by every
        /// assertion.
        /// </summary>
        static readonly string T = Phone.ThisWeek;

        [Fact]
        public void ListsThisWeekInEachTabAndSwitchesToTheMonth()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("Quotes Added This Week\n- Quote 01 | " + T + "\n[ALL QUOTES]", phone.Screen);
                Assert.Contains("Artists Added This Week\n- Artist 01 | " + T + "\n[ALL ARTISTS]", phone.Do("tap Artist"));
                Assert.Contains("Albums Added This Week\n- Album 01 | " + T + "\n[ALL ALBUMS]", phone.Do("tap Album"));
                // Birthday and anniversary lists show no ALL button, so only the item line is
                // matched.
                Assert.Contains("Birthdays This Week\n- Artist 01 | " + T, phone.Do("tap B-day"));
                Assert.Contains("New Releases This Week\n- Album 01 | " + T + "\n[ALL ALBUMS]", phone.Do("tap Release"));
                Assert.Contains("Anniversaries This Week\n- Album 01 | " + T, phone.Do("tap Anniv."));
                var month = phone.Do("tap View Month");
                // The toolbar label always names the other view, and the brackets mark the
                // selected tab, which stays on Anniv. after switching.
                Assert.Contains("Toolbar: View Week | Comments\nTabs: Quote | Artist | Album | B-day | Release | [Anniv.]\nAnniversaries This Month", month);
                Assert.Contains("Quotes Added This Month", phone.Do("tap Quote"));
                // Quote stays selected when switching back, because it was tapped in the month
                // view.
                Assert.Contains("Toolbar: View Month | Comments\nTabs: [Quote] | Artist | Album | B-day | Release | Anniv.\nQuotes Added This Week", phone.Do("tap View Week"));
                Assert.Contains("OPENED mailto:support@lyricsapp.example", phone.Do("tap Comments"));
                Assert.StartsWith("== Quote ==", phone.Do("tap Quote 01"));
                // Going back returns to the list so that ALL QUOTES can be tapped.
                phone.Do("back");
                Assert.StartsWith("== QUOTES ==", phone.Do("tap ALL QUOTES"));
            }
        }

        [Fact]
        public void ListsThisWeekOnAPhoneWithAnotherCalendar()
        {
            // Only the text before the date is checked, because the date under this calendar is
            // not compared with T.
            using (var phone = new Phone(culture: "th_TH.UTF-8"))
                Assert.Contains("Quotes Added This Week\n- Quote 01 | ", phone.Screen);
        }

        [Fact]
        public void SaysSoWhereThereIsNothingThisWeek()
        {
            using (var phone = new Phone(Phone.EmptyApi))
            {
                Assert.Contains("No quotes added this week.", phone.Screen);
                Assert.Contains("No artists added this week.", phone.Do("tap Artist"));
                Assert.Contains("No albums added this week.", phone.Do("tap Album"));
                Assert.Contains("No birthdays this week.", phone.Do("tap B-day"));
                Assert.Contains("No new releases this week.", phone.Do("tap Release"));
                Assert.Contains("No anniversaries added this week.", phone.Do("tap Anniv."));
            }
        }
    }
}
