/*
 * Lists the albums added during the current week or month, with a button below that opens the full
 * album list. The constructor and RefreshPage both call GetAlbums, which shows the loader and
 * awaits the data service for the chosen date range. It then rebuilds the list's template,
 * selection handler and empty-results label, and hides the loader. Selecting an album pushes its
 * detail page, and the itemSelected flag makes selections during that push do nothing.
 */
using BelveNo.Models;
using BelveNo.Services;
using BelveNo.Utilities;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAlbumsPage : ContentPage
    {
        private RhymeDataService rhymeDataService = new RhymeDataService();
        private bool itemSelected; // prevents multiple taps on the same item

        public NewAlbumsPage(string timeFrame)
        {
            InitializeComponent();

            // GetAlbums is async void, so the constructor does not wait for the albums and adds
            // the button straight away.
            GetAlbums(timeFrame);

            var btnAllAlbums = new Button
            {
                Text = "ALL ALBUMS",
                Command = new Command(Albums_Clicked),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)Application.Current.Resources["DarkGrey"],
                BorderRadius = 0,
                BorderWidth = 1,
                TextColor = (Color)Application.Current.Resources["DarkGrey"],
                BackgroundColor = (Color)Application.Current.Resources["White"],
            };

            mainStack.Children.Add(btnAllAlbums);
        }

        /// <summary>
        /// Any value other than "week" in any letter case, "Month" included, loads the month range.
        /// </summary>
        public void RefreshPage(string timeFrame = "Week")
        {
            GetAlbums(timeFrame);
        }

        private async void GetAlbums(string timeFrame)
        {
            loader.IsEnabled = true;
            loader.IsVisible = true;
            loader.IsRunning = true;

            List<Album> albums;

            // ToLower makes the match case-insensitive, so "Week" and "WEEK" both select the week
            // range.
            if (timeFrame.ToLower() == "week")
                albums = await rhymeDataService.NewAlbums(DatesAndTimes.WeekStart(), DatesAndTimes.WeekEnd());
            else
                albums = await rhymeDataService.NewAlbums(DatesAndTimes.MonthStart(), DatesAndTimes.MonthEnd());

            // The header keeps timeFrame as passed, so "Week" gives "Albums Added This Week".
            lblAddedHeader.Text = "Albums Added This " + timeFrame;

            AlbumsListView.VerticalOptions = LayoutOptions.FillAndExpand;
            AlbumsListView.ItemsSource = albums;
            AlbumsListView.SeparatorVisibility = SeparatorVisibility.None;
            AlbumsListView.HasUnevenRows = true;

            var dt = new DataTemplate(() => {

                var topGrid = new Grid();

                if (Device.RuntimePlatform != Device.iOS)
                    topGrid.Padding = new Thickness(0, 7);

                var l = new Label
                {
                    TextColor = (Color)Application.Current.Resources["Orange"]
                };
                l.SetBinding(Label.TextProperty, "Title");

                var l2 = new Label
                {
                    TextColor = (Color)Application.Current.Resources["White"]
                };
                // The format leaves the month unpadded and pads the day, so month 3, day 5 shows
                // as 3/05 followed by the four-digit year.
                l2.SetBinding(Label.TextProperty, new Binding("DateCreated", stringFormat: "{0:M/dd/yyyy}"));

                var stackbytitle = new StackLayout
                {
                    Children = {
                        l,
                        l2
                    }
                };

                topGrid.Children.Add(stackbytitle, 0, 0);

                return new ViewCell { View = topGrid };
            });

            AlbumsListView.ItemTemplate = dt;

            // GetAlbums runs again on every RefreshPage call, so removing the handler before
            // adding it keeps exactly one subscription. Without this, each refresh would add a
            // handler and one tap would push several pages.
            AlbumsListView.ItemSelected -= ListView_ItemSelected;
            AlbumsListView.ItemSelected += ListView_ItemSelected;

            if (albums.Count == 0)
            {
                // This message lowercases the time frame, so "Week" gives "No albums added this
                // week.".
                lblNoResults.Text = "No albums added this " + timeFrame.ToLower() + ".";
                lblNoResults.IsVisible = true;
            }
            else
                lblNoResults.IsVisible = false;

            loader.IsEnabled = false;
            loader.IsVisible = false;
            loader.IsRunning = false;
        }

        private async void Album_Clicked(Album item)
        {
            var page = new AlbumDetailPage(item);
            page.Title = "ALBUM";

            await Navigation.PushAsync(page);
        }

        private async void Albums_Clicked()
        {
            var page = new AlbumListViewPage();
            page.Title = "ALBUMS";

            await Navigation.PushAsync(page);
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!itemSelected)
            {
                var item = e.SelectedItem as Album;
                if (item == null) return;

                // The flag is set before awaiting navigation, so selections raised while the push
                // is in progress fall through the outer check.
                itemSelected = true;

                await Navigation.PushAsync(new AlbumDetailPage(item));

                itemSelected = false;

                // Clearing the selection lets the same album be tapped again. It also raises
                // ItemSelected with a null item, which the null check above returns from.
                AlbumsListView.SelectedItem = null;
            }
        }
    }
}
