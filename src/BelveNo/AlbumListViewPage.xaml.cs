/*
 * Shows a paged list of albums from a data service, with a header filled once from a randomly
 * picked album. The constructor wires a scroll handler and starts the first LoadAlbums call. Each
 * non-empty page is appended to albums, then BuildHeader fills the header on its first successful
 * run and always ends by calling UpdateList to rebind the list. The loading, moreAlbums and
 * pageCnt fields are shared between the scroll handler and LoadAlbums, so a page is requested only
 * while no load is running and no short page has arrived yet.
 */
using BelveNo.Models;
using BelveNo.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using System.Collections.ObjectModel;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlbumListViewPage : ContentPage
    {
        /// <summary>
        /// Set while a page request is pending. The ItemAppearing handler checks it so scrolling
        /// does not start a second request before the first returns.
        /// </summary>
        private bool loading;
        private bool headerBuilt;
        /// <summary>
        /// Blocks a second navigation while a detail page is being pushed from a row selection.
        /// </summary>
        private bool itemSelected;
        public ObservableCollection<string> Items { get; set; }
        RhymeDataService _rhymeDataService = new RhymeDataService();

        private List<Album> albums = new List<Album>();
        /// <summary>
        /// Next page number to request. It starts at 1 and advances only after a page returns at
        /// least one album.
        /// </summary>
        private int pageCnt = 1;
        /// <summary>
        /// Page size sent to the service. A page shorter than this marks the end of the data.
        /// </summary>
        private int pageResult = 30;
        /// <summary>
        /// Cleared once an empty or short page arrives, which stops the scroll handler from
        /// requesting more.
        /// </summary>
        private Boolean moreAlbums = true;

        public AlbumListViewPage ()
        {
            BackgroundColor = (Color)Application.Current.Resources["Grey"];
            Padding = 20;
            InitializeComponent ();
            AlbumsListView.ItemAppearing += (sender, e) =>
            {
                if (!loading)
                {
                    if (moreAlbums)
                    {
                        // Prefetches when the third-from-last album scrolls into view. For
                        // example, with 30 albums loaded, showing index 27 requests page 2. A list
                        // with fewer than three albums does not trigger a load here.
                        if (albums.Count >= 3 && e.Item == albums[albums.Count - 3])
                        {
                            LoadAlbums(pageCnt, pageResult);
                        }
                    }
                }
            };
            
            // LoadAlbums is async void, so the constructor returns before the first page arrives.
            LoadAlbums(pageCnt, pageResult);
            Analytics.TrackEvent("Albums opened");
            Application.Current.Properties["currentPage"] = "";
            Application.Current.Properties["currentPageId"] = 0;
            
            

            ToolbarItem reportIssue = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(Issue_Clicked),
                Priority = 2,
                Text = "Comments",
                AutomationId = "AlbumListIssue"
            };
            ToolbarItems.Add(reportIssue);
        } 

        private async void LoadAlbums(int pageNum, int pageResult)
        {
            loading = true;
            List<Album> newAlbums = new List<Album>();
            newAlbums = await _rhymeDataService.GetAlbums(pageNum, pageResult);

            if(newAlbums != null)
            {
                Analytics.TrackEvent(albums.Count + " artists found");
                // An empty page and a page shorter than pageResult both end paging. With a page
                // size of 30, a page of 12 shows the alert and clears moreAlbums, and those 12 are
                // still appended by the next block.
                if (newAlbums.Count() == 0)
                {
                    loading = false;
                    await DisplayAlert("Alert", "All albums have been loaded.", "OK");
                    moreAlbums = false;
                }
                else if (newAlbums.Count() < pageResult)
                {
                    loading = false;
                    await DisplayAlert("Alert", "All albums have been loaded.", "OK");
                    moreAlbums = false;
                }
                // Only non-empty pages are appended and advance pageCnt, so an empty final page
                // leaves the page number unchanged.
                if (newAlbums.Count() > 0)
                {
                    loading = false;
                    // Concat builds a new list instance. UpdateList therefore has to reassign
                    // ItemsSource, because a List does not notify the view of changes.
                    albums = albums.Concat(newAlbums).ToList();
                    BuildHeader();
                    pageCnt = pageCnt + 1;
                }
            }
            else
            {
                // A null result from the service shows the alert and leaves paging state as it
                // was, so later scrolling can retry the same page.
                loading = false;
                await DisplayAlert("Alert", "No albums found", "OK");
                loading = false;
            }
            
        }

        private void BuildHeader()
        {
            if (!headerBuilt)
            {
                if(albums.Count > 0)
                {
                    // Prefers albums with a non-empty image and falls back to the whole list if
                    // none have one.
                    List<Album> albumsWithImage = albums.FindAll(delegate (Album a) { return (a.Image != null && a.Image != ""); });
                    if (albumsWithImage.Count == 0)
                        albumsWithImage = albums;
                    Analytics.TrackEvent(albums.Count + " albums returned");
                    Random r = new Random();
                    // Next(n) returns a value from 0 to n-1. Count is above zero here, so the
                    // index is always valid.
                    int rInt = r.Next(albumsWithImage.Count);
                    var randomAlbum = albumsWithImage[rInt];
                    if (randomAlbum.ReleaseDate != null)
                    {
                        // If the cast throws, the exception is swallowed and the date label keeps
                        // its previous text.
                        try
                        {
                            System.DateTime time = (System.DateTime)randomAlbum.ReleaseDate;
                            AlbumReleaseDate.Text = time.ToString("M/dd/yyyy");
                        }
                        catch (Exception)
                        {

                        }

                    }

                    AlbumTitleButton.Text = randomAlbum.Title;
                    AlbumTitleButton.HorizontalOptions = LayoutOptions.Start;

                    TapGestureRecognizer albumTitleGesture = new TapGestureRecognizer();
                    // The lambda captures randomAlbum, so the tap opens the album that was picked
                    // when the header was built.
                    albumTitleGesture.Tapped += async (s, e) => await Navigation.PushAsync(new AlbumDetailPage(randomAlbum));
                    AlbumTitleButton.GestureRecognizers.Add(albumTitleGesture);

                    ArtistButton.Text = randomAlbum.Artist.Name;
                    ArtistButton.HorizontalOptions = LayoutOptions.Start;
                    TapGestureRecognizer artistGesture = new TapGestureRecognizer();
                    artistGesture.Tapped += async (s, e) =>  await Navigation.PushAsync(new ArtistDetailPage(randomAlbum.Artist));
                    ArtistButton.GestureRecognizers.Add(artistGesture);
                    headerBuilt = true;
                    // Subscribes to later size changes, then applies the layout once right away
                    // for the current size.
                    SizeChanged += AlbumListViewPageSizeChanged;
                    AlbumListViewPageSizeChanged(new object(), new EventArgs {});
                }
                else
                {
                    DisplayAlert("Error", "No albums found. Please check your internet connection.", "OK");
                    Analytics.TrackEvent("No albums found");
                }
                
            }
            
            // Runs on every call, including after the header exists, so each newly loaded page is
            // rebound to the list.
            UpdateList();
            
        }

        private void UpdateList()
        {
            AlbumsListView.ItemsSource = albums;
            AlbumsListView.HasUnevenRows = true;

            // The template binds Title and Artist.Name on each Album row.
            var labelTemp = new DataTemplate(() =>
            {
                Grid grid = new Grid { Padding = new Thickness(0, 10) };

                Label albumTitleLabel = new Label { TextColor = (Color)Application.Current.Resources["Orange"] };
                Label albumArtistLabel = new Label { TextColor = (Color)Application.Current.Resources["White"] };

                albumTitleLabel.SetBinding(Label.TextProperty, "Title");
                albumArtistLabel.SetBinding(Label.TextProperty, "Artist.Name");
                var stackt = new StackLayout
                {
                    Children = { albumTitleLabel, albumArtistLabel }
                };
                
                grid.Children.Add(stackt, 0,0);
                return new ViewCell
                {
                    View = grid
                };
            });

            AlbumsListView.ItemTemplate = labelTemp;

            AlbumsListView.ItemSelected += ListView_ItemSelected;
        }

        private void AlbumListViewPageSizeChanged(object sender, EventArgs e)
        {
            // When the page is taller than wide, the header sits above the list. Otherwise the
            // header and list sit side by side, with the list filling the remaining width.
            if (Height > Width)
            {
                stackMain.Orientation = StackOrientation.Vertical;
                stackHeader.Orientation = StackOrientation.Horizontal;
                stackHeader.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackHeader.Margin = 0;
                stackHeaderInfo.Padding = new Thickness(10, 0, 0, 0);
            }
            else
            {
                stackMain.Orientation = StackOrientation.Horizontal;
                stackHeader.Orientation = StackOrientation.Vertical;
                stackHeader.HorizontalOptions = LayoutOptions.Start;
                stackHeader.Margin = new Thickness(0, 0, 15, 0);
                AlbumsListView.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackHeaderInfo.Padding = new Thickness(0);
            }
        }

        async private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            if (!itemSelected)
            {
                
                var thisAlbum = e.SelectedItem as Album;

                // Returns when the selection is cleared, which is what happens when the handler
                // sets SelectedItem to null below.
                if (thisAlbum == null) { return; }
                
                itemSelected = true;
                await Navigation.PushAsync(new AlbumDetailPage(thisAlbum));
                // Clears the highlight after returning from the detail page, so the same album can
                // be selected again.
                AlbumsListView.SelectedItem = null;
                itemSelected = false;
            }
          
        }

        private void Issue_Clicked()
        {
            Analytics.TrackEvent("Album List issue opened");
            // Opens the device's mail handler through a mailto URI.
            Device.OpenUri(new Uri("mailto:support@musicapp.example"));
        } 
    }
}
