// The start: does Android's part and no more. It starts the stand-in servers, points the app's two
// server settings at them, puts the three products up for sale in the phone's store, launches
// MainActivity on the stand-in phone and hands it the commands typed on standard input.
using System;
using Android.BillingClient.Api;
using StandIn;
using TruckersSlideCalc.Droid;
using TruckersSlideCalc.services.persistence;

public static class Start
{
    public static void Main()
    {
        var server = new Server();
        server.LoadReceived += (deviceId, load) => Phone.Print($"[server] load from {deviceId}: {load}");
        Prepare(server);
        Phone.Launch(new MainActivity());
        Phone.Run("show");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0) Phone.Run(line);
        }
    }

    /// <summary>
    /// What the phone and the servers hold before the app first starts.
    /// </summary>
    public static void Prepare(Server server)
    {
        Settings.VerificationServerUrl = server.Url + "/api/VerifyAndroid30";
        Settings.LoadReportServerUrl = server.Url + "/api/ReportLoadHistory";
        PlayStore.List("slide_calc_monthly_sub_0001", SkuType.Subs, "Plus Monthly", "No ads and the max trailer weight target.", "$1.99");
        PlayStore.List("slide_calc_annual_sub_0001", SkuType.Subs, "Plus Annual", "No ads and the max trailer weight target.", "$14.99");
        PlayStore.List("remove_adds_0001", SkuType.Inapp, "Plus", "No ads and the max trailer weight target, for good.", "$29.99");
    }
}
