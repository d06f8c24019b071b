/*
 * Lists artists whose birthdays fall in the current week or month, fetched through
 * RhymeDataService for date ranges from DatesAndTimes. The constructor and RefreshPage both call
 * GetArtists, which shows the loader, fills the list, rebuilds its template and handlers, and
 * shows a message when the list is empty. Selecting a row pushes an ArtistDetailPage, with the
 * itemSelected flag blocking a second push while one is pending.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveNo.Services;
using Plugin.LocalNotifications;
using BelveNo.Models;
using BelveNo.Utilities;
using System.Collections.Generic;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BirthdaysPage : ContentPage
    {
        readonly RhymeDataService rhymeDataService = new RhymeDataService();
        /// <summary>
        /// True only while a push started from a list selection is being awaited, so selection
        /// events in that window are ignored.
        /// </summary>
        bool itemSelected;

        /// <summary>
        /// GetArtists is async void and is not awaited, so the button is added to mainStack while
        /// the birthday query may still be running.
        /// </summary>
        public BirthdaysPage(string timeFrame)
        {
            InitializeComponent();
            GetArtists(timeFrame);

            var artistsButton = new Button
            {
                Text = "ALL ARTISTS",
                Command = new Command(Artists_Clicked),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)Application.Current.Resources["DarkGrey"],
                BorderRadius = 0,
                BorderWidth = 1,
                TextColor = (Color)Application.Current.Resources["DarkGrey"],
                BackgroundColor = (Color)Application.Current.Resources["White"]
            };

            mainStack.Children.Add(artistsButton);
        }

        public void RefreshPage(string timeFrame = "Week")
        {
            GetArtists(timeFrame);
        }

        async void GetArtists(string timeFrame)
        { 
            loader.IsEnabled = true;
            loader.IsVisible = true;
            loader.IsRunning = true;

           
            List<Artist> artists;
                
            // The comparison ignores case, and only "week" picks the week range; any other string,
            // even an unexpected one, gets the month range.
            if (timeFrame.ToLower() == "week") {
                artists = await rhymeDataService.Birthdays(DatesAndTimes.WeekStart(), DatesAndTimes.WeekEnd());
            } else {
                artists = await rhymeDataService.Birthdays(DatesAndTimes.MonthStart(), DatesAndTimes.MonthEnd());
            }

            // The header keeps the caller's casing, so "Week" gives "Birthdays This Week", while
            // the empty message below lowercases it to "No birthdays this week.".
            lblAddedHeader.Text = "Birthdays This " + timeFrame;
            BirthdaysListView.VerticalOptions = LayoutOptions.FillAndExpand;
            BirthdaysListView.ItemsSource = artists;
            BirthdaysListView.SeparatorVisibility = SeparatorVisibility.None;
            BirthdaysListView.HasUnevenRows = true;

            var artistTemplate = new DataTemplate(() =>
            {
                var grid = new Grid();

                if (Device.RuntimePlatform != Device.iOS) {
                    grid.Padding = new Thickness(0, 7);
                }

                Label name = new Label
                {
                    TextColor = (Color)Application.Current.Resources["Orange"]
                };
                name.SetBinding(Label.TextProperty, "Name");
                 
                Label dateBirth = new Label
                {
                    TextColor = (Color)Application.Current.Resources["White"]
                };
                // The month has no leading zero, the day is padded to two digits, and the year has
                // four digits.
                dateBirth.SetBinding(Label.TextProperty, new Binding("BirthDate", stringFormat: "{0:M/dd/yyyy}"));

                var stackLayout = new StackLayout
                {
                    Children = { name, dateBirth}
                };
                                    

                grid.Children.Add(stackLayout, 0, 0);

                return new ViewCell
                {
                    View = grid
                };
            });

            BirthdaysListView.ItemTemplate = artistTemplate;
            // GetArtists runs again on every refresh, so removing the handler first keeps exactly
            // one subscription; otherwise one tap would push one page per refresh.
            BirthdaysListView.ItemSelected -= ListView_ItemSelected;
            BirthdaysListView.ItemSelected += ListView_ItemSelected;

            if (artists.Count == 0) {

                lblNoResults.Text = "No birthdays this " + timeFrame.ToLower() + ".";
                lblNoResults.IsVisible = true;
            } else {
                
                lblNoResults.IsVisible = false;
            }
            
            // The loader is hidden only after the awaited query returns and the list is filled.
            loader.IsEnabled = false;
            loader.IsVisible = false;
            loader.IsRunning = false;
        }

        async void Artist_Clicked(Artist item)
        {
            ArtistDetailPage artistDetailPage = new ArtistDetailPage(item)
            {
                Title = "ARTIST"
            };

            await Navigation.PushAsync(artistDetailPage);
        }

        async void Artists_Clicked()
        {
            ArtistListViewPage artistsListViewPage = new ArtistListViewPage
            {
                Title = "ARTISTS"

            };
            await Navigation.PushAsync(artistsListViewPage);
        }

        /// <summary>
        /// This also fires when SelectedItem is reset to null below, and the null check ignores
        /// that event.
        /// </summary>
        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!itemSelected)
            {
                Artist selectedArtist = e.SelectedItem as Artist;

                if (selectedArtist == null)
                {
                    return;
                }
                itemSelected = true;
                await Navigation.PushAsync(new ArtistDetailPage(selectedArtist));
                itemSelected = false;
                // Clearing the selection lets the same artist be selected again after returning.
                BirthdaysListView.SelectedItem = null;
            }           
        }
    }
}
