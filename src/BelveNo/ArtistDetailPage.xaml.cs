/*
 * Shows one artist's details. The constructor puts up a spinner and starts GetArtist without
 * waiting for it. GetArtist fetches the artist, then its albums, then its quotes from
 * RhymeDataService, copies them into the view model, and calls BuildUI. BuildUI builds the whole
 * page in code, adds the Share and Comments toolbar items, and swaps the spinner for a scroll
 * view. Tapping an album or quote pushes its detail page. Size changes turn the header between
 * vertical and horizontal, but only after the loaded flag shows the header exists.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using BelveNo.Models;
using BelveNo.Services;
using Plugin.Share.Abstractions;
using Plugin.Share;
using Microsoft.AppCenter.Analytics;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtistDetailPage : ContentPage
    {
        RhymeDataService _rhymeDataService;
        private ListView albumListView;
        private ListView quoteListView;

        /// <summary>
        /// Holds the result of the lookup by id, not the constructor argument. It stays null if the
        /// fetch fails.
        /// </summary>
        private Artist artist;

        /// <summary>
        /// Filled entirely in GetArtist. BuildUI, the share action and the comments action all read
        /// from it rather than from the model.
        /// </summary>
        private ArtistViewModel _artistVM;

        /// <summary>
        /// Created in the constructor but shown only at the end of BuildUI, when it replaces the
        /// spinner layout as the page content.
        /// </summary>
        private ScrollView scroller;
        private ActivityIndicator loader;

        private StackLayout stackHeader;

        /// <summary>
        /// Becomes true only after stackHeader is built. Until then the size handler must do
        /// nothing, because stackHeader is null.
        /// </summary>
        private bool loaded = false;

        public ArtistDetailPage(Artist artist)
        {
            _rhymeDataService = new RhymeDataService();
            _artistVM = new ArtistViewModel();
            Title = "ARTIST";

            InitializeComponent();

            // Subscribed before any content exists. Size events that fire during loading are
            // ignored through the loaded flag.
            SizeChanged += ArtistDetailPageSizeChanged;

            Analytics.TrackEvent("Artist opened : " + artist.ArtistId);

            // Records which page and which artist are showing in the shared application properties
            // seeded by App.
            Application.Current.Properties["currentPage"] = "ArtistDetailPage";

            Application.Current.Properties["currentPageId"] = artist.ArtistId;

            scroller = new ScrollView();

            scroller.Padding = 0;

            loader = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["White"],
                IsEnabled = true,
                IsRunning = true,
                IsVisible = true
            };

            StackLayout stack = new StackLayout();
            stack.Children.Add(loader);

            Content = stack;

            // Runs as async void, so the constructor returns while data is still loading. An
            // exception thrown while fetching is not caught here.
            GetArtist(artist.ArtistId);
        }

        /// <summary>
        /// The three service calls run one after another: the artist first, whose id then keys the
        /// album and quote requests. BuildUI runs only once all three have finished.
        /// </summary>
        private async void GetArtist(int artistId)
        {
            artist = await _rhymeDataService.GetArtistById(artistId);

            if (artist != null)
            {
                _artistVM.ArtistId = artist.ArtistId;
                _artistVM.Name = artist.Name;
                _artistVM.Image = artist.Image;
                _artistVM.ImageCopyright = artist.ImageCopyright;
                _artistVM.RealName = artist.RealName;
                _artistVM.Location = artist.Location;
                _artistVM.Biography = artist.Biography;
                _artistVM.BirthDate = artist.BirthDate;
                _artistVM.Albums = await _rhymeDataService.GetAlbumsByArtistId(artist.ArtistId);
                _artistVM.Quotes = await _rhymeDataService.GetQuotesByArtistId(artist.ArtistId);

                BuildUI();
            }
            else
            {
                // On failure the spinner stops turning but stays in the layout. No content or
                // toolbar items are ever added.
                loader.IsRunning = false;
                await DisplayAlert("Error", "Artist could not be loaded. Please check your internet connection.", "OK");
            }
        }

        private void BuildUI()
        {
            // Any exception during the build lands in the catch below and shows the same
            // connection alert. Examples are a null Name reaching ToUpper, a null Quotes list, or
            // the explicitLyrics property missing or not a bool.
            try
            {
                Analytics.TrackEvent("Get artist for artist");

                Label artistName = new Label
                {
                    Text = _artistVM.Name.ToUpper(),
                    Style = (Style)Application.Current.Resources["Header1LabelStyle"],
                    BackgroundColor = (Color)Application.Current.Resources["DarkGrey"],
                    AutomationId = "ArtistLblName"
                };

                Label artistRealName = new Label
                {
                    Text = "REAL NAME : " + _artistVM.RealName,
                    TextColor = (Color)Application.Current.Resources["textColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    AutomationId = "ArtistLblRealName"
                };

                Label artistLocation = new Label
                {
                    Text = "ORIGIN : " + _artistVM.Location,
                    TextColor = (Color)Application.Current.Resources["textColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    AutomationId = "ArtistLblOrigin"
                };

                Label artistBio = new Label
                {
                    Text = _artistVM.Biography,
                    TextColor = (Color)Application.Current.Resources["textColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    AutomationId = "ArtistLblBio"
                };

                // In a custom format the "/" is the current culture's date separator. For example,
                // 3 July 1990 shows as 07/03/1990 under a culture whose separator is "/".
                Label artistBirthDate = new Label
                {
                    Text = "DATE OF BIRTH : " + _artistVM.BirthDate.ToString("MM/dd/yyyy"),
                    TextColor = (Color)Application.Current.Resources["textColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    AutomationId = "ArtistLblDOB"
                };

                albumListView = new ListView { ItemsSource = _artistVM.Albums, AutomationId = "ArtistLVAlbums" };
                albumListView.SeparatorVisibility = SeparatorVisibility.Default;
                albumListView.SeparatorColor = (Color)Application.Current.Resources["textColor"];
                albumListView.BackgroundColor = (Color)Application.Current.Resources["LightGrey"];

                // Uneven rows let each row size to its content rather than use one fixed height.
                albumListView.HasUnevenRows = true;

                DataTemplate albumCellTemplate = new DataTemplate(() =>
                {
                    Grid grid = new Grid();
                    grid.Padding = new Thickness(0, 5);

                    Label albumTitle = new Label { TextColor = (Color)Application.Current.Resources["textColor"] };
                    albumTitle.SetBinding(Label.TextProperty, "Title");

                    var textCell = new StackLayout
                    {
                        Children = {
                            albumTitle
                        }
                    };

                    grid.Children.Add(textCell, 0, 0);

                    return new ViewCell { View = grid };
                });

                albumListView.ItemTemplate = albumCellTemplate;

                albumListView.ItemSelected += AlbumListView_ItemSelected;

                DataTemplate quoteCellTemplate = new DataTemplate(() =>
                {
                    StackLayout stack = new StackLayout
                    {
                        Padding = new Thickness(15, 7.5, 0, 7.5)
                    };

                    Label quoteLine = new Label {TextColor = (Color)Application.Current.Resources["textColor"], LineBreakMode = LineBreakMode.WordWrap };
                    quoteLine.SetBinding(Label.TextProperty, "Text");

                    stack.Children.Add(quoteLine);

                    return new ViewCell { View = stack };
                });

                quoteListView = new ListView { ItemTemplate = quoteCellTemplate, AutomationId = "ArtistLVQuotes" };
                List<Quote> quotes;
                // The flag is seeded as false in App. When it is false, quotes marked Explicit are
                // removed. For example, 5 quotes of which 2 are explicit leave 3 rows. When it is
                // true, the full list is bound as it is.
                if ((bool)Application.Current.Properties["explicitLyrics"])
                {
                    quotes = _artistVM.Quotes;
                }
                else
                {
                    quotes = _artistVM.Quotes.Where(q => !q.Explicit).ToList();
                }
                quoteListView.ItemsSource = quotes;
                quoteListView.SeparatorVisibility = SeparatorVisibility.Default;
                quoteListView.SeparatorColor = (Color)Application.Current.Resources["textColor"];
                quoteListView.HasUnevenRows = true;

                // Each quote row is a label bound to the quote's Text, padded 10 units above and
                // below.
                DataTemplate quoteCellTemplate1 = new DataTemplate(() =>
                {
                    Label quoteLine = new Label { TextColor = (Color)Application.Current.Resources["textColor"] };
                    quoteLine.SetBinding(Label.TextProperty, "Text");

                    StackLayout textCell = new StackLayout
                    {
                        Padding = new Thickness(0, 10),
                        Children = {
                            quoteLine
                        }
                    };

                    return new ViewCell { View = textCell };
                });

                quoteListView.ItemTemplate = quoteCellTemplate1;

                quoteListView.ItemSelected += QuoteListView_ItemSelected;

                // The outer layout's orientation is set by the size handler. Its children (name,
                // real name, birth date, origin) stay in one inner vertical stack, so in landscape
                // they move as a block.
                stackHeader = new StackLayout
                {
                    BackgroundColor = (Color)Application.Current.Resources["DarkGrey"],
                    Padding = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        new StackLayout
                        {
                            BackgroundColor = (Color)Application.Current.Resources["DarkGrey"],
                            Children = {
                                artistName,
                                artistRealName,
                                artistBirthDate,
                                artistLocation
                            }
                        }
                    }
                };

                StackLayout albumStack = new StackLayout
                {
                    BackgroundColor = (Color)Application.Current.Resources["LightGrey"],
                    Padding = new Thickness(10, 0),
                    Children = {
                        new Label { Text = "Albums", Style = (Style)Application.Current.Resources["Header2LabelStyle"] },
                        albumListView
                    }
                };

                StackLayout quoteStack = new StackLayout
                {
                    Padding = new Thickness(10, 0),
                    Children = {
                        new Label { Text = "Quotes", Style = (Style)Application.Current.Resources["Header2LabelStyle"] },
                        quoteListView
                    }
                };


                // Build the page.
                StackLayout stack = new StackLayout
                {
                    IsVisible = false,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        stackHeader,
                        artistBio,
                        albumStack,
                        quoteStack
                    }
                };

                // The assembled stack was created hidden, so nothing half-built shows until the
                // spinner is removed at the end of this method.
                scroller.Content = stack;

                Content = scroller;

                ToolbarItem share = new ToolbarItem();

                // On UWP a Secondary item goes to the overflow menu. On other platforms Share sits
                // directly on the toolbar.
                if (Device.RuntimePlatform == Device.UWP)
                {
                    share.Order = ToolbarItemOrder.Secondary;
                }
                else
                {
                    share.Order = ToolbarItemOrder.Primary;
                }
                
                share.Command = new Command(Share_Clicked);
                share.Priority = 0;
                share.Text = "Share";
                share.AutomationId = "ArtistShare";

                ToolbarItems.Add(share);

                ToolbarItem issue = new ToolbarItem();

                issue.Order = ToolbarItemOrder.Secondary;

                issue.Command = new Command(Issue_Clicked);
                issue.Priority = 0;
                issue.Text = "Comments";
                issue.AutomationId = "ArtistIssue";

                ToolbarItems.Add(issue);

                // This must be set before the manual size call below, or that call would do
                // nothing.
                loaded = true;

                // Applies the header orientation for the current size right away. The page may
                // already be laid out, in which case no further SizeChanged would arrive to set
                // it.
                ArtistDetailPageSizeChanged(new Object(), new EventArgs());

                loader.IsEnabled = false;
                loader.IsRunning = false;
                loader.IsVisible = false;
                stack.IsVisible = true;
            }
            catch (Exception)
            {
                loader.IsRunning = false;
                // Not awaited, because BuildUI is synchronous. The alert is shown and the method
                // returns.
                DisplayAlert("Error", "Artist could not be loaded. Please check your internet connection.", "OK");
            }
        }

        private void Share_Clicked()
        {
            Analytics.TrackEvent("Artist share opened : " + _artistVM.ArtistId);

            // Returns without sharing on platforms where the share plugin reports no support. The
            // analytics event above is still recorded.
            if (!CrossShare.IsSupported)
                return;

            IShare shareInstance = CrossShare.Current;
            ShareMessage message = new ShareMessage();
            message.Title = "Artist sent from Rhyme 4 Rhyme";
            message.Text = _artistVM.Name;
            // Spaces become underscores before escaping, so "Big Name" yields the path segment
            // "Big_Name". Any remaining reserved characters are percent-encoded.
            message.Url = @"http://www.lyrics-site.example/Artists/" + Uri.EscapeDataString(_artistVM.Name.Replace(" ", "_"));

            ShareOptions options = new ShareOptions();
            options.ChooserTitle = "Share Quote";
            // Removes the iOS mail activity from the share sheet.
            options.ExcludedUIActivityTypes = new ShareUIActivityType[] { ShareUIActivityType.Mail };

            shareInstance.Share(message, options);
        }

        private void Issue_Clicked()
        {
            Analytics.TrackEvent("Artist issue opened : " + _artistVM.ArtistId);

            // Hands a mailto URI to the platform, which opens the default mail client.
            Device.OpenUri(new System.Uri("mailto:support@lyrics-site.example"));
        }

        async void AlbumListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Album;
            // The null check is needed because clearing SelectedItem after navigation fires
            // ItemSelected again with a null item.
            if (item == null)
                return;

            var albumDetailPage = new AlbumDetailPage(item);
            albumDetailPage.Title = "ALBUM";

            // The selection is cleared only after the push, so returning to this page leaves no
            // row highlighted. The same album can then be tapped again.
            await Navigation.PushAsync(albumDetailPage);

            // Manually deselect item.
            albumListView.SelectedItem = null;
        }

        async void QuoteListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Quote;
            if (item == null)
                return;

            // The quote detail page is opened with false as its second argument.
            var quoteDetailPage = new QuoteDetailPage(item, false);
            quoteDetailPage.Title = "QUOTE";

            await Navigation.PushAsync(quoteDetailPage);

            // Manually deselect item.
            quoteListView.SelectedItem = null;
        }

        void ArtistDetailPageSizeChanged(Object Sender, EventArgs e)
        {
            if (loaded)
            {
                // Taller than wide stacks the header vertically. A square or landscape page lines
                // it up horizontally. For example, 400×700 gives vertical and 700×400 gives
                // horizontal.
                if (Height > Width)
                {
                    stackHeader.Orientation = StackOrientation.Vertical;
                }
                else
                {
                    stackHeader.Orientation = StackOrientation.Horizontal;
                }
            }
        }
    }
}
