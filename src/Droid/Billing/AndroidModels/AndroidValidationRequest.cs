using System.Collections.Generic;

namespace TruckersSlideCalc.Droid.Billing.AndroidModels
{
    /// <summary>
    /// Body posted to the verification server: this app, this device and its orders.
    /// </summary>
    public class AndroidValidationRequest
    {
        public AndroidValidationRequest(string packageName, string deviceId)
        {
            PackageName = packageName;
            DeviceId = deviceId;
        }

        public string PackageName { get; set; }
        public string DeviceId { get; set; }
        public List<AndroidOrder> Orders { get; } = new List<AndroidOrder>();
    }
}
