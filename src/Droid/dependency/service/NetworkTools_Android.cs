using Android.Content;
using Android.Provider;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc;
using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(TruckersSlideCalc.Droid.dependency.service.NetworkTools_Android))]
namespace TruckersSlideCalc.Droid.dependency.service
{
    public partial class NetworkTools_Android : INetworkTools
    {
    }
}
