using Microsoft.Maui.Controls.Shapes;
using Newtonsoft.Json;
using Pas.ViewModels;
using ProAppsCore.BLL;
using ProAppsCore.DAL.API.Core;
using ProAppsCore.DATABASE.Common.Errors.ErrorHandling;
using ProAppsCore.DATABASE.DAO.Common.Errors.ErrorHandling;
using PushwooshXamarin;
using RestSharp;
using RestSharp.Authenticators;
using Syncfusion.Maui.Core;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Readers;
using Font = Microsoft.Maui.Font;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    private readonly object _config;
    private readonly string? _iOsBuild;
    private readonly string? _androidBuild;
    private readonly List<AppEnvironmentModel?>? _environment;
    private readonly _MainPageViewModel _vm;
    public MainPage()
    {
        InitializeComponent();
    }
}
