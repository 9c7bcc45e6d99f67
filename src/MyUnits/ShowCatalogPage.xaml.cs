/*
 * Page whose code-behind only loads its XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace MyUnits {
    public partial class ShowCatalogPage : PhoneApplicationPage {
        public ShowCatalogPage() {
            InitializeComponent();
        }
    }
}
