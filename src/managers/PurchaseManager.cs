/*
 * Keeps server-verified purchase state and answers whether products are owned. HandleServerResult
 * parses the server's JSON reply, sends messages to a handler or a popup, and on success passes
 * the signed data to SetPurchases, which stores it only if its RSA signature checks out. The list,
 * expiry and signature persist in three shared Data fields, and IsPurchased re-verifies them and
 * checks the expiry on every call.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using TruckersSlideCalc.models.iap;
using TruckersSlideCalc.models.values;
using TruckersSlideCalc.services.persistence;
using Xamarin.Forms;
using TruckersSlideCalc.dependency;

namespace TruckersSlideCalc.managers
{
    public static class PurchaseManager
    {
        /// <summary>
        /// Comma-separated product ids, the server's Base64 signature and the expiry in Unix
        /// milliseconds; the defaults of empty and 0 mean nothing is owned.
        /// </summary>
        private static readonly Data<string> PurchaseList = new Data<string>("PurchaseList", "");
        private static readonly Data<string> Signature = new Data<string>("PurchaseSignature", "");
        private static readonly Data<long> ValidationExipration = new Data<long>("ValidationExipration", 0);
        /// <summary>
        /// RSA public key, where the false flag marks it as not private; VerifySignature uses it
        /// only to check signatures.
        /// </summary>
        private static readonly RsaKeyParameters PublicKey = new RsaKeyParameters(false,
            new BigInteger(Convert.FromBase64String("AJmKHnaQLtp88hqexN+V6x9KGUiG2n3Yh/OoN3EQF36i6p4P9BvSjguEf7kTdtfPRcAVsxZdke3kgPL5+SNzVtmeHRY8kMu98RTSMkUsTZRWgBVke/tUNfG8qWPYt0t5sg00u56+ZKZXnVgDrUVaX9pYaxrJaJKcSpHl2TiImlId")),
            new BigInteger(Convert.FromBase64String("AQAB")));

        /// <summary>
        /// A failed signature leaves the previously stored purchases untouched and only shows a
        /// popup.
        /// </summary>
        public static void SetPurchases(VerificationResult verificationResult)
        {
            if (VerifySignature(verificationResult.PurchaseList, verificationResult.ValidationExpiration,
                verificationResult.Signature))
            {
                PurchaseList.SetVal(verificationResult.PurchaseList ?? "");
                Signature.SetVal(verificationResult.Signature ?? "");
                ValidationExipration.SetVal(verificationResult.ValidationExpiration);
            }
            else
            {
                DependencyService.Get<INotify>().ShowMessage("Signature not valid.");
            }
        }

        /// <summary>
        /// After this the stored signature is empty, so any check that reaches VerifySignature
        /// fails with a popup.
        /// </summary>
        public static void ClearPurchases()
        {
            PurchaseList.SetVal("");
            Signature.SetVal("");
            ValidationExipration.SetVal(0);
        }

        /// <summary>
        /// True if any product other than Unknown passes IsPurchased; each check re-verifies the
        /// signature and may show its own popup.
        /// </summary>
        public static bool IsRemoveAds()
        {
            var removeAds = false;
            foreach (Products p in Enum.GetValues(typeof(Products)))
            {
                   if (p != Products.Unknown && IsPurchased(p))
                   {
                       removeAds = true;
                       break;
                   }
            }

            return removeAds;
        }

        public static bool IsPurchased(Products product)
        {
            try
            {
                var productId = DependencyService.Get<IPurchases>().GetProductId(product);
                // Exact match against each comma-separated entry, so a stored list "pro, ads"
                // yields " ads" with a leading space, which does not match "ads".
                if (!Array.Exists(PurchaseList.GetVal().Split(","), item => item.Equals(productId)))
                {
                    return false;
                }

                // The signature covers list, expiry and device id together, so changing any one
                // stored value makes this fail.
                if (!VerifySignature(PurchaseList.GetVal(), ValidationExipration.GetVal(), Signature.GetVal()))
                {
                    DependencyService.Get<INotify>().ShowMessage("Could not confirm purchase validation.");
                    return false;
                }

                // Unix-millisecond comparison: with an expiry of 5000 and now at 6000 the purchase
                // counts as expired and false is returned.
                return new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds() < ValidationExipration.GetVal();
            }
            catch (Exception e)
            {
                DependencyService.Get<INotify>().ShowMessage("Error with purchase validation: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Messages go to statusHandler when one is given, otherwise to an INotify popup; an HTTP
        /// error status always goes to the popup.
        /// </summary>
        public static async void HandleServerResult(HttpResponseMessage response, Action<string> statusHandler)
        {
            if (response.Content == null)
            {
                var msg = "Verification server returned empty response.";
                if (statusHandler != null)
                {
                    statusHandler(msg);
                }
                else
                {
                    DependencyService.Get<INotify>().ShowMessage(msg);
                }
                return;
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                var content = await response.Content.ReadAsStringAsync();
                var verResult = JsonConvert.DeserializeObject<VerificationResponse>(content);
                // An error message takes precedence over a promo message, so at most one of the
                // two is shown.
                if (!string.IsNullOrEmpty(verResult.Data.ErrorMsg))
                {
                    var msg = verResult.Data.ErrorMsg;
                    if (statusHandler != null)
                    {
                        statusHandler(msg);
                    }
                    else
                    {
                        DependencyService.Get<INotify>().ShowMessage(msg);
                    }
                }
                else if (!string.IsNullOrEmpty(verResult.Data.PromoMsg))
                {
                    var msg = verResult.Data.PromoMsg;
                    if (statusHandler != null)
                    {
                        statusHandler(msg);
                    }
                    else
                    {
                        DependencyService.Get<INotify>().ShowMessage(msg);
                    }
                }

                if (verResult.Data.Success)
                {
                    SetPurchases(verResult.Data);
                }
            }
            else
            {
                DependencyService.Get<INotify>().ShowMessage($"HTTP Error: {response.StatusCode}({Enum.GetName(typeof(HttpStatusCode), response.StatusCode)})");
            }
        }

        /// <summary>
        /// Any exception here, including malformed Base64, yields false with a popup.
        /// </summary>
        private static bool VerifySignature(string purchaseList, long validationExpiration, string signature)
        {
            if (string.IsNullOrEmpty(signature))
            {
                DependencyService.Get<INotify>().ShowMessage("Error: No signature to verify");
                return false;
            }
            
            try
            {
                var deviceId = DependencyService.Get<IPurchases>().GetDeviceId();
                // For list "pro", expiry 5000 and device id "abc" the signed text is
                // "pro-5000-abc", so a signature only matches on the device it was issued for.
                var originalString = $"{purchaseList}-{validationExpiration}-{deviceId}";
                var encoder = new ASCIIEncoding();
                var data = encoder.GetBytes(originalString);
                // Hashes the bytes with SHA-384 and checks an RSA PKCS#1 v1.5 signature;
                // Init(false, ...) puts the signer in verify mode rather than sign mode.
                var signer = SignerUtilities.GetSigner("SHA384WithRSAEncryption");
                signer.Init(false, PublicKey);
                signer.BlockUpdate(data, 0, data.Length);
                return signer.VerifySignature(Convert.FromBase64String(signature));
            }
            catch (Exception e)
            {
                DependencyService.Get<INotify>().ShowMessage("Verify Signature Error: " + e.Message);
                return false;
            }
        }
    }
}
