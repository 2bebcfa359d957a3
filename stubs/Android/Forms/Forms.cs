// Stands in for Forms' Android platform start-up: Forms.Init gives Forms the phone's platform
// services, system resources and saved-properties store, and registers the renderers and
// dependencies that the app's assemblies export.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Application.Properties, saved on the phone for as long as the app is installed.
        /// </summary>
        private class Deserializer : IDeserializer
        {
            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                lock (Phone.SavedProperties)
                {
                    return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(Phone.SavedProperties));
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (Phone.SavedProperties)
                {
                    Phone.SavedProperties.Clear();
                    foreach (var pair in properties.ToList()) Phone.SavedProperties[pair.Key] = pair.Value;
                }
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Runs on the phone's main thread: the device's UI loop.
        /// </summary>
        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Phone.OnMainThread;
            public OSAppTheme RequestedTheme => Phone.SystemTheme;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

            public Ticker CreateTicker() => new PhoneTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            /// <summary>
            /// Android's text sizes, in device-independent units.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// The real Android platform services give the app's isolated storage here; this stub
            /// always throws.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The phone keeps no isolated storage.");

            public void OpenUriAction(Uri uri)
            {
                global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Task.Run(async () =>
                {
                    do await Task.Delay(interval);
                    while (await Phone.Invoke(callback));
                });
            }

            public void QuitApplication() => Phone.Print("[phone] the app closed");

            /// <summary>
            /// A native view's size from its text: 8 units a character on lines 20 units high.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Android measures the real native view; this stub only estimates a size from the
                // text.
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
                var width = Math.Min(widthConstraint, text.Length * 8);
                // For example, 30 characters within a width of 100 ask for 240 units, so the width
                // is 100, the text takes ceil(240 / 100) = 3 lines and the height is 60. Empty
                // text gives a width of 0, one line and a height of 20.
                var lines = width > 0 ? Math.Ceiling(text.Length * 8 / width) : 1;
                return new SizeRequest(new Size(width, lines * 20));
            }
        }

        private class PhoneTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Phone.Post(() => SendSignals(16)), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}
