/*
 * Code-behind for the dark theme; InitializeComponent loads its XAML resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TruckersSlideCalc.views.styles
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
