/*
 * Builds the help page: clears the app-wide current page name and id, applies the shared grey
 * background with padding, and logs an analytics event.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;


namespace BelveNo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InstructionPage : ContentPage
	{
		public InstructionPage()
		{

            InitializeComponent();
            // Blanks the stored page name and id, so no other page stays recorded as current while
            // help is shown.
            Application.Current.Properties["currentPage"] = "";
            Application.Current.Properties["currentPageId"] = 0;

            BackgroundColor = (Color)Application.Current.Resources["Grey"];
            Padding = 20;

            Analytics.TrackEvent("Help opened");

        }
	}
}
