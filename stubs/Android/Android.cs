// Stands in for the small Android namespaces the app touches: OS, Net, Provider, Runtime, Util,
// Views and Widget.
using System;
using StandIn;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string uri;

        private Uri(string uri)
        {
            this.uri = uri;
        }

        public string Scheme => uri.Contains(":") ? uri.Substring(0, uri.IndexOf(':')) : null;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uri;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// The device makes its id at random the first time it is asked for, and keeps it.
            /// </summary>
            private static readonly string androidId = Guid.NewGuid().ToString("N").Substring(0, 16);

            public static string GetString(Content.ContentResolver resolver, string name)
            {
                return name == AndroidId ? androidId : null;
            }
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Content.Context context)
        {
            Context = context;
        }

        public Content.Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public int Width { get; private set; }
        public int Height { get; private set; }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        /// <summary>
        /// What a layout pass does when it gives the view a new size.
        /// </summary>
        internal void Resize(int w, int h)
        {
            int oldw = Width, oldh = Height;
            Width = w;
            Height = h;
            OnSizeChanged(w, h, oldw, oldh);
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Print("[toast] " + text);
    }
}
