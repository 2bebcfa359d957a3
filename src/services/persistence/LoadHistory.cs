/*
 * Reports a finished load to a server in the background, together with any loads whose earlier
 * reports failed. Add takes the stored backlog out of Preferences under the lock and clears it. It
 * then posts the backlog plus the new load as JSON with the device ID. On a failed status or any
 * exception, it hands the whole batch to SaveLoadsLocal to be stored again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TruckersSlideCalc.services.persistence
{
    class LoadHistory
    {
        private static readonly object locker = new object();

        const string KEY_UNRECORDED_LOADS = "Unrecorded";

        public static void Add(Load load)
        {
            Task.Run(async () =>
            {
                List<Load> loads;
                try
                {
                    lock (locker)
                    {
                        // Clearing right after reading gives this backlog to this call alone, so a
                        // concurrent Add starts from an empty list instead of sending the same
                        // loads twice.
                        loads = JsonConvert.DeserializeObject<List<Load>>(Preferences.Get(KEY_UNRECORDED_LOADS, @"[]"));
                        Preferences.Set(KEY_UNRECORDED_LOADS, @"[]");
                    }
                } catch
                {
                    // If reading the backlog throws, only the new load is sent.
                    loads = new List<Load>();
                }

                loads.Add(load);
                ReportLoadsRequest payload = new ReportLoadsRequest { DeviceId = DependencyService.Get<IPurchases>().GetDeviceId(), Loads = loads };

                string json = JsonConvert.SerializeObject(payload);
                try
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    HttpResponseMessage response;

                    using (HttpClient webClient = new HttpClient()) 
                    {
                        // A request that hangs past 20 seconds throws, and the catch below keeps
                        // the loads.
                        webClient.Timeout = TimeSpan.FromSeconds(20);
                        response = await webClient.PostAsync(Settings.LoadReportServerUrl, content);
                    }

                    if(!response.IsSuccessStatusCode)
                    {
                        SaveLoadsLocal(loads);
                    }
                } catch
                {
                    SaveLoadsLocal(loads);
                }
            });
        }
        private static void SaveLoadsLocal(List<Load> loads)
        {
            lock (locker)
            {
                // Re-reads the stored list instead of overwriting it, so loads saved between the
                // take and this save are kept: a stored [A] plus a failed batch [B, C] becomes [A,
                // B, C].
                List<Load> loadList = JsonConvert.DeserializeObject<List<Load>>(Preferences.Get(KEY_UNRECORDED_LOADS, @"[]"));
                loadList.AddRange(loads);
                string json = JsonConvert.SerializeObject(loadList);
                Preferences.Set(KEY_UNRECORDED_LOADS, json);
            }
        }
    }
}
