using Android.Content;
using Android.Provider;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc;
using Android.App;

namespace TruckersSlideCalc.Droid.dependency.service
{
    public partial class NetworkTools_Android : INetworkTools
    {
    }
}
