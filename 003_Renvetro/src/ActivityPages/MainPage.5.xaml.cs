using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Pas.AdminPages;
using Pas.Styles;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renvetro.ActivityPages;

[DesignTimeVisible(false)]
public partial class MainPage : ContentPage
{
}
