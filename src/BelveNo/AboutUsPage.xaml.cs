/*
 * Builds the about screen: the constructor clears the app-wide current-page entries, styles the
 * page, wires three buttons to handlers and logs an analytics event, and each handler logs its own
 * event before opening an external page through the device.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUsPage : ContentPage
    {
        public AboutUsPage()
        {
            InitializeComponent();

            // Both keys sit in Application.Current.Properties, so this empty name and id 0 are
            // visible app-wide.
            Application.Current.Properties["currentPage"] = "";
            Application.Current.Properties["currentPageId"] = 0;

            // The cast throws if the "Grey" resource is missing or isn't a Color.
            BackgroundColor = (Color)Application.Current.Resources["Grey"];
            Padding = new Thickness(20.0);

            // InitializeComponent must run first because it creates these named buttons.
            websiteButton.Clicked += WebsiteButton_Clicked;
            facebookButton.Clicked += FacebookButton_Clicked;
            twitterButton.Clicked += TwitterButton_Clicked;

            Analytics.TrackEvent("About opened");
        }

        private void WebsiteButton_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Website launched");
            Device.OpenUri(new Uri("http://www.lyricsapp.example"));
        }

        private void FacebookButton_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Facebook launched");
            Device.OpenUri(new Uri("https://www.facebook.com/lyricsapp/"));
        }

        private void TwitterButton_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Twitter launched");
            Device.OpenUri(new Uri("https://twitter.com/lyricsapp"));
        }
    }
}
