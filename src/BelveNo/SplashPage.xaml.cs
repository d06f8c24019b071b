/*
 * Shows a logo from an embedded resource, waits two seconds, then replaces the app's root page
 * with MainPage.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage
    {
        public SplashPage()
        {
            InitializeComponent();
            logo.Source = ImageSource.FromResource("BelveNo.Images.logo.png");
        }
        protected async override void OnAppearing()
        {
            await Task.Delay(2000);
            // Assigning MainPage replaces the root page, so this splash page is no longer shown.
            Application.Current.MainPage = new MainPage();

            base.OnAppearing();
        }
    }
}
