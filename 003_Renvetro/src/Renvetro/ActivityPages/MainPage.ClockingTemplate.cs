/*
 * Builds the row template for a list of clocking records: each row is a four-column, eight-row
 * grid of translated header labels beside bound value labels, followed by a thin separator.
 * CreateClockingItemTemplate calls AddItemRow once per field, and AddItemRow gets label styles
 * from FindStyle and header text from Translate.
 */
using System.Collections.ObjectModel;
using Syncfusion.Maui.ListView;
using ValnoFen;
using ValnoFen.MarkupExtention.TranslateDB;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Xaml;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    private readonly Image? _callImage;
    private readonly List<SwipeItem> _swipeItemsBottom;
    private readonly List<SwipeItem> _swipeItemsTop;
    private DataTemplate CreateClockingItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                ColumnSpacing = 2,
                RowSpacing = -1
            };
            // Header labels sit in the 70-wide first column; a full-width value spans columns 1 to
            // 3, so only a value that is not full width leaves the 60-wide column and the last
            // star column empty.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The eight rows match the row indices 0 to 7 passed to AddItemRow below, so a new
            // field also needs another row definition here.
            for (var row = 0; row < 8; row++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            AddItemRow(grid, 0, "Position", "Pos");
            AddItemRow(grid, 1, "FlightNameLV", "FlightName");
            AddItemRow(grid, 2, "RingNumber", "RingNr");
            AddItemRow(grid, 3, "ChipCode", "ChipCode");
            // The binding applies this format, so the clock time shows day-month-year and time
            // down to milliseconds.
            AddItemRow(grid, 4, "ClockTime", "ClockTime", "{0:dd-MM-yyyy HH:mm:ss.fff}");
            AddItemRow(grid, 5, "Depot", "Depot");
            AddItemRow(grid, 6, "Info", "Info");
            AddItemRow(grid, 7, "Gender", "Gender", fullWidth: false);

            var separator = new Microsoft.Maui.Controls.Shapes.Rectangle
            {
                BackgroundColor = new Color(0.89411765f, 0.94509804f, 1f, 1f),
                HeightRequest = 2
            };

            var layout = new VerticalStackLayout
            {
                Padding = new Thickness(2, 1, 2, 1),
                BackgroundColor = Colors.Transparent
            };
            layout.Children.Add(grid);
            layout.Children.Add(separator);

            return new ViewCell { View = layout };
        });
    }

    private void AddItemRow(Grid grid, int row, string headerKey, string valuePath, string? stringFormat = null, bool fullWidth = true)
    {
        var header = new Label
        {
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Style = FindStyle("DarkLabelLVHeader"),
            Text = Translate(headerKey)
        };
        grid.Add(header, 0, row);

        var value = new Label { Style = FindStyle("DarkLabelLVValue") };
        if (fullWidth)
            value.HorizontalOptions = LayoutOptions.StartAndExpand;
        value.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: stringFormat));
        grid.Add(value, 1, row);
        // A span of 3 covers columns 1, 2 and 3; with fullWidth false the value keeps only column
        // 1 and its default horizontal options.
        Grid.SetColumnSpan(value, fullWidth ? 3 : 1);
    }

    private Style? FindStyle(string key)
    {
        // The same out variable is reused, so the page's resources win over the application's; a
        // missing key, no current application or a non-Style value all give null.
        if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
            return value as Style;
        return null;
    }

    /// <summary>
    /// Uses the translate markup extension from code, passing no service provider, and casts its
    /// result to string.
    /// </summary>
    private static string Translate(string key) =>
        (string)new TranslateExtension { Text = key }.ProvideValue(null!);
}
