/*
 * Shows a two-button rating prompt on the main thread. It records that the user was asked,
 * whatever the answer, so the prompt is not repeated. The store page opens only when the user taps
 * "Sure!".
 */
using System;
using TruckersSlideCalc.services.persistence;
using Xamarin.Forms;

[assembly: Dependency(typeof(TruckersSlideCalc.Droid.dependency.service.RatingRequest_Android))]
namespace TruckersSlideCalc.Droid.dependency.service
{
    class RatingRequest_Android:TruckersSlideCalc.dependency.IRatingRequest
    {
        public void Ask()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var p = await Application.Current.MainPage.DisplayAlert("Like this app? Give us a quick rating!", "We won't ask you again on this device's install.", "Sure!", "No Thanks");
                Settings.AskedForRating = true;
                if (p)
                {
                    DependencyService.Get<TruckersSlideCalc.dependency.IOpenStore>().OpenAppInStore();
                }
            });    
        }
    }
}
