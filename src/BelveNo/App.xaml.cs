/*
 * Sets up the application. It seeds three shared values in the application properties that the
 * pages read and overwrite, and opens on the splash page. On start it starts App Center with push,
 * crash and analytics services, and turns each incoming push into a single local notification.
 */
using Newtonsoft.Json.Linq;
using Plugin.LocalNotifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Push;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BelveNo
{
    public partial class App : Application
    {
        /// <summary>
        /// Every key seeded here must exist before a page reads it. ArtistDetailPage casts
        /// "explicitLyrics" to bool, and that cast fails if the key was never set.
        /// </summary>
        public App()
        {
            InitializeComponent();

            Application.Current.Properties["explicitLyrics"] = false;

            Application.Current.Properties["currentPage"] = "";

            Application.Current.Properties["currentPageId"] = 0;

            MainPage = new SplashPage();
        }

        protected override void OnStart()
        {
            if (!AppCenter.Configured)
            {
                // The handler is attached only while App Center is still unconfigured, so a later
                // OnStart after Start has run does not add a second subscription.
                Push.PushNotificationReceived += (sender, e) =>
                {
                    // Cancelling id 1 before showing under id 1 keeps at most one push-driven
                    // notification on screen, with the newest replacing the previous one.
                    CrossLocalNotifications.Current.Cancel(1);
                    CrossLocalNotifications.Current.Show(e.Title, e.Message, 1);
                };
            }
            AppCenter.Start("uwp=<UWP_APP_SECRET>;" +
                   "ios=<IOS_APP_SECRET>;" +
                   "android=<ANDROID_APP_SECRET>",
                  typeof(Push), typeof(Crashes), typeof(Analytics));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
