// Stands in for Forms' Android activity: it shows the application's pages on the phone and follows
// them as Forms' Android platform does, and makes the renderers that the app registers.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private static readonly object alertSubscriber = new object();
        private readonly Dictionary<Element, ViewRenderer> renderers = new Dictionary<Element, ViewRenderer>();
        private Application application;
        private Page shown;

        static FormsAppCompatActivity()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, args) => Phone.ShowAlert(args));
        }

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// The page on top: the last modal, else the main page.
        /// </summary>
        internal Page TopPage => application?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application?.MainPage;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(application.MainPage)) ShowTop();
            };
            application.ModalPushed += (s, e) => ShowTop();
            application.ModalPopped += (s, e) => ShowTop();
            Phone.Foreground = this;
            ShowTop();
            application.SendStart();
        }

        internal void Sleep() => application.SendSleep();

        internal void Resume() => application.SendResume();

        internal ViewRenderer RendererFor(Element element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>
        /// The page that was on top disappears and the new top page appears, with a renderer made
        /// and sized for each of its views that has one registered.
        /// </summary>
        private void ShowTop()
        {
            var top = TopPage;
            if (top == shown) return;
            shown?.SendDisappearing();
            shown = top;
            if (top == null) return;
            top.IsPlatformEnabled = true;
            foreach (var view in Phone.VisibleViews(top).OfType<VisualElement>())
            {
                var type = Registrar.Registered.GetHandlerType(view.GetType());
                if (type == null || !typeof(ViewRenderer).IsAssignableFrom(type) || renderers.ContainsKey(view)) continue;
                var renderer = (ViewRenderer)Activator.CreateInstance(type, this);
                renderer.SetElement(view);
                renderers[view] = renderer;
                renderer.Resize(Phone.Screen.WidthPixels, (int)(Math.Max(view.HeightRequest, 0) * Phone.Screen.Density));
            }
            top.SendAppearing();
        }
    }
}
