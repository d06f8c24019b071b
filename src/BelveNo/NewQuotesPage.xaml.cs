/*
 * Shows the quotes added in the current week or month as a list and opens a detail page for a
 * tapped quote. The constructor and RefreshPage both go through GetQuotes, which shows the loader
 * and fetches quotes from RhymeDataService for the range DatesAndTimes gives. It then drops
 * explicit quotes when the app's explicitLyrics property is false, binds the list, builds its row
 * template and hides the loader. The itemSelected field lets only one selection navigate at a
 * time, and a button added in the constructor opens the carousel of all quotes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveNo.Services;
using BelveNo.Models;
using BelveNo.Utilities;

namespace BelveNo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewQuotesPage : ContentPage
	{
        RhymeDataService rhymeDataService = new RhymeDataService();
        bool itemSelected;

        public NewQuotesPage(string timeFrame = "Week")
        {
            InitializeComponent();

            // GetQuotes is async void, so the constructor goes on to add the button without
            // waiting for the fetch to finish.
            GetQuotes(timeFrame);

            mainStack.Children.Add(new Button
            {
                Text = "ALL QUOTES",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)Application.Current.Resources["DarkGrey"],
                BorderRadius = 0,
                BorderWidth = 1,
                TextColor = (Color)Application.Current.Resources["DarkGrey"],
                BackgroundColor = (Color)Application.Current.Resources["White"],
                Command = new Command(() => Quotes_Clicked())
            });
        }

        public void RefreshPage(string timeFrame = "Week")
        {
            GetQuotes(timeFrame);
        }

        async void GetQuotes(string timeFrame)
        {
            loader.IsEnabled = true;
            loader.IsVisible = true;
            loader.IsRunning = true;

            lblAddedHeader.Text = "Quotes Added This " + timeFrame;

            List<Quote> quotes;
            // Any value other than "week", in any letter case, falls to the month range. For
            // example, "Month" gives the header "Quotes Added This Month" and, when nothing is
            // found, "No quotes added this month.".
            if (timeFrame.ToLower() == "week")
            {
                quotes = await rhymeDataService.NewQuotes(DatesAndTimes.WeekStart(), DatesAndTimes.WeekEnd());
            }
            else
            {
                quotes = await rhymeDataService.NewQuotes(DatesAndTimes.MonthStart(), DatesAndTimes.MonthEnd());
            }

            // When the property is false, a new list keeps only the non-explicit quotes, and the
            // count check below runs on that filtered list.
            if ((bool)Application.Current.Properties["explicitLyrics"] == false)
            {
                var quotesToKeep = new List<Quote>();
                foreach (var quote in quotes)
                {
                    if (!quote.Explicit)
                        quotesToKeep.Add(quote);
                }

                quotes = quotesToKeep;
            }

            if (quotes.Count > 0)
            {
                lblNoResults.IsVisible = false;
            }
            else
            {
                lblNoResults.Text = "No quotes added this " + timeFrame.ToLower() + ".";
                lblNoResults.IsVisible = true;
            }

            QuotesListView.ItemsSource = quotes;

            QuotesListView.SeparatorVisibility = SeparatorVisibility.None;

            QuotesListView.HasUnevenRows = true;

            var dataTemplate = new DataTemplate(() =>
            {
                var grid = new Grid();
                if (Device.RuntimePlatform != Device.iOS)
                {
                    grid.Padding = new Thickness(0,5);
                }

                var text = new Label { TextColor = (Color)Application.Current.Resources["Orange"] };
                var bottom = new Label { TextColor = (Color)Application.Current.Resources["White"] };

                text.SetBinding(Label.TextProperty, "Text");
                // The format shows the month without a leading zero and the day with two digits,
                // so March 7 renders as 3/07 followed by the four-digit year.
                bottom.SetBinding(Label.TextProperty, new Binding("DateCreated", 0, null, null, "{0:M/dd/yyyy}"));

                var bottomGrid = new StackLayout { Padding = new Thickness(0,0,0,10) };
                bottomGrid.Children.Add(text);
                bottomGrid.Children.Add(bottom);

                grid.Children.Add(bottomGrid, 0, 0);

                return new ViewCell
                {
                    View = grid,
                };
            });

            QuotesListView.ItemTemplate = dataTemplate;

            // Removing the handler before adding it keeps a single subscription when RefreshPage
            // calls GetQuotes again. Otherwise one selection would run the handler once per load.
            QuotesListView.ItemSelected -= ListView_ItemSelected;
            QuotesListView.ItemSelected += ListView_ItemSelected;

            loader.IsEnabled = false;
            loader.IsVisible = false;
            loader.IsRunning = false;
        }

        async void Quote_Clicked(Quote item)
        {
            var quoteDetailPage = new QuoteDetailPage(item, false)
            {
                Title = "QUOTE"
            };

            await Navigation.PushAsync(quoteDetailPage);
        }

        async void Quotes_Clicked()
        {
            var quotesCarouselPage = new QuotesCarouselPage()
            {
                Title = "QUOTES"
            };

            await Navigation.PushAsync(quotesCarouselPage);
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The flag is set before the push is awaited and cleared after it, so selections made
            // while a push is in progress are ignored.
            if (!itemSelected)
            {
                var quote = e.SelectedItem as Quote;
                if (quote == null)
                {
                    return;
                }
                else
                {
                    itemSelected = true;
                }

                await Navigation.PushAsync(new QuoteDetailPage(quote,false));

                itemSelected = false;

                // Clearing the selection lets the same row be tapped again. It also raises
                // ItemSelected with a null item, which the null check above returns from.
                QuotesListView.SelectedItem = null;
            }
        }
    }
}
