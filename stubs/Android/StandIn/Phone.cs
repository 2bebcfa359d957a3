// Stands in for the phone: its main thread (the UI loop), its screen and its touch, as text. After
// each command it prints the top page; toasts, alerts, ads and opened links print as they come.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Ads;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace StandIn
{
    public static class Phone
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static readonly Thread mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
        private static readonly List<AlertArguments> alerts = new List<AlertArguments>();
        private static readonly StringBuilder printed = new StringBuilder();

        static Phone()
        {
            mainThread.Start();
        }

        public static DisplayMetrics Screen { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 2340, Density = 2.75f };
        public static OSAppTheme SystemTheme { get; private set; } = OSAppTheme.Light;

        /// <summary>
        /// The app's saved Application.Properties.
        /// </summary>
        public static Dictionary<string, object> SavedProperties { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Everything printed since the last launch.
        /// </summary>
        public static string Printed
        {
            get { lock (printed) return printed.ToString(); }
        }

        internal static FormsAppCompatActivity Foreground { get; set; }
        public static bool OnMainThread => Thread.CurrentThread == mainThread;

        /// <summary>
        /// Unlike the Android main thread, where an uncaught exception ends the app, an exception
        /// from a posted action is printed as a [crash] line and the loop goes on to the next
        /// action.
        /// </summary>
        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Print("[crash] " + e);
                }
            }
        }

        public static void Post(Action action) => queue.Add(action);

        public static Task<T> Invoke<T>(Func<T> func)
        {
            var result = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    result.SetResult(func());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        private static void OnMain(Action action) => Invoke(() => { action(); return 0; }).Wait();

        public static void Print(string line)
        {
            lock (printed)
            {
                printed.AppendLine(line);
                Console.WriteLine(line);
            }
        }

        /// <summary>
        /// Starts the activity as Android does, with no saved state.
        /// </summary>
        public static void Launch(Android.App.Activity activity)
        {
            lock (printed) printed.Clear();
            lock (alerts) alerts.Clear();
            OnMain(() => activity.PerformCreate(null));
        }

        internal static void ShowAlert(AlertArguments alert)
        {
            lock (alerts) alerts.Add(alert);
            Print("[alert] " + Describe(alert));
        }

        /// <summary>
        /// Carries out one command as the user would, lets the app settle, then prints and
        /// returns the top page.
        /// </summary>
        public static string Run(string command)
        {
            var words = command.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "show":
                    break;
                case "wait":
                    Thread.Sleep(int.Parse(rest));
                    break;
                case "sleep":
                    OnMain(() => Foreground.Sleep());
                    break;
                case "resume":
                    OnMain(() => Foreground.Resume());
                    break;
                case "system-theme":
                    SystemTheme = rest == "dark" ? OSAppTheme.Dark : OSAppTheme.Light;
                    OnMain(() => Application.Current?.TriggerThemeChanged(new AppThemeChangedEventArgs(SystemTheme)));
                    break;
                case "answer":
                    OnMain(() => Answer(rest));
                    break;
                case "tap":
                case "type":
                case "pick":
                    OnMain(() => Touch(words[0], rest));
                    break;
                default:
                    Print("[phone] unknown command: " + command);
                    break;
            }
            Thread.Sleep(100);
            var screen = Invoke(DescribeScreen).Result;
            Print(screen);
            return screen;
        }

        private static void Answer(string button)
        {
            AlertArguments alert;
            lock (alerts) alert = alerts.LastOrDefault();
            if (alert == null || (button != alert.Accept && button != alert.Cancel))
            {
                Print("[phone] no open alert has the button " + button);
                return;
            }
            lock (alerts) alerts.Remove(alert);
            alert.SetResult(button == alert.Accept);
        }

        private static void Touch(string action, string rest)
        {
            var words = rest.Split(' ', 2);
            var text = words.Length > 1 ? words[1] : "";
            var view = VisibleViews(Foreground?.TopPage).OfType<View>().FirstOrDefault(v => v.StyleId == words[0]);
            lock (alerts)
            {
                if (alerts.Count > 0)
                {
                    Print("[phone] an alert is open: answer it first");
                    return;
                }
            }
            if (view == null || !view.IsEnabled)
            {
                Print($"[phone] no enabled {words[0]} on the screen");
                return;
            }
            var controller = (IElementController)view;
            switch (view)
            {
                case Button button when action == "tap":
                    button.SendClicked();
                    break;
                case ImageButton imageButton when action == "tap":
                    imageButton.SendClicked();
                    break;
                case Entry entry when action == "type" && !entry.IsReadOnly:
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    entry.Text = text;
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    break;
                case Picker picker when action == "pick" && int.TryParse(text, out var index) && index >= 0 && index < picker.Items.Count:
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    picker.SelectedIndex = index;
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    break;
                case View tappable when action == "tap" && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var tap in tappable.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(tappable);
                    break;
                default:
                    Print($"[phone] cannot {action} {rest}");
                    break;
            }
        }

        internal static IEnumerable<Element> VisibleViews(Element parent)
        {
            if (parent == null) yield break;
            foreach (var child in ((IElementController)parent).LogicalChildren.ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible) continue;
                yield return child;
                foreach (var descendant in VisibleViews(child)) yield return descendant;
            }
        }

        private static string DescribeScreen()
        {
            var page = Foreground?.TopPage;
            var screen = new StringBuilder($"=== {page?.GetType().Name} ===\n");
            foreach (var view in VisibleViews(page))
            {
                var line = Describe(view);
                if (line != null) screen.Append(view.StyleId == null ? "  " : view.StyleId + ": ").Append(line).Append('\n');
            }
            lock (alerts)
            {
                foreach (var alert in alerts) screen.Append("ALERT ").Append(Describe(alert)).Append('\n');
            }
            return screen.ToString().TrimEnd();
        }

        private static string Describe(Element view)
        {
            var enabled = view is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
            switch (view)
            {
                case Label label:
                    return $"Label \"{label.Text}\"{ColorName(label.TextColor)}";
                case Entry entry:
                    return $"Entry \"{entry.Text}\"{(entry.IsReadOnly ? " read-only" : "")}{ColorName(entry.TextColor)}";
                case Picker picker:
                    return $"Picker {picker.Title}: " + string.Join(" | ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? $"[{item}]" : item));
                case Button button:
                    return $"Button \"{button.Text}\"{enabled}";
                case ImageButton imageButton:
                    return $"ImageButton {(imageButton.Source as FileImageSource)?.File}{enabled}";
                case Image image:
                    return $"Image {(image.Source as FileImageSource)?.File}";
                default:
                    return Foreground.RendererFor(view)?.Control is AdView ad && ad.IsLoaded ? "banner ad" : null;
            }
        }

        private static string Describe(AlertArguments alert)
        {
            return $"\"{alert.Title}\" {alert.Message}" + (alert.Accept == null ? "" : $" [{alert.Accept}]") + $" [{alert.Cancel}]";
        }

        private static string ColorName(Color color)
        {
            if (color.IsDefault) return "";
            var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(Color) && (Color)f.GetValue(null) == color);
            return " " + (named?.Name ?? color.ToHex());
        }

        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (OnMainThread) d(state);
                else OnMain(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
