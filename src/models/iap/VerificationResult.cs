/*
 * Outcome of a purchase check: a success flag, a purchase list, messages, a signature and a
 * numeric validation expiration.
 */
namespace TruckersSlideCalc.models.iap
{
    public class VerificationResult
    {
        public bool Success { get; set; }
        public string PurchaseList { get; set; }
        public string ErrorMsg { get; set; }
        public string PromoMsg { get; set; }
        public string Signature { get; set; }
        public long ValidationExpiration { get; set; }
    }
}
