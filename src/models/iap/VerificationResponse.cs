/*
 * Envelope whose Data holds a VerificationResult; the other properties carry wrapper settings,
 * several loosely typed as Object.
 */
using System;

namespace TruckersSlideCalc.models.iap
{
    internal class VerificationResponse
    {
        public Object ContentEncoding { get; set; }
        public string ContentType { get; set; }
        public VerificationResult Data { get; set; }
        public int JsonRequestBehavior { get; set; }
        public Object MaxJsonLength { get; set; }
        public Object RecursionLimit { get; set; }
    }
}
