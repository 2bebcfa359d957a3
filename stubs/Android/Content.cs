// Stands in for Android.Content and its PM and Res parts: contexts, intents, resources.
using System;
using StandIn;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class ContentResolver
    {
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    public class Context
    {
        public Context ApplicationContext => App.Application.Context;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Res.Resources Resources { get; } = new Res.Resources();

        /// <summary>
        /// The phone has a browser for web links and no other app: any other intent finds no
        /// activity to take it.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            var scheme = intent.Data?.Scheme;
            // Unlike Android, this stub never asks for the NewTask flag when called from a context
            // that is not an activity; Android throws in that case.
            if (intent.Action != Intent.ActionView || (scheme != "http" && scheme != "https"))
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent.Data);
            }
            Phone.Print("[browser] " + intent.Data);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Util.DisplayMetrics DisplayMetrics => Phone.Screen;
    }
}
