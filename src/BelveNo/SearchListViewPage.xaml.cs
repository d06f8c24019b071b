/*
 * Runs a search for a term and lists every result that is not a track, then opens an album, artist
 * or quote detail page when a row is tapped. The constructor logs the term, sets the header, adds
 * a Comments toolbar item and starts the search. Search fills the list and a status label once the
 * service responds. Handle_ItemTapped fetches the full record by id before pushing the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using BelveNo.Models;
using BelveNo.Services;
using Microsoft.AppCenter.Analytics;
using System.Resources;
using Plugin.Share;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchListViewPage : ContentPage
    {
        /// <summary>
        /// Shared by Search and Handle_ItemTapped, so a single service instance serves the whole
        /// page.
        /// </summary>
        RhymeDataService _rhymeDataService = new RhymeDataService();
        private string _term;
		public ObservableCollection<string> Items { get; set; }

		public SearchListViewPage(string term = "")
        {
            InitializeComponent();

            Analytics.TrackEvent("Search for : " + term);

            LblHeader.Text = "Search Results : " + term;
            _term = term;

            ToolbarItems.Add(new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(Issue_Clicked),
                Priority = 2,
                Text = "Comments",
                AutomationId = "SearchIssue",
            });

            // Search is not awaited, so the constructor returns and the page can show before the
            // results arrive.
            Search(term);
        }

        private async void Search(string term)
        {
            List<SearchResult> items = new List<SearchResult>();

            // The "explicitLyrics" application property must already hold a bool, or the cast
            // throws.
            items = await _rhymeDataService.Search(term.Trim(), (bool)Application.Current.Properties["explicitLyrics"]);

            // Tracks are left out of both the count and the list: five results with two tracks
            // show three rows and "3 result(s) found."
            int itemsCount = items.Where(r => r.ResultType != "track").ToList().Count;

            if (itemsCount > 0)
            {
                SearchResultListView.ItemsSource = items.Where(r => r.ResultType != "track");
                lblNoResults.Text = itemsCount + " result(s) found.";
            }
            else
            {
                // When nothing matches, the message depends on the explicit-lyrics setting.
                if ((bool)Application.Current.Properties["explicitLyrics"] == false)
                {
                    lblNoResults.Text = "No results found. There may be quotes available with explicit lyrics. You currently have explicit lyrics turn off.";
                }
                else
                {
                    lblNoResults.Text = "No results found.";
                }
            }
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            SearchResult searchResult = (SearchResult)e.Item;

            // Any other result type opens no page, but the selection is still cleared afterwards
            // so the same row can be tapped again.
            switch (searchResult.ResultType)
            {
                case "album":
                    await Navigation.PushAsync(new AlbumDetailPage(await _rhymeDataService.GetAlbumById(searchResult.Id)));
                    break;
                case "artist":
                    await Navigation.PushAsync(new ArtistDetailPage(await _rhymeDataService.GetArtistById(searchResult.Id)));
                    break;
                case "quote":
                    await Navigation.PushAsync(new QuoteDetailPage(await _rhymeDataService.GetQuoteById(searchResult.Id), false));
                    break;
            }

            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Logs the current term, then hands a mailto URI to the device, which opens a mail app.
        /// </summary>
        void Issue_Clicked()
        {
            Analytics.TrackEvent("Search issue opened : " + _term);

            Device.OpenUri(new Uri("mailto:support@lyricquotes.example"));
        }
    }
}
