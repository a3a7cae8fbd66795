/*
 * Builds in code the row template for the lvBoxes list on the main page, and stops the hardware
 * back button from leaving the page. Each row is a ViewCell holding a two-row grid. The top row
 * pairs three icons with labels bound to the item's GSMSignal, SatelliteCount and Qty. The second
 * row shows translated captions beside the License and SN values, and a one-unit gray line ends
 * the row. Because the template factory runs for each realized row, every control is created anew
 * and its bindings resolve against that row's item.
 */
using Microsoft.Maui.Controls.Internals;
using ValnoFen.Converters;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        // InitializeComponent creates the XAML-named elements, so lvBoxes is null until it has
        // run.
        InitializeComponent();

        
        // The lambda must build new controls on every call, because a single view cannot sit in
        // more than one cell at once.
        lvBoxes.ItemTemplate = new DataTemplate(() =>
        {
            // Its StyleId matches the name that is registered in the cell's name scope further
            // down.
            var lbPasboxSignal = new Label
            {
                Style = (Style) Application.Current.Resources ["LabelLVValue"],
                StyleId = "lbPasboxSignal",
                VerticalTextAlignment = TextAlignment.Center
            };
            lbPasboxSignal.SetBinding(Label.TextProperty, "GSMSignal");

            var lbSatelliteCount = new Label
            {
                Style = (Style) Application.Current.Resources ["LabelLVValue"],
                VerticalTextAlignment = TextAlignment.Center
            };
            lbSatelliteCount.SetBinding(Label.TextProperty, "SatelliteCount");

            var lbQty = new Label
            {
                Style = (Style) Application.Current.Resources ["LabelLVValue"],
                VerticalTextAlignment = TextAlignment.Center
            };
            lbQty.SetBinding(Label.TextProperty, "Qty");

            var lbLicense = new Label
            {
                Margin = new Thickness(0),
                Style = (Style) Application.Current.Resources ["LabelLVValue"],
                VerticalOptions = LayoutOptions.Center,
            };
            lbLicense.SetBinding(Label.TextProperty, "License");

            var lbSN = new Label
            {
                Style = (Style) Application.Current.Resources ["LabelLVValue"],
                VerticalOptions = LayoutOptions.Center
            };
            lbSN.SetBinding(Label.TextProperty, "SN");

            // The columns total 4.5 star units, so each icon column gets 0.5/4.5 of the width and
            // each value column gets 1/4.5. For example, a 360-unit-wide row gives 40 per icon and
            // 80 per value. Row 0 is fixed at 40, and the −10 top margin pulls the grid up into
            // the cell's padding.
            var grid = new Grid
            {
                Margin = new Thickness(0, -10, 0, 0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(GridLength.Star)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(0.5, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(0.5, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(0.5, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            // The item's HexColor passes through SingleColorConverter before it becomes the row
            // background, so the colour follows the bound item.
            grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("HexColor", converter: new SingleColorConverter()));

            // Grid.Add takes the column before the row. Icons go in columns 0, 2 and 4 of row 0,
            // and each value sits to the right of its icon.
            grid.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                Source = ImageSource.FromFile("signalbars48.png"),
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            grid.Add(lbPasboxSignal, 1, 0);
            grid.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                Source = ImageSource.FromFile("satellite48.png"),
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            grid.Add(lbSatelliteCount, 3, 0);
            grid.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                Source = ImageSource.FromFile("pyramid48.png"),
                VerticalOptions = LayoutOptions.Center
            }, 4, 0);
            grid.Add(lbQty, 5, 0);

            var header = new HorizontalStackLayout
            {
                Children =
                {
                    new Label
                    {
                        // Captions are translated once, when the cell is built. They are not
                        // bound, so they do not change while the cell is alive.
                        Style = (Style) Application.Current.Resources ["LabelLVHeader"],
                        Text = Helpers.Common.Translate("NPONR"),
                          VerticalOptions = LayoutOptions.Center
                    },
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        Style = (Style) Application.Current.Resources ["LabelLVHeader"],
                        Text = ":",
                        VerticalOptions = LayoutOptions.Start,

                    },
                    lbLicense,
                    new Label
                    {
                        Margin = new Thickness(5, 0, 0, 0),
                        Style = (Style) Application.Current.Resources ["LabelLVHeader"],
                        Text = Helpers.Common.Translate("SN"),
                      VerticalOptions = LayoutOptions.Center
                    },
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        Style = (Style) Application.Current.Resources ["LabelLVHeader"],
                        Text = ":",
                        VerticalOptions = LayoutOptions.Start,

                    },
                    lbSN,
                },
                Margin =new Thickness(2,-5,0,0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // AddWithSpan takes the row, the column, the row span and the column span, in that
            // order. The header therefore fills row 1 across columns 0 to 3, which is 3 of the 4.5
            // star units, and columns 4 and 5 stay empty in that row.
            grid.AddWithSpan(header, 1, 0, 1, 4);

            // The vertical stack places the grid above a 1-unit gray BoxView, which serves as the
            // separator between rows.
            var cell = new ViewCell
            {
                View = new VerticalStackLayout
                {
                    Padding = new Thickness (2, 2, 2, 0),
                    BackgroundColor = Colors.Transparent,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Children =
                    {
                        grid,
                        new BoxView
                        {
                            BackgroundColor = Colors.Gray,
                            HeightRequest = 1,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        }
                    },
                },
                
            };

            // A name scope attached to the cell lets a name lookup on that cell find
            // lbPasboxSignal. It is the only control registered, so lookups for any other name
            // fail.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope) nameScope).RegisterName("lbPasboxSignal", lbPasboxSignal);

            return cell;
        }
        );
        
    }
    protected override bool OnBackButtonPressed()
    {
        // Returning true reports the back press as handled, so the platform does not pop the page.
        return true;
    }
}
