using BelveNo.Models;
using BelveNo.Services;
using BelveNo.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnniversariesPage : ContentPage
    {
        RhymeDataService rhymeDataService = new RhymeDataService();
        bool itemSelected;

        /// <summary>
        /// GetAlbums is not awaited. The ALL ALBUMS button is appended while the load is still
        /// running.
        /// </summary>
        public AnniversariesPage(string timeFrame)
        {
            InitializeComponent();

            GetAlbums(timeFrame);

            var albumsAll = new Button
            {
                Text = "ALL ALBUMS",
                Command = new Command(Albums_Clicked),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)Application.Current.Resources["DarkGrey"],
                BorderRadius = 0,
                BorderWidth = 1,
                TextColor = (Color)Application.Current.Resources["DarkGrey"],
                BackgroundColor = (Color)Application.Current.Resources["White"]
            };
            mainStack.Children.Add(albumsAll);
        }

        /// <summary>
        /// The default is "Week"; any other value loads the month range.
        /// </summary>
        public void RefreshPage(string timeFrame = "Week")
        {
            GetAlbums(timeFrame);
        }

        private async void GetAlbums(string timeFrame)
        {
            //ActivityIndicator
            loader.IsEnabled = true;
            loader.IsVisible = true;
            loader.IsRunning = true;

            // The comparison ignores case. Any value other than "week" selects the month range.
            var anniversaries = timeFrame.ToLower() == "week" ? await rhymeDataService.AlbumAnniversaries(DatesAndTimes.WeekStart(), DatesAndTimes.WeekEnd()) : await rhymeDataService.AlbumAnniversaries(DatesAndTimes.MonthStart(), DatesAndTimes.MonthEnd());

            // The text uses timeFrame as passed, e.g. "Anniversaries This Week".
            lblAddedHeader.Text = "Anniversaries This " + timeFrame;
            AlbumsListView.VerticalOptions = LayoutOptions.FillAndExpand;
            AlbumsListView.ItemsSource = anniversaries;
            AlbumsListView.SeparatorVisibility = SeparatorVisibility.None;
            AlbumsListView.HasUnevenRows = true;

            //Create Item Template
            var itemTemplate = new DataTemplate(() =>
            {
                //create the base layout
                var mainGrid = new Grid();

                //build the grid based on whether i'm on iOS or Android
                if (Device.RuntimePlatform != Device.iOS)
                {
                    mainGrid.Padding = new Thickness(0, 7);
                }

                //create the title and content labels
                var album = new Label
                {
                    TextColor = (Color)Application.Current.Resources["Orange"]
                };
                var releaseDate = new Label
                {
                    TextColor = (Color)Application.Current.Resources["White"]
                };

                //use data binding to tell the text label where to pull the title and content from
                album.SetBinding(Label.TextProperty, "Title");

                // Dates show as M/dd/yyyy, e.g. 3/07/1994.
                releaseDate.SetBinding(Label.TextProperty, new Binding("ReleaseDate", stringFormat: "{0:M/dd/yyyy}"));

                //add the labels to a stack, and add the stack to the first column of the main grid
                var stack = new StackLayout();
                stack.Children.Add(album);
                stack.Children.Add(releaseDate);
                mainGrid.Children.Add(stack, 0, 0);

                //bind the cell's view to the base grid
                var cell = new ViewCell();
                cell.View = mainGrid;
                return cell;
            });
            //tell the list what it should use as the template
            AlbumsListView.ItemTemplate = itemTemplate;

            //event handler for when a user selects a list item
            AlbumsListView.ItemSelected -= ListView_ItemSelected;
            AlbumsListView.ItemSelected += ListView_ItemSelected;

            if (anniversaries.Count == 0)
            {
                // The timeframe is lower-cased here, e.g. "No anniversaries added this month."
                lblNoResults.Text = "No anniversaries added this " + timeFrame.ToLower() + ".";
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

        private async void Album_Clicked(Album item)
        {
            var albumDetailsPage = new AlbumDetailPage(item) { Title = "ALBUM" };
            await Navigation.PushAsync(albumDetailsPage);
        }

        private async void Albums_Clicked()
        {
            var albumListViewPage = new AlbumListViewPage { Title = "ALBUMS" };
            await Navigation.PushAsync(albumListViewPage);
        }

        /// <summary>
        /// The flag stops a second push while one is pending. Clearing SelectedItem afterwards
        /// raises a null selection, which returns early at the check.
        /// </summary>
        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            //as long as they haven't selected an item...
            if (itemSelected == false)
            {
                //retrieve the album clicked
                var albumClicked = e.SelectedItem as Album;
                if (albumClicked == null)
                {
                    return;
                }

                //stop user from selecting more than one item
                itemSelected = true;

                //push to detail page
                await Navigation.PushAsync(new AlbumDetailPage(albumClicked));

                //reset the function for ListView_ItemSelected
                itemSelected = false;

                //reset the selected item variable
                AlbumsListView.SelectedItem = null;
            }
        }
    }
}
