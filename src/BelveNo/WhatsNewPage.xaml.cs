/*
 * Builds a tabbed page of six listings (quotes, artists, albums, birthdays, releases,
 * anniversaries), each created with the same time-frame string. It adds a toolbar toggle between
 * week and month and a comments item. Clicking the toggle flips _timeFrame, relabels the button,
 * saves the selected tab's title and passes the new frame to every child page instead of
 * rebuilding the tabs. The constructor sets _timeFrame before AddTabs, and RefreshTabs depends on
 * the page fields that AddTabs assigns.
 */
using System;
using Microsoft.AppCenter.Analytics;
using BelveNo.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelveNo {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNewPage : TabbedPage {
        private NewQuotesPage quotesPage;
        private NewArtistsPage artistsPage;
        private NewAlbumsPage albumsPage;
        private BirthdaysPage birthdaysPage;
        private ReleasesPage releasesPage;
        private AnniversariesPage anniversariesPage;
        /// <summary>
        /// Only the lowercase form is compared with "week", so any other value is treated as the
        /// month frame by the label and the toggle.
        /// </summary>
        string _timeFrame = "Week";
        /// <summary>
        /// Holds the title of the tab that was showing when the frame last changed;
        /// TimeFrame_Clicked writes it.
        /// </summary>
        string savedTabName = "";
        /// <summary>
        /// Kept as a field so TimeFrame_Clicked can relabel the same toolbar button later.
        /// </summary>
        ToolbarItem timeFrame = new ToolbarItem();

        public WhatsNewPage(string timeframe = "Week") {
            InitializeComponent();
            _timeFrame = timeframe;

            // Records this page's name in the app-wide properties dictionary.
            Application.Current.Properties["currentPage"] = "WhatsNewPage";

            if(Device.RuntimePlatform == Device.UWP){
                this.BarTextColor = (Color)Application.Current.Resources["White"];
            }

            AddTabs();

            if (Device.RuntimePlatform == Device.UWP) {
                timeFrame.Order = ToolbarItemOrder.Secondary;
            }
            else {
                timeFrame.Order = ToolbarItemOrder.Primary;
            }

            timeFrame.Command = new Command(TimeFrame_Clicked);
            timeFrame.Priority = 0;
            // The label names the frame a click will switch to, so the week view shows "View
            // Month".
            timeFrame.Text = _timeFrame.ToLower() == "week" ? "View Month" : "View Week";
            timeFrame.AutomationId = "WhatsNewTimeFrame";
            ToolbarItems.Add(timeFrame);

            ToolbarItem issue = new ToolbarItem();
            issue.Order = ToolbarItemOrder.Secondary;
            issue.Command = new Command(Issue_Clicked);
            issue.Priority = 1;
            issue.Text = "Comments";
            issue.AutomationId = "WhatsNewIssue";
            ToolbarItems.Add(issue);
        }

        /// <summary>
        /// The titles set here are the strings that savedTabName is compared against in lowercase,
        /// so renaming a tab means changing its matching case too.
        /// </summary>
        private void AddTabs() {
            quotesPage = new NewQuotesPage(_timeFrame);
            quotesPage.Title = "Quote";

            artistsPage = new NewArtistsPage(_timeFrame);
            artistsPage.Title = "Artist";

            albumsPage = new NewAlbumsPage(_timeFrame);
            albumsPage.Title = "Album";

            birthdaysPage = new BirthdaysPage(_timeFrame);
            birthdaysPage.Title = "B-day";

            releasesPage = new ReleasesPage(_timeFrame);
            releasesPage.Title = "Release";

            anniversariesPage = new AnniversariesPage(_timeFrame);
            anniversariesPage.Title = "Anniv.";

            Children.Add(quotesPage);
            Children.Add(artistsPage);
            Children.Add(albumsPage);
            Children.Add(birthdaysPage);
            Children.Add(releasesPage);
            Children.Add(anniversariesPage);

            if (!string.IsNullOrEmpty(savedTabName)) {
                switch (savedTabName.ToLower()) {
                    case "quote":
                        this.CurrentPage = quotesPage;
                        break;
                    case "artist":
                        this.CurrentPage = artistsPage;
                        break;
                    case "album":
                        this.CurrentPage = albumsPage;
                        break;
                    case "b-day":
                        this.CurrentPage = birthdaysPage;
                        break;
                    case "release":
                        this.CurrentPage = releasesPage;
                        break;
                    case "anniv.":
                        this.CurrentPage = anniversariesPage;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Passes the current frame to each existing child's RefreshPage and leaves the Children
        /// collection unchanged, so the selected tab is not replaced.
        /// </summary>
        private void RefreshTabs() {
            quotesPage.RefreshPage(_timeFrame);
            artistsPage.RefreshPage(_timeFrame);
            albumsPage.RefreshPage(_timeFrame);
            birthdaysPage.RefreshPage(_timeFrame);
            releasesPage.RefreshPage(_timeFrame);
            anniversariesPage.RefreshPage(_timeFrame);
        }
        private void TimeFrame_Clicked() {
            Analytics.TrackEvent("Time frame changed");

            if (_timeFrame.ToLower() == "week") {
                _timeFrame = "Month";
                timeFrame.Text = "View Week";
            }
            else {
                _timeFrame = "Week";
                timeFrame.Text = "View Month";
            }

            // CurrentPage is the selected child, so its Title is one of the six tab titles set in
            // AddTabs.
            savedTabName = CurrentPage.Title;

            RefreshTabs();
        }
        /// <summary>
        /// Logs an analytics event, then asks the platform to open a mailto URI in the device's
        /// mail handler.
        /// </summary>
        private void Issue_Clicked() {
            Analytics.TrackEvent("Whats new issue opened");

            Device.OpenUri(new Uri(@"mailto:support@lyricsapp.example"));
        }
    }
}
