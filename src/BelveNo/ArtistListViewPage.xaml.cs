/*
 * Shows an artist list that loads in pages as the user scrolls, above a header that features one
 * randomly picked artist. The constructor hooks scrolling to LoadArtists and then starts the first
 * load. LoadArtists fetches a page, appends it to the shared artists list, advances pageCnt and
 * calls BuildHeader. BuildHeader fills the header only once but rebinds the list every time. The
 * loading, moreArtists and pageCnt fields coordinate these calls, and size changes switch the
 * layout between portrait and landscape arrangements.
 */
using BelveNo.Models;
using BelveNo.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms.PlatformConfiguration;


namespace BelveNo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtistListViewPage : ContentPage
    {
        RhymeDataService rhymeDataService = new RhymeDataService();
        /// <summary>
        /// Guards against overlapping fetches: set before the service call and cleared on every
        /// outcome of LoadArtists.
        /// </summary>
        bool loading = false;
        List<Artist> artists = new List<Artist>();
        /// <summary>
        /// One-based page number sent to the service, advanced only after a non-empty page is
        /// appended; pageResult is the page size and also marks a short final page.
        /// </summary>
        int pageCnt = 1;
        int pageResult = 30;
        /// <summary>
        /// Lets BuildHeader fill the header and subscribe to SizeChanged only on its first
        /// successful run.
        /// </summary>
        bool headerBuilt = false;
        /// <summary>
        /// Cleared once a page comes back empty or short, which stops further scroll-triggered
        /// loads.
        /// </summary>
        bool moreArtists = true;

        public ArtistListViewPage()
        {
            BackgroundColor = (Color)App.Current.Resources["Grey"];
            Padding = 20;
            InitializeComponent();
            // load additional artists when user reaches near end of list
            ArtistsListView.ItemAppearing += (sender, e) => {
                if (!loading && moreArtists) {
                    // Fires at the third-from-last item, matched by reference: with 30 artists
                    // loaded, item index 27 appearing requests page 2.
                    if (e.Item == artists[artists.Count - 3])
                    {
                        LoadArtists(pageCnt, pageResult);
                    }
                }
            };

            // load initial batch of artists
            LoadArtists(pageCnt, pageResult);

            // analytic event record
            Analytics.TrackEvent("Artists opened");

            // save current page
            App.Current.Properties["currentPage"] = "";
            App.Current.Properties["currentPageId"] = 0;
            // The toolbar item runs Issue_Clicked through a Command; Priority 2 orders it among
            // the primary items.
            ToolbarItem reportIssue = new ToolbarItem();
            reportIssue.Order = ToolbarItemOrder.Primary;
            reportIssue.Command = new Command(Issue_Clicked);
            reportIssue.Priority = 2;
            reportIssue.Text = "Comments";
            reportIssue.AutomationId = "ArtistListIssue";
            ToolbarItems.Add(reportIssue);
        }

        async void LoadArtists(int pageNum, int pageResult)
        {
            // Set before the await so that ItemAppearing events during the fetch cannot start a
            // second request.
            loading = true;
            List<Artist> newArtists = new List<Artist>();
            // load artist list
            newArtists = await rhymeDataService.GetArtists(pageNum, pageResult);
            // A null result shows an alert and leaves pageCnt and moreArtists unchanged.
            if (newArtists != null)
            {
                Analytics.TrackEvent(artists.Count + " artists found");
                // no more artists
                if (newArtists.Count() == 0)
                {
                    loading = false;
                    await DisplayAlert("Alert", "All artists have been loaded", "OK");
                    moreArtists = false;
                }
                // no more artists
                else if (newArtists.Count() < pageResult)
                {
                    loading = false;
                    await DisplayAlert("Alert", "All artists have been loaded", "OK");
                    moreArtists = false;
                }
                // more artists
                if (newArtists.Count() > 0)
                {
                    loading = false;
                    // Concat builds a new list, so UpdateList hands the ListView a new reference
                    // on each page.
                    artists = artists.Concat(newArtists).ToList<Artist>();
                    // build header
                    BuildHeader();
                    pageCnt = pageCnt + 1;
                }
            }
            else { 
                loading = false;
                await DisplayAlert("Alert", "No artists found", "OK");
            }
        }

        void BuildHeader()
        {
            if (headerBuilt == false) {
                if (artists.Count > 0)
                {
                    // get artists with images
                    List<Artist> artistWithImage = artists.FindAll(delegate (Artist a)
                    {
                        // Treats both null and empty image values as having no image.
                        return a.Image != null && a.Image != "";
                    });
                    // Falls back to every artist so a header can still be chosen when none has an
                    // image.
                    if (artistWithImage.Count == 0)
                        artistWithImage = artists;

                    // get a random artist
                    Random rnd = new Random();
                    // Next(count) returns 0 to count-1, always a valid index here.
                    int randomNum = rnd.Next(artistWithImage.Count);
                    Artist randomArtist = artistWithImage[randomNum];

                    // load random artist info
                    if (randomArtist.RealName != "" && randomArtist.RealName != null)
                    {
                        ArtistRealName.Text = "Real Name : " + randomArtist.RealName;
                    }
                    if (randomArtist.BirthDate != null)
                    {
                        ArtistDOB.Text = "Birthday : " + randomArtist.BirthDate.ToString("M/dd/yyyy");
                    }
                    ArtistButton.Text = randomArtist.Name;
                    ArtistButton.HorizontalOptions = LayoutOptions.Start;
                    // create tap gesture
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // The lambda captures randomArtist, so a tap opens that same featured artist's
                    // detail page.
                    tapGestureRecognizer.Tapped += async (s, e) => {
                        // Handle the tap
                        await Navigation.PushAsync(new ArtistDetailPage(randomArtist));
                    };
                    // add gesture to label
                    ArtistButton.GestureRecognizers.Add(tapGestureRecognizer);

                    // set flag as true
                    headerBuilt = true;

                    // resize page
                    this.SizeChanged += ArtistListViewPageSizeChanged;
                    // Applies the layout for the current size right away rather than waiting for
                    // the first resize.
                    ArtistListViewPageSizeChanged(new Object(), new EventArgs());
                }
                else
                {
                    Analytics.TrackEvent("No artists found");
                    DisplayAlert("Error", "No artists found. Please check your internet connection.", "OK");
                }
            }
            // update list
            UpdateList();
        }

        void UpdateList()
        {
            ArtistsListView.ItemsSource = artists;
        }

        void ArtistListViewPageSizeChanged(object sender, EventArgs e)
        {
            // In portrait, the header sits above the list with its items in a row. In landscape,
            // it becomes a left-hand column with a 15-unit right margin.
            if (this.Height > this.Width)
            {
                stackMain.Orientation = StackOrientation.Vertical;
                stackHeader.Orientation = StackOrientation.Horizontal;
                stackHeader.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackHeader.Margin = 0;
                stackHeader.Spacing = 10;
            }
            else {
                stackMain.Orientation = StackOrientation.Horizontal;
                stackHeader.Orientation = StackOrientation.Vertical;
                stackHeader.HorizontalOptions = LayoutOptions.Start;
                stackHeader.Margin = new Thickness(0, 0, 15, 0);
                ArtistsListView.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackHeader.Spacing = 0;
            }
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Artist;
            // Null arrives when the selection is cleared, including the reset made after
            // navigating below.
            if (item == null)
            {
                return;
            }

            await Navigation.PushAsync(new ArtistDetailPage(item));
            // Clearing the selection lets the same artist be tapped again; the resulting null
            // event returns early above.
            ArtistsListView.SelectedItem = null;
        }

        void Issue_Clicked()
        {
            Analytics.TrackEvent("Artist List issue opened");
            // Opens the device's mail client with a mailto URI.
            Device.OpenUri(new Uri("mailto:support@lyricsapp.example"));
        }
    }
}
