using Xamarin.Forms;

namespace TruckersSlideCalc.views
{
    // this allows us to make the ad videos have a correct aspect ratio and not fill the whole screen
    public class AspectRatioContainer : ContentView
    {
        public static BindableProperty _aspectRatio = BindableProperty.Create(
            propertyName: "AspectRatio",
            returnType: typeof(double),
            declaringType: typeof(AspectRatioContainer),
            defaultValue: 1.0,
            defaultBindingMode: BindingMode.TwoWay
        );

        public double AspectRatio
        {
            get => (double) GetValue(_aspectRatio);
            set => SetValue(_aspectRatio, value);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Height follows the available width, e.g. width 360 and ratio 0.5625 give 202.5; an
            // infinite width constraint gives an infinite height.
            return new SizeRequest(new Size(widthConstraint, (widthConstraint * AspectRatio)));
        }
    }
}
