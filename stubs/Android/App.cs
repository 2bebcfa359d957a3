// Stands in for Android.App: the activity, the application and the activity attribute.
using System;
using Android.Content;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>
    /// The one application of this phone; its context is the application context.
    /// </summary>
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    /// <summary>
    /// The application as an activity holds it.
    /// </summary>
    public class ApplicationInstance
    {
        public Context Context => Application.Context;
    }

    public class Activity : Context
    {
        public ApplicationInstance Application { get; } = new ApplicationInstance();

        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>
        /// What Android does when it launches the activity.
        /// </summary>
        internal void PerformCreate(OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}
