using Android.Locations;
using Pas.Elements;
using ValnoFen;
using ValnoFen.FusedLocation;
using System.ComponentModel;
using static Renvetro.App;

namespace Renvetro.ActivityPages;

[DesignTimeVisible(false)]
public partial class MainPage : ContentPage
{
    bool frst = true, gtlc;
    int dirblt;
    DeviceDB.Device selectedDevice;
}
