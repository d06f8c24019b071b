/*
 * Checks the first two screens the app prints, a splash with a warning and version followed by
 * What's New, and the order of the menu entries.
 */
using Xunit;

namespace BelveNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashThenWhatsNewWithTheMenu()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("WARNING", phone.Splash);
                Assert.Contains("version 2.1", phone.Splash);
                Assert.StartsWith("== WHAT'S NEW ==", phone.Screen);
                Assert.Contains("- WHAT'S NEW\n- QUOTES\n- ARTISTS\n- ALBUMS\n- ABOUT\n- HELP\n", phone.Do("menu"));
            }
        }
    }
}
