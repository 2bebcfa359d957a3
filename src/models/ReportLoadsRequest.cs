/*
 * Holds a device identifier together with the loads being reported.
 */
using System.Collections.Generic;

namespace TruckersSlideCalc.models
{
    internal class ReportLoadsRequest
    {
        public string DeviceId { get; set; }

        public List<Load> Loads { get; set; }
    }
}
