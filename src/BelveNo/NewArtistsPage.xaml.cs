/*
 * Shows the artists created in the current week or month, loaded from the rhyme data service, plus
 * a button that opens the full artist list. The constructor and RefreshPage both call GetArtists,
 * which fetches the artists for the chosen range, rebuilds the list's item template and shows a
 * message when nothing was found. Selecting a row opens that artist's detail page, and a shared
 * flag blocks a second selection while that navigation is awaited.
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
	public partial class NewArtistsPage : ContentPage
	{
		readonly RhymeDataService rhymeDataService = new RhymeDataService();
		/// <summary>
		/// True only while ListView_ItemSelected is awaiting a detail page push.
		/// </summary>
		private bool itemSelected;

		public NewArtistsPage(string timeFrame)
		{
			InitializeComponent();

			GetArtists(timeFrame);

			// Appended as the last child of mainStack, after whatever the XAML already placed
			// there.
			var btnAllArtists = new Button
			{
				Text = "ALL ARTISTS",
				Command = new Command(Artists_Clicked),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BorderColor = (Color)Application.Current.Resources["DarkGrey"],
				BorderRadius = 0,
				BorderWidth = 1,
				TextColor = (Color)Application.Current.Resources["DarkGrey"],
				BackgroundColor = (Color)Application.Current.Resources["White"],
			};

			mainStack.Children.Add(btnAllArtists);
		}

		public void RefreshPage(string timeFrame = "Week")
		{
			GetArtists(timeFrame);
		}

		private async void GetArtists(string timeFrame)
		{
			loader.IsEnabled = true;
			loader.IsVisible = true;
			loader.IsRunning = true;

			List<Artist> newArtists;
			// Only "week", in any letter case, picks the week range; any other value, such as
			// "Month", uses the month range.
			if (timeFrame.ToLower() == "week")
			{
				newArtists = await rhymeDataService.NewArtists(DatesAndTimes.WeekStart(), DatesAndTimes.WeekEnd());
			}
			else
			{
				newArtists = await rhymeDataService.NewArtists(DatesAndTimes.MonthStart(), DatesAndTimes.MonthEnd());
			}

			// Uses timeFrame exactly as passed, so "Week" gives "Artists Added This Week".
			lblAddedHeader.Text = "Artists Added This " + timeFrame;

			ArtistsListView.VerticalOptions = LayoutOptions.FillAndExpand;
			ArtistsListView.ItemsSource = newArtists;
			ArtistsListView.SeparatorVisibility = SeparatorVisibility.None;
			ArtistsListView.HasUnevenRows = true;

			DataTemplate dataTemplate = new DataTemplate(() =>
			{
				Grid grid = new Grid();
				if (Device.RuntimePlatform != Device.iOS)
				{
					grid.Padding = new Thickness(0, 7);
				}

				Label nameLabel = new Label { TextColor = (Color)Application.Current.Resources["Orange"] };
				Label dateLabel = new Label { TextColor = (Color)Application.Current.Resources["White"] };

				nameLabel.SetBinding(Label.TextProperty, "Name");
				// Shows the month without padding, a two-digit day and a four-digit year.
				dateLabel.SetBinding(Label.TextProperty, new Binding("DateCreated", stringFormat: "{0:M/dd/yyyy}"));

				StackLayout nameDate = new StackLayout
				{
					Children = { nameLabel, dateLabel }
				};

				grid.Children.Add(nameDate, 0, 0);

				return new ViewCell
				{
					View = grid
				};
			});

			ArtistsListView.ItemTemplate = dataTemplate;

			// Removing before adding keeps a single handler attached when RefreshPage calls
			// GetArtists again, so one tap never pushes two pages.
			ArtistsListView.ItemSelected -= ListView_ItemSelected;
			ArtistsListView.ItemSelected += ListView_ItemSelected;

			if(newArtists.Count == 0)
			{
				lblNoResults.Text = "No artists added this " + timeFrame.ToLower() + ".";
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

		private async void Artist_Clicked(Artist item)
		{
			var artistDetails = new ArtistDetailPage(item)
			{
				Title = "ARTIST"
			};

			await Navigation.PushAsync(artistDetails);
		}

		private async void Artists_Clicked()
		{
			var artists = new ArtistListViewPage
			{
				Title = "ARTISTS"
			};

			await Navigation.PushAsync(artists);
		}

		private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Selections made during an awaited push are ignored, and the null selection raised by
			// the reset below returns at the null check.
			if (!itemSelected)
			{
				var artist = e.SelectedItem as Artist;
				if (artist == null)
				{
					return;
				}

				itemSelected = true;

				await Navigation.PushAsync(new ArtistDetailPage(artist));

				itemSelected = false;

				// Clearing the selection lets the same row be tapped again later.
				ArtistsListView.SelectedItem = null;
			}
		}
	}
}
