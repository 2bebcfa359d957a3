/*
 * Code-behind for the light theme; InitializeComponent loads its XAML resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TruckersSlideCalc.views.styles
{
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
