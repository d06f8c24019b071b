/*
 * Shows one album: the page displays a spinner, fetches the album by id, and then replaces the
 * spinner with a scrollable header holding the album title, artist and release date. The fetch
 * starts in the constructor before InitializeComponent, and SetContent runs only once the awaited
 * service call completes. Toolbar items share the album or open a mail link, and the artist label
 * or an extra menu item opens the artist page. Size changes switch the main stack between vertical
 * and horizontal, but only after the loaded flag is set, because stackMain does not exist before
 * then.
 */
using System;
using BelveNo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveNo.Services;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlbumDetailPage : ContentPage
    {
        #region global variables
        /// <summary>
        /// One service instance per page, used only by GetAlbum.
        /// </summary>
        RhymeDataService _rhymeDataService;
        /// <summary>
        /// Null until the fetch completes; Share_Clicked returns early and Issue_Clicked uses a
        /// null-conditional while it is null.
        /// </summary>
        Album _album;
        /// <summary>
        /// Created in SetContent; the resize handler reads it only once loaded is true.
        /// </summary>
        StackLayout stackMain;
        ActivityIndicator loader;
        /// <summary>
        /// Stays false until SetContent has built stackMain, so the resize handler leaves stackMain
        /// alone before then.
        /// </summary>
        bool loaded;
        #endregion

        /// <summary>
        /// Only the parameter's AlbumId is used; the field of the same name is later set to the
        /// fetched album.
        /// </summary>
        public AlbumDetailPage(Album _album)
        {
            this._rhymeDataService = new RhymeDataService();

            //analytics
            Analytics.TrackEvent("Album opened : " + _album.AlbumId);

            #region Set up loader
            // The spinner is the page's only content while the album loads.
            loader = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["White"],
                IsEnabled = true,
                IsRunning = true,
                IsVisible = true
            };

            StackLayout layout = new StackLayout
            {
                Children = { this.loader }
            };

            this.Content = layout;
            #endregion

            // Not awaited, so the constructor continues while the album is fetched.
            GetAlbum(_album.AlbumId);

            //set Title
            Title = "ALBUM";

            InitializeComponent();

            SizeChanged += AlbumDetailPageSizeChanged; //for tablet rotation

            //track current page for offline mode
            Application.Current.Properties["currentPage"] = "";
            // Resets the tracking keys to an empty page name and an id of 0.
            Application.Current.Properties["currentPageId"] = 0;

            #region toolbarItems
            ToolbarItem shareButton = new ToolbarItem();

            // On UWP, share goes to the overflow menu; on other platforms it is shown directly.
            if (Device.RuntimePlatform == Device.UWP)
            {
                shareButton.Order = ToolbarItemOrder.Secondary;
            }
            else
            {
                shareButton.Order = ToolbarItemOrder.Primary;
            }

            shareButton.Command = new Command(Share_Clicked);
            // Priorities 0, 1 and 2 order share, the artist item and comments.
            shareButton.Priority = 0;
            shareButton.Text = "Share";
            shareButton.AutomationId = "AlbumShare";

            ToolbarItems.Add(shareButton);

            ToolbarItem issueButton = new ToolbarItem();

            issueButton.Order = ToolbarItemOrder.Secondary;
            //Order necessary so that the issue comes after the share
            issueButton.Command = new Command(Issue_Clicked);
            issueButton.Priority = 2;
            issueButton.Text = "Comments";
            issueButton.AutomationId = "AlbumIssue";

            ToolbarItems.Add(issueButton);


            #endregion

        }

        #region getAlbum

        /// <summary>
        /// Awaits the service, then builds the page from the stored album; SetContent runs on the
        /// continuation after the await.
        /// </summary>
        async void GetAlbum(int albumId)
        {
            this._album = await _rhymeDataService.GetAlbumById(albumId);

            SetContent();
        }
        #endregion

        #region SetContent
        /// <summary>
        /// Builds the whole view from _album; if anything throws while building, the spinner stops
        /// and an alert is shown instead.
        /// </summary>
        void SetContent()
        {
            try
            {
                #region Prep Content

                ScrollView _scrollView = new ScrollView();

                #region Prep infoStack

                #region lblName
                Label lblName = new Label
                {
                    Text = _album.Title.ToUpper(),
                    Style = (Style)Application.Current.Resources["Header1LabelStyle"],
                    AutomationId = "AlbumLblName"
                };
                #endregion

                #region lblArtist
                Label lblArtist = new Label
                {
                    Text = _album.Artist.Name,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = (Color)Application.Current.Resources["Orange"],
                    AutomationId = "AlbumLblArtist"
                };

                // Tapping the artist name pushes that artist's detail page.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    await Navigation.PushAsync(new ArtistDetailPage(_album.Artist));
                };
                lblArtist.GestureRecognizers.Add(tapGestureRecognizer);
                #endregion

                #region lblReleaseDate
                Label lblReleaseDate = new Label
                {

                };

                // ReleaseDate is nullable; when it is null, the label keeps no text and no style.
                // For 7 March 2004 the text is "Release Date : 03/07/2004", where '/' is the
                // current culture's date separator.
                if (this._album.ReleaseDate != null)
                {
                    try
                    {
                        DateTime releaseDate = this._album.ReleaseDate.Value;
                        lblReleaseDate.Text = "Release Date : " + releaseDate.ToString("MM/dd/yyyy");
                        lblReleaseDate.Style = (Style)Application.Current.Resources["Header4LabelStyle"];
                    }
                    catch (Exception e)
                    {

                    }
                }
                lblReleaseDate.AutomationId = "AlbumLblDate";
                #endregion

                StackLayout infoStack = new StackLayout
                {
                    Children =
                     {
                        lblName,
                        lblArtist,
                        lblReleaseDate
                     },
                    BackgroundColor = (Color)Application.Current.Resources["DarkGrey"],
                    Padding = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                #endregion

                // Starts hidden and is revealed only after the spinner is stopped; its first child
                // is an empty dark grey stack, and the second holds the album info.
                stackMain = new StackLayout
                {
                    IsVisible = false,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Children =
                    {
                        new StackLayout{BackgroundColor = (Color)Application.Current.Resources["DarkGrey"] },
                        infoStack
                    },
                };

                #endregion

                _scrollView.Content = stackMain;
                // Replacing Content removes the spinner layout from view.
                this.Content = _scrollView;

                if (Device.RuntimePlatform != Device.iOS) //bug in xamarin, just display in the menu
                {
                    ToolbarItem artistButton = new ToolbarItem();

                    artistButton.Order = ToolbarItemOrder.Secondary;
                    artistButton.Command = new Command(Artist_Clicked);
                    artistButton.Priority = 1;
                    // For example, an artist named "Foo" gives "Explore - Foo".
                    artistButton.Text = "Explore - " + _album.Artist.Name;
                    artistButton.AutomationId = "AlbumMoreFromArtist";
                    ToolbarItems.Add(artistButton);
                }


                //For rotation
                this.loaded = true;
                // A manual call applies the correct orientation now that loaded is true, without
                // waiting for a resize.
                AlbumDetailPageSizeChanged(new object(), new EventArgs());

                #region stopLoadingIndicator
                // The spinner is shut off and the content shown only after the orientation has
                // been set.
                loader.IsEnabled = false;
                loader.IsVisible = false;
                loader.IsRunning = false;
                stackMain.IsVisible = true;
                #endregion
            }
            catch (Exception q)
            {
                // On failure only the spinner stops; the alert call is not awaited.
                loader.IsRunning = false;
                DisplayAlert("Error", "Album could not be loaded. Please check your internet connection.", "OK");
            }

        }

        #endregion

        #region functions
        void Share_Clicked()
        {
            if (_album == null)
                return;

            Analytics.TrackEvent("Album share opened : " + _album.AlbumId);

            // The share event is tracked even when sharing is unsupported, but then nothing is
            // shown.
            if (!CrossShare.IsSupported)
                return;

            // For the link, spaces become underscores before percent-escaping, so "Blue Train"
            // becomes "Blue_Train"; the mail activity is excluded from the share sheet.
            CrossShare.Current.Share(new ShareMessage
            {
                Title = "Album info sent from Rhyme 4 Rhyme",
                Text = this._album.Title + " by " + this._album.Artist.Name,
                Url = "http://www.brasanor.example/Albums/" + Uri.EscapeDataString(this._album.Artist.Name.Replace(" ", "_")) + "/" + Uri.EscapeDataString(this._album.Title.Replace(" ", "_"))
            }, new ShareOptions
            {
                ChooserTitle = "Share Quote",
                ExcludedUIActivityTypes = new[] { ShareUIActivityType.Mail }
            });
        }

        /// <summary>
        /// Opens the same artist page as tapping the artist label.
        /// </summary>
        async void Artist_Clicked()
        {
            await Navigation.PushAsync(new ArtistDetailPage(_album.Artist));
        }

        void Issue_Clicked()
        {
            // The null-conditional lets this run before the album loads, with an empty id in the
            // event name.
            Analytics.TrackEvent("Album issue opened : " + _album?.AlbumId);

            // Hands a mailto URI to the platform, which opens the default mail client.
            Device.OpenUri(new Uri("mailto:support@brasanor.example"));
        }
        #endregion

        #region rotationCode
        void AlbumDetailPageSizeChanged(object sender, EventArgs e)
        {
            if (loaded)
            {
                // Taller than wide gives a vertical stack; square or wider gives a horizontal one.
                if (Height > Width)
                {
                    stackMain.Orientation = StackOrientation.Vertical;
                }
                else
                {
                    stackMain.Orientation = StackOrientation.Horizontal;
                }
            }
        }
        #endregion
    }
}
