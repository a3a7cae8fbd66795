/*
 * Backs a XAML resource dictionary whose markup is compiled at build time, and fills the
 * dictionary with its declared resources when constructed.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Xaml;
using BindingMode = Microsoft.Maui.Controls.BindingMode;
using Grid = Microsoft.Maui.Controls.Compatibility.Grid;
namespace Renvetro.Resources.Style
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStyle : ResourceDictionary
    {
        public AppStyle()
        {
            // The generated InitializeComponent loads the resources declared in the XAML into this
            // dictionary; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
