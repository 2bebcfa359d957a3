using Android.Content;
using Android.OS;
using TruckersSlideCalc.dependency;
using Xamarin.Forms;
using Android.App;

[assembly: Dependency(typeof(TruckersSlideCalc.Droid.dependency.service.Notify_Android))]
namespace TruckersSlideCalc.Droid.dependency.service
{
    // we let Xamarin handle resolving conflicting interface names have to use fully qualified interface name to avoid compiler confusion
    public class Notify_Android : TruckersSlideCalc.dependency.INotify
    {
        /// <summary>
        /// Safe to call from background tasks such as purchase callbacks, because the toast is
        /// posted to the main thread.
        /// </summary>
        public void ShowMessage(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The application context is used, so no activity reference is needed.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long).Show();
                
            });
           
        }
    }
}
