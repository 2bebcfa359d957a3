// Stands in for the purchase-verification server and the load-report server, on 127.0.0.1 at a
// free port. It can check no order with a store, so it refuses every order it is sent and signs
// nothing; it keeps the reported loads by device id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace StandIn
{
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();

        public Server()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>
        /// The promotion the verification server announces, if any.
        /// </summary>
        public string PromoMsg { get; set; }

        /// <summary>
        /// Each reported load as JSON, by the device id it came from.
        /// </summary>
        public Dictionary<string, List<string>> Loads { get; } = new Dictionary<string, List<string>>();

        public event Action<string, string> LoadReceived;

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var (status, reply) = (405, "");
                try
                {
                    if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/VerifyAndroid30") (status, reply) = Verify(body);
                    else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/ReportLoadHistory") (status, reply) = Report(body);
                    else status = 404;
                }
                catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException)
                {
                    status = 400;
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Refuses the request's orders, naming each one; with no orders there is nothing to refuse.
        /// </summary>
        private (int, string) Verify(string body)
        {
            var orders = JsonDocument.Parse(body).RootElement.GetProperty("Orders").EnumerateArray()
                .Select(o => $"{o.GetProperty("OrderId").GetString()} ({o.GetProperty("ProductName").GetString()})").ToList();
            var error = orders.Count == 0 ? null : "Could not verify order " + string.Join(", ", orders) + " with the store.";
            var data = new { Success = false, PurchaseList = "", ErrorMsg = error, PromoMsg, Signature = "", ValidationExpiration = 0L };
            return (200, JsonSerializer.Serialize(new { Data = data }));
        }

        private (int, string) Report(string body)
        {
            var request = JsonDocument.Parse(body).RootElement;
            var deviceId = request.GetProperty("DeviceId").GetString() ?? throw new InvalidOperationException();
            var loads = request.GetProperty("Loads").EnumerateArray().Select(l => l.GetRawText()).ToList();
            lock (Loads)
            {
                if (!Loads.ContainsKey(deviceId)) Loads[deviceId] = new List<string>();
                Loads[deviceId].AddRange(loads);
            }
            foreach (var load in loads) LoadReceived?.Invoke(deviceId, load);
            return (200, "");
        }
    }
}
