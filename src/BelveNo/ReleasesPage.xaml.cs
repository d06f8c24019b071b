/*
 * Lists the albums releasing in the current week or month and opens an album's detail page when a
 * row is tapped. The constructor starts loading the list and then adds a button that opens the
 * full album list page. RefreshPage reloads the list for a given time frame. GetAlbums shows the
 * spinner, waits for the data service, rebuilds the row template and selection handler, shows or
 * hides the no-results label, and then hides the spinner.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveNo.Services;
using System.Collections.Generic;
using BelveNo.Models;
using BelveNo.Utilities;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleasesPage : ContentPage
    {
        RhymeDataService rhymeDataService = new RhymeDataService();
        /// <summary>
        /// Set while an album page is being pushed, so ListView_ItemSelected ignores further
        /// selections until that push completes.
        /// </summary>
        bool itemSelected;

        public ReleasesPage(string timeFrame)
        {
            InitializeComponent();

            // GetAlbums is async void, so the constructor does not wait for it, and the button
            // below is added before the albums arrive.
            GetAlbums(timeFrame);

            mainStack.Children.Add(new Button
            {
                Text = "ALL ALBUMS",
                Command = new Command(Albums_Clicked),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)Application.Current.Resources["DarkGrey"],
                BorderRadius = 0,
                BorderWidth = 1,
                TextColor = (Color)Application.Current.Resources["DarkGrey"],
                BackgroundColor = (Color)Application.Current.Resources["White"]
            });
        }

        /// <summary>
        /// Any value other than "week" in any letter case, such as "Month", loads the month range
        /// in GetAlbums.
        /// </summary>
        public void RefreshPage(string timeFrame = "Week")
        {
            GetAlbums(timeFrame);
        }

        async void GetAlbums(string timeFrame)
        {
            loader.IsEnabled = true;
            loader.IsVisible = true;
            loader.IsRunning = true;

            List<Album> albumList;
            // Only the range choice ignores case. The header uses timeFrame as given, so "Month"
            // shows "New Releases This Month".
            if (timeFrame.ToLower() == "week")
            {
                albumList = await rhymeDataService.AlbumsReleasing(DatesAndTimes.WeekStart(), DatesAndTimes.WeekEnd());
            }
            else
            {
                albumList = await rhymeDataService.AlbumsReleasing(DatesAndTimes.MonthStart(), DatesAndTimes.MonthEnd());
            }

            lblAddedHeader.Text = "New Releases This " + timeFrame;
            AlbumsListView.VerticalOptions = LayoutOptions.FillAndExpand;
            AlbumsListView.ItemsSource = albumList;
            AlbumsListView.SeparatorVisibility = SeparatorVisibility.None;
            AlbumsListView.HasUnevenRows = true;

            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                var grid = new Grid();
                // Each row gets 7 units of vertical padding on every platform except iOS.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    grid.Padding = new Thickness(0, 7);
                }

                var lblName = new Label
                {
                    TextColor = (Color)Application.Current.Resources["Orange"]
                };
                lblName.SetBinding(Label.TextProperty, "Title");

                var lblReleaseDate = new Label
                {
                    TextColor = (Color)Application.Current.Resources["White"]
                };
                // The format shows the month without padding, the day as two digits and the year
                // as four digits.
                lblReleaseDate.SetBinding(Label.TextProperty, new Binding("ReleaseDate", stringFormat: "{0:M/dd/yyyy}"));

                var content = new StackLayout
                {
                    Children =
                    {
                        lblName,
                        lblReleaseDate
                    }
                };
                grid.Children.Add(content, 0, 0);

                return new ViewCell
                {
                    View = grid
                };
            });
            AlbumsListView.ItemTemplate = dataTemplate;
            // Removing the handler before adding it keeps exactly one subscription across repeated
            // refreshes. Without this, each RefreshPage call would add another handler, and one
            // tap would push one page per handler.
            AlbumsListView.ItemSelected -= ListView_ItemSelected;
            AlbumsListView.ItemSelected += ListView_ItemSelected;

            if (albumList.Count == 0)
            {
                lblNoResults.Text = "No new releases this " + timeFrame.ToLower() + ".";
                lblNoResults.IsVisible = true;
            }
            else
            {
                lblNoResults.IsVisible = false;
            }

            loader.IsEnabled = false;
            loader.IsVisible = false;
            loader.IsRunning = false;
        }

        /// <summary>
        /// Pushes a detail page for the given album with the title "ALBUM".
        /// </summary>
        async void Album_Clicked(Album item)
        {
            AlbumDetailPage albumDetailPage = new AlbumDetailPage(item)
            {
                Title = "ALBUM"
            };

            await Navigation.PushAsync(albumDetailPage);
        }

        async void Albums_Clicked()
        {
            AlbumListViewPage albumsPage = new AlbumListViewPage
            {
                Title = "ALBUMS"
            };

            await Navigation.PushAsync(albumsPage);
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!itemSelected)
            {
                var item = e.SelectedItem as Album;
                if (item == null)
                    return;

                itemSelected = true;

                var albumDetailPage = new AlbumDetailPage(item);
                await Navigation.PushAsync(albumDetailPage);

                itemSelected = false;
                // Clearing the selection lets the same row be tapped again after returning from
                // the detail page.
                AlbumsListView.SelectedItem = null;
            }
        }
    }
}
