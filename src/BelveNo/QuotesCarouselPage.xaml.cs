/*
 * Shows quotes as a swipeable carousel with one QuoteDetailPage per quote, fetched from
 * RhymeDataService in batches of pageResult. The constructor requests the first batch. LoadQuotes
 * appends each batch to the quotes list and calls BuildQuoteCarousel to add pages for only that
 * batch. OnCurrentPageChanged requests the next batch as the user nears the end. The loading and
 * moreQuotes flags stop overlapping or needless requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveNo.Services;
using BelveNo.Models;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuotesCarouselPage : CarouselPage
    {
        RhymeDataService rhymeDataService = new RhymeDataService();

        int scrolledIndex;
        bool loading;
        List<Quote> quotes = new List<Quote>();
        /// <summary>
        /// 1-based number of the next batch to request; it goes up only after a non-empty batch is
        /// added.
        /// </summary>
        int pageCnt = 1;
        int pageResult = 7; //number of quotes per page
        bool moreQuotes = true;

        public QuotesCarouselPage()
        {
            InitializeComponent();
            Title = "Quotes";
            Application.Current.Properties["currentPage"] = "QuotesCarouselPage";
            Application.Current.Properties["currentPageId"] = 0;

            LoadQuotes(pageCnt, pageResult);
        }

        void BuildQuoteCarousel()
        {
            try
            {
                if (quotes.Count > 0)
                {
                    // pageCnt still holds the batch just appended, so the skip leaves only the new
                    // quotes. For batch 2, it skips 7 and adds quotes 8 to 14.
                    foreach (Quote quote in quotes.Skip((pageCnt - 1) * pageResult))
                        Children.Add(new QuoteDetailPage(quote, true));
                }
                else
                {
                    DisplayAlert("Error", "No quotes found. Please check your internet connection.", "OK");
                }

            }
            catch (Exception ex)
            {

            }
        }

        async void LoadQuotes(int pageNum, int pageResult)
        {
            loading = true;
            List<Quote> newQuotes = new List<Quote>();
            // The "explicitLyrics" application property must already hold a bool, or this cast
            // fails.
            newQuotes = await rhymeDataService.GetQuotes(pageNum, pageResult, (bool)Application.Current.Properties["explicitLyrics"]);

            if (newQuotes != null)
            {
                //no results
                if (newQuotes.Count() == 0)
                {
                    loading = false;
                    await DisplayAlert("Alert", "All quotes have been loaded.", "OK");
                    moreQuotes = false;
                }
                else if (newQuotes.Count() < pageResult)
                {
                    loading = false;
                    await DisplayAlert("Alert", "All quotes have been loaded.", "OK");
                    moreQuotes = false;
                }

                //add quotes to list
                if (newQuotes.Count() > 0)
                {
                    quotes = quotes.Concat(newQuotes).ToList();
                    BuildQuoteCarousel();
                    pageCnt++;
                    loading = false;
                }
            }
            else
            {
                loading = false;
                await DisplayAlert("Alert", "No quotes found", "OK");
                loading = false;
            }
        }

        protected override void OnCurrentPageChanged()
        {
            var currentScrollIndex = Children.IndexOf(CurrentPage);

            //next page to last element
            if (currentScrollIndex == quotes.Count - 2)
            {
                scrolledIndex = currentScrollIndex;

                if (moreQuotes && !loading)
                {
                    LoadQuotes(pageCnt, pageResult);
                }
            }
        }
    }
}
