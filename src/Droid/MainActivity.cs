/*
 * Android entry activity: it starts Xamarin.Essentials, sets the Forms tab and toolbar layouts,
 * starts AdMob, then initializes Xamarin.Forms and loads the shared App. The assembly attribute
 * registers this class with the Forms DependencyService as the IOpenStore implementation, so
 * shared code can ask it to open the store listing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Runtime;
using Android.OS;
using TruckersSlideCalc.dependency;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(TruckersSlideCalc.Droid.MainActivity))]
namespace TruckersSlideCalc.Droid
{
    [Activity(Name = "com.dorvoza.truckersslidecalc.Droid.MainActivity", Label = "Trucker's Slide Calc", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity, IOpenStore
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);

            // Layout resources that the Forms AppCompat renderers inflate for tab bars and
            // toolbars.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            //Initialize AdMob
            try
            {
                // The empty catch keeps an ad setup failure from aborting startup, so Forms init
                // and LoadApplication still run.
                MobileAds.Initialize(ApplicationContext, "YOUR_ADMOB_APP_ID");
            }
            catch { }

            // Forms must be initialized before LoadApplication builds the shared App.
            Xamarin.Forms.Forms.Init(this, bundle);
   
            LoadApplication(new App());
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials gets the result first so its pending permission requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void OpenAppInStore()
        {
            // Runs on the UI thread, so callers may invoke this from any thread.
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    try
                    {
                        var myPackageName = "com.dorvoza.truckersSlideCalc";

                        Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + myPackageName));
                        // NewTask is needed because the activity is started from the application
                        // context, not from an activity.
                        intent.AddFlags(ActivityFlags.NewTask);

                        try
                        {
                            Application.Context.StartActivity(intent);
                        }
                        catch (ActivityNotFoundException)
                        {
                            // If no app handles the market scheme, the same listing is opened as a
                            // web page.
                            intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + myPackageName));
                            intent.AddFlags(ActivityFlags.NewTask);
                            Application.Context.StartActivity(intent);
                        }
                    }
                    catch
                    {
                        // Reached if the web fallback also fails, or on any other error; the user
                        // sees a message instead of a crash.
                        DependencyService.Get<INotify>().ShowMessage("Could not launch page.");
                    }
                }
            );
        }
    }
}
