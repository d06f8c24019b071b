/*
 * Runs a master-detail shell in which each menu tap replaces the detail pane with a fresh
 * navigation page, styled from the app's shared color resources, or opens a mail link. Opening the
 * menu pane stores the current "explicitLyrics" app property. If the pane closes with that value
 * changed, ReloadPage rebuilds the page named by the "currentPage" property so it reflects the new
 * setting. DisplaySearchResults swaps in a search page for a given term.
 */
using System;

using BelveNo.Models;
using BelveNo.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Used only by ReloadPage, to fetch an artist again by its stored id.
        /// </summary>
        private RhymeDataService _rhymeDataService = new RhymeDataService();
        /// <summary>
        /// Holds the "explicitLyrics" value seen when the menu last opened; OnPresentedChanged
        /// compares against it when the menu closes.
        /// </summary>
        private bool savedExplicitValue = true;
        public MainPage()
        {
            InitializeComponent();

            // Every menu tap goes through ListView_ItemSelected from here on.
            MasterPage.menuListView.ItemSelected += ListView_ItemSelected;
            // The first detail is the weekly What's New page; unlike the menu path, no title is
            // set on it.
            Detail = new NavigationPage(new WhatsNewPage("Week"))
            {
                BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                BarTextColor = (Color)Application.Current.Resources["textColor"]
            };
            this.IsPresentedChanged += OnPresentedChanged;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainPageMenuItem;
            if (item == null)
                return;

            // Titles are matched in lowercase, so "About" and "ABOUT" both hit the first case; any
            // title not listed falls to default.
            switch (item.Title.ToLower())
            {
                case "about":
                    var aboutUsPage = new AboutUsPage();
                    aboutUsPage.Title = item.Title;
                    Detail = new NavigationPage(aboutUsPage)
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                case "artists":
                    var artistsListPage = new ArtistListViewPage();
                    artistsListPage.Title = item.Title;
                    Detail = new NavigationPage(artistsListPage)
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                case "albums":
                    var albumsListPage = new AlbumListViewPage();
                    albumsListPage.Title = item.Title;
                    Detail = new NavigationPage(albumsListPage)
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;

                case "help":
                    var instructionPage = new InstructionPage();
                    // The title is always "Help", whatever the menu item's text.
                    instructionPage.Title = ("Help");
                    Detail = new NavigationPage(instructionPage)
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                case "what's new":
                    var whatsNewPage = new WhatsNewPage("Week");
                    whatsNewPage.Title = "What's New";
                    Detail = new NavigationPage(whatsNewPage)
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                case "contact":
                    // The detail pane is left unchanged here; only the mail link is opened.
                    Device.OpenUri(new Uri("mailto:support@lyricsapp.example"));
                    break;
                // Any other title, such as a quote category, opens the carousel with the item's
                // title.
                default:                   
                    var quotesCarouselPage = new QuotesCarouselPage();
                    quotesCarouselPage.Title = item.Title;
                    Detail = new NavigationPage(quotesCarouselPage)
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
            }

            // Closing the pane also raises IsPresentedChanged, so OnPresentedChanged runs its
            // closing branch.
            IsPresented = false;

            // ItemSelected fires only when the selection changes, so clearing it lets the same
            // item be tapped again; the null selection re-enters this handler and stops at the
            // null check.
            MasterPage.menuListView.SelectedItem = null;
        }

        /// <summary>
        /// Opening the pane stores the setting and closing compares it. For example, the pane opens
        /// with true stored, the user sets false, and closing sees false != true and reloads.
        /// "explicitLyrics" must be present as a bool, or the lookup or cast throws.
        /// </summary>
        void OnPresentedChanged(object sender, EventArgs e)
        {
            if(!IsPresented)
            {
                var explicitValue = (bool)Application.Current.Properties["explicitLyrics"];
                if (savedExplicitValue != explicitValue)
                {
                    ReloadPage();
                }
            }
            else
            {
                var explicitValue = (bool)Application.Current.Properties["explicitLyrics"];
                savedExplicitValue = explicitValue;
            }
           
        }

        void DisplaySearchResults(string term)
        {
            var searchPage = new SearchListViewPage(term);
            searchPage.Title = ("Search");
            Detail = new NavigationPage(searchPage)
            {
                BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                BarTextColor = (Color)Application.Current.Resources["textColor"]
            };
        }

        /// <summary>
        /// Only the page names listed here are rebuilt; for any other "currentPage" value the
        /// detail pane stays as it is.
        /// </summary>
        async void ReloadPage()
        {
            var currentPage = Application.Current.Properties["currentPage"].ToString();

            switch (currentPage)
            {
                case "ArtistDetailPage":
                    // "currentPageId" must hold an int, and the artist is awaited before the pane
                    // is replaced.
                    var artist = await _rhymeDataService.GetArtistById((int)Application.Current.Properties["currentPageId"]);
                    Detail = new NavigationPage(new ArtistDetailPage(artist))
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                // A quote detail is not rebuilt itself; the carousel replaces it.
                case "QuoteDetailPage":
                    Detail = new NavigationPage(new QuotesCarouselPage())
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                case "QuotesCarouselPage":
                    Detail = new NavigationPage(new QuotesCarouselPage())
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                case "WhatsNewPage":
                    Detail = new NavigationPage(new WhatsNewPage("Week"))
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
                        BarTextColor = (Color)Application.Current.Resources["textColor"]
                    };
                    break;
                default:
                    break;
            }
        }
    }
}
