using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
}
