/*
 * Checks that turning the explicit switch on makes What's New, an artist page and the quotes pager
 * fetch again with explicit quotes included.
 */
using Xunit;

namespace BelveNo.Tests
{
    public class ExplicitTests
    {
        /// <summary>
        /// The reload happens when the menu closes, so the second menu line is the one that returns
        /// the new What's New with Quote 02, the explicit quote.
        /// </summary>
        [Fact]
        public void ClosingTheMenuAfterTheSwitchReloadsWhatsNewWithExplicitQuotes()
        {
            using (var phone = new Phone())
            {
                Assert.DoesNotContain("Quote 02", phone.Screen);
                phone.Do("menu");
                phone.Do("explicit");
                Assert.Contains("- Quote 01 | " + Phone.ThisWeek + "\n- Quote 02 | " + Phone.ThisWeek, phone.Do("menu"));
            }
        }

        [Fact]
        public void ArtistDetailReloadsWithExplicitQuotes()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap Artist");
                phone.Do("tap Artist 01");
                phone.Do("menu");
                phone.Do("explicit");
                Assert.Contains("Quotes\n- Quote 01\n- Quote 02\n", phone.Do("menu"));
            }
        }

        /// <summary>
        /// With the switch off, page 2 is Quote 03 because 02 is left out; with it on, 02 takes
        /// page 2 and the count stays at 7, one page of seven. An empty server gives the all-loaded
        /// alert either way.
        /// </summary>
        [Fact]
        public void QuotesAskForExplicitOnesOnlyWithTheSwitchOn()
        {
            using (var phone = new Phone())
            {
                phone.Do("menu");
                phone.Do("tap QUOTES");
                Assert.Contains("Page 2 of 7\n\"Quote 03", phone.Do("swipe"));
                phone.Do("menu");
                phone.Do("explicit");
                Assert.Contains("Page 1 of 7\n\"Quote 01", phone.Do("menu"));
                Assert.Contains("Page 2 of 7\n\"Quote 02", phone.Do("swipe"));
            }
            using (var phone = new Phone(Phone.EmptyApi))
            {
                phone.Do("menu");
                Assert.Contains("ALERT Alert: All quotes have been loaded. [OK]", phone.Do("tap QUOTES"));
                phone.Do("menu");
                phone.Do("explicit");
                Assert.Contains("ALERT Alert: All quotes have been loaded. [OK]", phone.Do("menu"));
            }
        }
    }
}
