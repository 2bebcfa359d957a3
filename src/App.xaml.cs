/*
 * Reapplies the saved theme, loads the XAML resources and opens on StartPage; the theme is
 * reapplied again on each resume.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.views;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace TruckersSlideCalc
{
    public partial class App : Application
    {
        public App ()
        {
            // Assigning the stored value back to itself makes the property's setter run with the
            // saved theme before any page is built.
            Settings.PreferredTheme = Settings.PreferredTheme;

            InitializeComponent();

            MainPage = new StartPage();
        }

        protected override void OnStart ()
        {
            // Handle when your app starts
        }

        protected override void OnSleep ()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume ()
        {
            // Handle when your app resumes
            Settings.PreferredTheme = Settings.PreferredTheme;
        }
    }
}
