namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
}
