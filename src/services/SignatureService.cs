/*
 * Checks that a verification result was signed with the private half of the embedded RSA key.
 * VerifySignature rebuilds the signed text from the result and this device's ID, then checks the
 * Base64 signature with SHA-384 RSA. The key is built on first use and cached in a static field.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System;
using System.Text;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.models.iap;
using Xamarin.Forms;

namespace TruckersSlideCalc.services
{
    public static class SignatureService
    {
        static RsaKeyParameters _publicKey;


        public static bool VerifySignature(VerificationResult verificationResult)
        {
            if (PublicKey == null)
            {
                DependencyService.Get<INotify>().ShowMessage("Could not load key for verification.");
                return false;
            }

            // The device ID is part of the signed text, so a result signed for a different device
            // fails verification.
            string deviceId = DependencyService.Get<IPurchases>().GetDeviceId();

            byte[] data;
            // Field order and the '-' separators must match the signed text exactly, and
            // Encoding.ASCII turns any non-ASCII character into '?'.
            data = Encoding.ASCII.GetBytes(string.Format("{0}-{1}-{2}", verificationResult.PurchaseList,
                verificationResult.ValidationExpiration, deviceId));
            var sig = SignerUtilities.GetSigner("SHA384WithRSAEncryption");
            sig.Init(false, PublicKey);
            sig.BlockUpdate(data, 0, data.Length);

            // A signature string that is not valid Base64 makes FromBase64String throw, and
            // nothing here catches it.
            return sig.VerifySignature(Convert.FromBase64String(verificationResult.Signature));
        }

        private static RsaKeyParameters PublicKey
        {
            get
            {
                if (_publicKey == null)
                {
                    string modulus = "AJmKHnaQLtp88hqexN+V6x9KGUiG2n3Yh/OoN3EQF36i6p4P9BvSjguEf7kTdtfPRcAVsxZdke3kgPL5+SNzVtmeHRY8kMu98RTSMkUsTZRWgBVke/tUNfG8qWPYt0t5sg00u56+ZKZXnVgDrUVaX9pYaxrJaJKcSpHl2TiImlId";
                    string exponent = "AQAB";

                    try
                    {
                        // If parsing throws, _publicKey stays null, so this access returns null
                        // and the next access tries again.
                        BigInteger m = new BigInteger(Convert.FromBase64String(modulus));
                        BigInteger e = new BigInteger(Convert.FromBase64String(exponent));

                        _publicKey = new RsaKeyParameters(false, m, e);
                    }
                    catch (Exception) { }
                }
                return _publicKey;
            }
            set { }
        }
    }
}
