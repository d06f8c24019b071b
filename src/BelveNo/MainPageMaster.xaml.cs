/*
 * Side-menu page that lists six fixed entries, mirrors an "explicitLyrics" flag in
 * Application.Current.Properties with a switch, and runs searches. On submit, the search replaces
 * the parent MainPage's Detail with a results page and closes the menu. Colours come from the
 * application's resource dictionary.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveNo.Services;

namespace BelveNo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPageMaster : ContentPage
	{
	    private RhymeDataService _rhymeDataService = new RhymeDataService();

		public ListView menuListView;

		public MainPageMaster ()
		{
			InitializeComponent ();

		    logo.Source = ImageSource.FromResource("BelveNo.Images.logo.png");

			BindingContext = new MainPageMasterViewModel();
		    // Exposes the XAML list through a public field so code outside this page can reach it.
		    menuListView = MenuItemsListView;
			menuListView.SeparatorVisibility = SeparatorVisibility.Default;
			menuListView.SeparatorColor = (Color)Application.Current.Resources["textColor"];

            // The handler is attached before the saved state is applied, so setting IsToggled
            // below fires it and writes the same true value back.
            switcher.Toggled += switcher_Toggled;

            // Throws if the key is absent or holds a non-bool value.
            if ((bool)Application.Current.Properties["explicitLyrics"])
		    {
		        switcher.IsToggled = true;
		    }
		}

	    private void switcher_Toggled(object sender, ToggledEventArgs e)
	    {
	        if (e.Value)
	        {
	            Application.Current.Properties["explicitLyrics"] = true;
            }
	        else
	        {
	            Application.Current.Properties["explicitLyrics"] = false;
            }
        }   

        void searchBar_Submitted(object sender, EventArgs e)
	    {
	        // Null or empty text does nothing, but whitespace-only text still runs a search.
	        if (!string.IsNullOrEmpty(searchBar.Text))
	        {
	            // Assumes this page sits directly inside a MainPage; any other parent makes the
	            // cast throw.
	            MainPage mp = (MainPage)this.Parent;

	            SearchListViewPage searchListViewPage = new SearchListViewPage(searchBar.Text);

	            searchListViewPage.Title = "Search Results: " + searchBar.Text;

	            mp.Detail = new NavigationPage(searchListViewPage)
	            {
	                BarBackgroundColor = (Color)Application.Current.Resources["navBackgroundColor"],
	                BarTextColor = (Color)Application.Current.Resources["textColor"]
	            };

	            // Closes the menu so the new results page is visible.
	            mp.IsPresented = false;
            }
	    }

        class MainPageMasterViewModel : INotifyPropertyChanged
		{   

			public ObservableCollection<MainPageMenuItem> MenuItems { get; set; }

		    

			public MainPageMasterViewModel ()
			{
				// Ids run 0 to 5 in display order.
				MenuItems = new ObservableCollection<MainPageMenuItem>(new[]
				{
					new MainPageMenuItem { Id = 0, Title = "WHAT'S NEW" },
					new MainPageMenuItem { Id = 1, Title = "QUOTES" },
					new MainPageMenuItem { Id = 2, Title = "ARTISTS"}, 
					new MainPageMenuItem { Id = 3, Title = "ALBUMS"}, 
				    new MainPageMenuItem { Id = 4, Title = "ABOUT"},
				    new MainPageMenuItem { Id = 5, Title = "HELP"},
                });
			}
			#region INotifyPropertyChanged Implementation
			public event PropertyChangedEventHandler PropertyChanged;
			/// <summary>
			/// CallerMemberName fills in the calling property's name when no argument is passed.
			/// </summary>
			void OnPropertyChanged([CallerMemberName] string propertyName = "")
			{
				if (PropertyChanged == null)
					return;

				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion
		}
	}
}
