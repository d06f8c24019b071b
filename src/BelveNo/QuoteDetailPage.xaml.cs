/*
 * Shows one quote in detail. The constructor records analytics and the current page, then starts
 * LoadQuote, which fetches the full quote from the data service without being awaited. After the
 * fetch, LoadQuote rebuilds any missing Artist and Track objects from flat fields on the quote.
 * UpdateToolbar then builds the labels, text sections and toolbar items, sets loaded and runs the
 * size handler once. The size handler does nothing until loaded is true; after that it switches
 * between a stacked portrait layout and a side-by-side landscape layout, and every tap and toolbar
 * handler reads the shared _quote field.
 */
using System;
using Plugin.Share;
using Plugin.Share.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelveNo.Models;
using BelveNo.Services;
using Microsoft.AppCenter.Analytics;

namespace BelveNo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuoteDetailPage : ContentPage
	{
		RhymeDataService rhymeDataService = new RhymeDataService();

		/// <summary>
		/// Set only near the end of a successful UpdateToolbar; it keeps QuoteDetailPageSizeChanged
		/// from sizing the layout before content exists.
		/// </summary>
		private bool loaded;
		/// <summary>
		/// Holds the fetched quote, not the constructor argument, so handlers that read it depend
		/// on LoadQuote having assigned it.
		/// </summary>
		private Quote _quote;

		/// <summary>
		/// Taken from the main page's size when the page object is created; the size handler
		/// refreshes both values once loaded is true.
		/// </summary>
		double screenWidth = Application.Current.MainPage.Width;
		double screenHeight = Application.Current.MainPage.Height;

		public QuoteDetailPage(Quote quote, bool displayControls = false)
		{
			InitializeComponent();

			// Hooked before loading so later resizes reach the handler; calls that arrive before
			// the content is built return at once.
			SizeChanged += QuoteDetailPageSizeChanged;

			Title = "Quote";

			Analytics.TrackEvent("Quote opened : " + quote.QuoteId);

			// Writes the page name and quote id into the shared application Properties dictionary
			// under "currentPage" and "currentPageId".
			Application.Current.Properties["currentPage"] = "QuoteDetailPage";
			Application.Current.Properties["currentPageId"] = quote.QuoteId;
			// LoadQuote is async void, so the constructor returns before the quote arrives and the
			// content appears later.
			LoadQuote(quote);

			if (Device.RuntimePlatform == Device.iOS)
				stackMain.Padding = new Thickness(0, 20, 0, 0);
		}

		async void LoadQuote(Quote quote)
		{
			try
			{
				// Only the QuoteId of the passed quote is used; the service result replaces
				// everything else.
				_quote = await rhymeDataService.GetQuoteById(quote.QuoteId);

				// Builds a minimal Artist from ArtistId and ArtistName so that UpdateToolbar and
				// the handlers can dereference _quote.Artist.
				if (_quote.Artist == null)
				{
					_quote.Artist = new Artist
					{
						ArtistId = _quote.ArtistId,
						Name = _quote.ArtistName
					};
				}

				// Builds Track, its Album and the album's Artist from flat id and name fields, so
				// paths such as _quote.Track.Album.Artist.Name are non-null after this block.
				if (_quote.Track == null)
				{
					_quote.Track = new Track
					{
						TrackId = _quote.TrackId,
						Title = _quote.TrackName,
						Album = new Album
						{
							AlbumId = _quote.AlbumId,
							Title = _quote.AlbumName,
							Artist = new Artist
							{
								ArtistId = _quote.AlbumArtistId,
								Name = _quote.AlbumArtistName
							}
						}
					};
				}

				UpdateToolbar();
			}
			catch(Exception)
			{
				// A failed fetch or fill stops the spinner and shows an alert; the content stacks
				// are made visible only by UpdateToolbar.
				loader.IsRunning = false;
				await DisplayAlert("Error", "Quote could not be loaded. Please check your internet connection.", "OK");
			}
		}

		/// <summary>
		/// Each call appends new children to stackQuote and new items to ToolbarItems rather than
		/// replacing existing ones.
		/// </summary>
		void UpdateToolbar()
		{
			try
			{
				ArtistButton.Text = " - " + _quote.Artist.Name;
				ArtistButton.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
				ArtistButton.TextColor = (Color)App.Current.Resources["Orange"];
				ArtistButton.HorizontalOptions = LayoutOptions.Start;
				ArtistButton.AutomationId = "QuoteLblArtistName";

				// The tap recognizer is attached to the existing ArtistButton and opens the quote
				// artist's page.
				TapGestureRecognizer ArtistTouch = new TapGestureRecognizer();
				ArtistTouch.Tapped += async (s, e) =>
				{
					await Navigation.PushAsync(new ArtistDetailPage(_quote.Artist));
				};
				ArtistButton.GestureRecognizers.Add(ArtistTouch);

				// The album and album-artist labels each get their own recognizer, which opens the
				// album page or the album artist's page.
				var lblAlbum = new Label
				{
					Text = "ALBUM : " + _quote.Track.Album.Title,
					TextColor = (Color)App.Current.Resources["Orange"],
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(0, 5),
					AutomationId = "QuoteLblAlbumName"
				};
				TapGestureRecognizer lblAlbumTouch = new TapGestureRecognizer();
				lblAlbumTouch.Tapped += async (s, e) =>
				{
					await Navigation.PushAsync(new AlbumDetailPage(_quote.Track.Album));
				};
				lblAlbum.GestureRecognizers.Add(lblAlbumTouch);

				var lblAlbumArtist = new Label
				{
					Text = "ARTIST : " + _quote.Track.Album.Artist.Name,
					TextColor = (Color)App.Current.Resources["Orange"],
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(0, 5),
					AutomationId = "QuoteLblAlbumArtistName"
				};
				TapGestureRecognizer lblAlbumArtistTouch = new TapGestureRecognizer();
				lblAlbumArtistTouch.Tapped += async (s, e) =>
				{
					await Navigation.PushAsync(new ArtistDetailPage(_quote.Track.Album.Artist));
				};
				lblAlbumArtist.GestureRecognizers.Add(lblAlbumArtistTouch);

				// Wraps the formatted text in double quotes after FixTextFormat turns br tags into
				// line breaks.
				QuoteText.Text = "\"" + FixTextFormat(_quote.FormattedText) + "\"";
				QuoteText.TextColor = (Color)App.Current.Resources["textColor"];
				QuoteText.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

				QuoteText.AutomationId = "QuoteLblQuote";

				var stackHeaderVerse = new StackLayout
				{
					BackgroundColor = (Color)App.Current.Resources["DarkGrey"],
					Padding = new Thickness(10, 10, 10, 20)
				};

				// The header block is added first, so album, album artist and track sit above the
				// optional timestamp, rhyme scheme and rhymed words, each of which is added only
				// when non-empty.
				stackQuote.Children.Add(stackHeaderVerse);
				stackHeaderVerse.Children.Add(lblAlbum);
				stackHeaderVerse.Children.Add(lblAlbumArtist);
				stackHeaderVerse.Children.Add(new Label
				{
					Text = "TRACK : " + _quote.Track.Title,
					TextColor = (Color)App.Current.Resources["White"],
					Margin = new Thickness(0, 5),
					AutomationId = "QuoteLblTrack"
				});

				if (!String.IsNullOrEmpty(_quote.Timestamp))
				{
					var lblTimestamp = new Label();
					lblTimestamp.Text = "QUOTE TIMESTAMP : " + _quote.Timestamp;
					lblTimestamp.TextColor = (Color)App.Current.Resources["White"];
					lblTimestamp.HorizontalOptions = LayoutOptions.Start;

					stackQuote.Children.Add(lblTimestamp);
				}

				if (!String.IsNullOrEmpty(_quote.RhymeScheme))
				{
					var lblRhymeScheme = new Label();
					lblRhymeScheme.Text = "RHYME SCHEME \r\n" + FixTextFormat(_quote.RhymeScheme);
					lblRhymeScheme.TextColor = (Color)App.Current.Resources["White"];
					lblRhymeScheme.HorizontalOptions = LayoutOptions.Start;
					stackQuote.Children.Add(lblRhymeScheme);
				}

				if (!String.IsNullOrEmpty(_quote.RhymedWords))
				{
					var lblRhymedWords = new Label();
					lblRhymedWords.Text = FixTextFormat(_quote.RhymedWords);
					lblRhymedWords.TextColor = (Color)App.Current.Resources["White"];
					lblRhymedWords.HorizontalOptions = LayoutOptions.Start;
					stackQuote.Children.Add(lblRhymedWords);
				}

				var lblWriteup = new Label();
				lblWriteup.TextColor = (Color)App.Current.Resources["White"];
				lblWriteup.HorizontalOptions = LayoutOptions.Start;

				var stackVerse = new StackLayout
				{
					Padding = 10,
					BackgroundColor = (Color)App.Current.Resources["DarkGrey"]
				};
				// The writeup label is placed in its block before its text is chosen; an empty
				// explanation gets a line break and space instead of empty text.
				stackVerse.Children.Add(lblWriteup);

				stackQuote.Children.Add(stackVerse);

				if (!String.IsNullOrEmpty(_quote.Explanation))
				{
					lblWriteup.Text = FixTextFormat(_quote.Explanation);
				}
				else
				{
					lblWriteup.Text = "\r\n ";
				}

				var tbiShare = new ToolbarItem();
				// On UWP, Share and Buy go to the secondary menu; on other platforms they are
				// primary items.
				if (Device.RuntimePlatform == Device.UWP)
				{
					tbiShare.Order = ToolbarItemOrder.Secondary;
				}
				else
				{
					tbiShare.Order = ToolbarItemOrder.Primary;
				}
				tbiShare.Command = new Command(Share_Clicked);
				tbiShare.Priority = 0;
				tbiShare.Text = "Share";
				tbiShare.AutomationId = "QuoteShare";
				ToolbarItems.Add(tbiShare);

				var tbiLyricIssue = new ToolbarItem();
				tbiLyricIssue.Order = ToolbarItemOrder.Secondary;
				tbiLyricIssue.Command = new Command(Issue_Clicked);
				// The Priority values 0 to 5 set the order of items within the toolbar.
				tbiLyricIssue.Priority = 4;
				tbiLyricIssue.Text = "Comments";
				tbiLyricIssue.AutomationId = "QuoteIssue";
				ToolbarItems.Add(tbiLyricIssue);

				// Buy appears when either the track or the album has a sales link; Buy_Clicked
				// prefers the track's link.
				if (!String.IsNullOrEmpty(_quote.Track.SalesHtml) || !String.IsNullOrEmpty(_quote.Track.Album.SalesHtml))
				{
					var tbiLyricBuy = new ToolbarItem();
					if (Device.RuntimePlatform == Device.UWP)
					{
						tbiLyricBuy.Order = ToolbarItemOrder.Secondary;
					}
					else
					{
						tbiLyricBuy.Order = ToolbarItemOrder.Primary;
					}
					tbiLyricBuy.Command = new Command(Buy_Clicked);
					tbiLyricBuy.Priority = 5;
					tbiLyricBuy.Text = "Buy";
					tbiLyricBuy.AutomationId = "QuoteBuy";
					ToolbarItems.Add(tbiLyricBuy);
				}

				// iOS gets no explore items, but the tappable labels lead to the same pages on
				// every platform.
				if (Device.RuntimePlatform != Device.iOS)
				{
					var tbiArtist = new ToolbarItem();
					tbiArtist.Order = ToolbarItemOrder.Secondary;
					tbiArtist.Command = new Command(Artist_Clicked);
					tbiArtist.Priority = 1;
					tbiArtist.Text = "Explore - " + _quote.Artist.Name;
					tbiArtist.AutomationId = "QuoteMoreFromArtist";
					ToolbarItems.Add(tbiArtist);

					// Adds a second artist entry only when the ids differ: a track by artist 7 on
					// an album by artist 12 gets both entries, while equal ids give one.
					if (_quote.Track.Album.Artist.ArtistId != _quote.ArtistId)
					{
						var tbiAlbumArtist = new ToolbarItem();
						tbiAlbumArtist.Order = ToolbarItemOrder.Secondary;
						tbiAlbumArtist.Command = new Command(AlbumArtist_Clicked);
						tbiAlbumArtist.Priority = 2;
						tbiAlbumArtist.Text = "Explore - " + _quote.Track.Album.Artist.Name;
						tbiAlbumArtist.AutomationId = "QuoteMoreFromAlbumArtist";
						ToolbarItems.Add(tbiAlbumArtist);
					}

					var tbiAlbum = new ToolbarItem();
					tbiAlbum.Order = ToolbarItemOrder.Secondary;
					tbiAlbum.Command = new Command(Album_Clicked);
					tbiAlbum.Priority = 3;
					tbiAlbum.Text = "Explore - " + _quote.Track.Album.Title;
					tbiAlbum.AutomationId = "QuoteMoreFromAlbum";
					ToolbarItems.Add(tbiAlbum);
				}
				// loaded must be true before the manual call, or the handler would return without
				// sizing anything; the handler ignores the placeholder sender and args.
				loaded = true;

				QuoteDetailPageSizeChanged(new object(), new EventArgs());

				loader.IsEnabled = false;
				loader.IsVisible = false;
				loader.IsRunning = false;
				stackQuote.IsVisible = true;
				stackHeader.IsVisible = true;
			}
			catch (Exception)
			{ }
		}

		void Share_Clicked()
		{
			Analytics.TrackEvent("Quote share opened : " + _quote.QuoteId);

			// The share event is tracked even when sharing is unsupported and nothing happens.
			if (!CrossShare.IsSupported)
				return;

			var shareInstance = CrossShare.Current;

			// Uses the plain Text, not FormattedText; spaces become underscores before escaping,
			// so an artist named "Big Name" becomes "Big_Name" in the link path.
			var shareMessage = new ShareMessage
			{
				Title = "Quote sent from Rhyme 4 Rhyme",
				Text = "\"" + _quote.Text + "\" - " + _quote.Artist.Name,
				Url = "http://www.quotes.example/Quotes/" + Uri.EscapeDataString(_quote.Artist.Name.Replace(" ", "_")) + "/" + Uri.EscapeDataString(_quote.Text.Replace(" ", "_"))
			};

			var shareOption = new ShareOptions
			{
				ChooserTitle = "Share Quote",
				ExcludedUIActivityTypes = new ShareUIActivityType[] { ShareUIActivityType.Mail }
			};

			shareInstance.Share(shareMessage, shareOption);
		}

		/// <summary>
		/// The toolbar handlers open the same pages as the label taps in UpdateToolbar.
		/// </summary>
		async void Artist_Clicked()
		{
			await Navigation.PushAsync(new ArtistDetailPage(_quote.Artist));
		}

		async void AlbumArtist_Clicked()
		{
			await Navigation.PushAsync(new ArtistDetailPage(_quote.Track.Album.Artist));
		}

		async void Album_Clicked()
		{
			await Navigation.PushAsync(new AlbumDetailPage(_quote.Track.Album));
		}

		void Issue_Clicked()
		{
			Analytics.TrackEvent("Quote issue opened : " + _quote.QuoteId);

			Device.OpenUri(new Uri("mailto:support@quotes.example"));
		}

		void Buy_Clicked()
		{
			// Falls back to the album's link, which the check in UpdateToolbar makes non-empty
			// whenever the track's link is empty.
			if (!String.IsNullOrEmpty(_quote.Track.SalesHtml))
			{
				Analytics.TrackEvent("Quote buy opened : " + _quote.Track.Title);
				Device.OpenUri(new Uri(_quote.Track.SalesHtml));
			}
			else
			{
				Analytics.TrackEvent("Quote buy opened : " + _quote.Track.Album.Title);
				Device.OpenUri(new Uri(_quote.Track.Album.SalesHtml));
			}
		}

		/// <summary>
		/// Null or empty input comes back unchanged.
		/// </summary>
		string FixTextFormat(string inputString)
		{
			if (!String.IsNullOrEmpty(inputString))
			{
				// Existing CRLFs are removed first, so line breaks come only from the br tags:
				// "a\r\nb<br/>c" becomes "ab\r\nc".
				inputString = inputString.Replace("\r\n", "").Replace("<br/>", "\r\n").Replace("<br />", "\r\n");
			}
			return inputString;
		}

		/// <summary>
		/// Runs on every SizeChanged; it refreshes the main page's size, then picks a layout by
		/// comparing this page's own height and width.
		/// </summary>
		void QuoteDetailPageSizeChanged(object sender, System.EventArgs e)
        {
			if(loaded)
			{
				screenWidth = Application.Current.MainPage.Width;
				screenHeight = Application.Current.MainPage.Height;

				// Portrait case: the header gets 20% of the main page's height and the scroller
				// 80%, both at full width; a height of 800 gives 160 and 640.
				if (this.Height > this.Width)
				{
					stackMain.Orientation = StackOrientation.Vertical;
					if (Device.RuntimePlatform == Device.iOS)
						stackHeader.Padding = new Thickness(40, 40, 40, 10);
					else
						stackHeader.Padding = new Thickness(10, 40);
					stackHeader.Margin = new Thickness(0, 0, 0, 10);
					stackHeader.HeightRequest = screenHeight * 0.20;
					stackHeader.WidthRequest = screenWidth;
					Scroller.HeightRequest = screenHeight * 0.80;
					Scroller.WidthRequest = screenWidth;
				}
				else
				{
					// A square page also lands here; the header takes 40% of the width and the
					// scroller 60%, so a width of 1000 gives 400 and 600.
					stackMain.Orientation = StackOrientation.Horizontal;
					stackHeader.Padding = new Thickness(10);
					stackHeader.Margin = new Thickness(0);
					stackHeader.HeightRequest = screenHeight;
					stackHeader.WidthRequest = screenWidth * .40;
					Scroller.HeightRequest = screenHeight;
					Scroller.WidthRequest = screenWidth * 0.60;
				}
			}
        }
	}
}
