// Stands in for Forms' Android view renderer: the native view that draws a Forms view.
namespace Xamarin.Forms.Platform.Android
{
    public class ViewRenderer : global::Android.Views.View, IRegisterable
    {
        public ViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public VisualElement Element { get; private set; }
        public global::Android.Views.View Control { get; private set; }

        public void SetElement(VisualElement element) => Element = element;

        protected void SetNativeControl(global::Android.Views.View control) => Control = control;
    }
}
