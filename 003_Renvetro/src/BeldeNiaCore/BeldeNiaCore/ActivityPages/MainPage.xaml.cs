using Pas.Interfaces;
using Pas.ViewModels;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
	public MainPage()
	{
		InitializeComponent();

        try
		{
			BindingContext = new ViewModels.MainPageViewModel();
        }
		catch (Exception ex) { { System.Diagnostics.Debug.WriteLine(ex.Message); } }
	}
}
