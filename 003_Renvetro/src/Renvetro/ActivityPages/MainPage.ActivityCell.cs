using ValnoFen.MarkupExtention.TranslateDB;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.ListView;
using System.ComponentModel;
#if ANDROID
using Renvetro.ActivityPages.Models;
using Pushwoosh;
#endif

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    private ViewCell CreateActivityCell()
    {
        var stack = new StackLayout
        {
            Padding = new Thickness(2, 1, 2, 1)
        };
        stack.SetBinding(VisualElement.BackgroundColorProperty,
            new Binding("IsTraining", converter: (IValueConverter)FindResource("duoColorConverter"), converterParameter: "1"));

        var grid = new Grid
        {
            RowSpacing = -1,
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(70)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star)
            }
        };

        grid.Children.Add(CreateHeaderLabel("Name", 0, 0, 1));
        grid.Children.Add(CreateValueLabel("Name", 0, 1, 3, LayoutOptions.StartAndExpand));

        grid.Children.Add(CreateHeaderLabel("AI", 1, 0, 1, LayoutOptions.StartAndExpand));
        grid.Children.Add(CreateValueLabel("Counts", 1, 1, 1, LayoutOptions.StartAndExpand));

        grid.Children.Add(CreateHeaderLabel("ReleaseTime", 2, 0, 1));
        grid.Children.Add(CreateValueLabel("StartTime", 2, 1, 2, stringFormat: "{0:dd-MM-yyyy HH:mm:ss}"));

        grid.Children.Add(CreateHeaderLabel("Speed", 3, 0, 1));
        grid.Children.Add(CreateValueLabel("SpeedFormatted", 3, 1, 1));

        grid.Children.Add(CreateHeaderLabel("Distance", 3, 2, 1, LayoutOptions.EndAndExpand));
        var distanceLabel = CreateValueLabel("DistanceFormatted", 3, 4, 1, LayoutOptions.StartAndExpand);
        distanceLabel.Margin = new Thickness(10, 0, 0, 0);
        grid.Children.Add(distanceLabel);

        stack.Children.Add(grid);

        stack.Children.Add(new BoxView
        {
            BackgroundColor = Colors.Gray,
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.FillAndExpand
        });

        return new ViewCell { View = stack };
    }

    private Label CreateHeaderLabel(string textKey, int row, int column, int columnSpan, LayoutOptions? horizontalOptions = null)
    {
        var label = CreateGridLabel("LabelLVHeader", row, column, columnSpan, horizontalOptions);
        label.Text = (string)new TranslateExtension { Text = textKey }.ProvideValue(null);
        return label;
    }

    private Label CreateValueLabel(string path, int row, int column, int columnSpan, LayoutOptions? horizontalOptions = null, string stringFormat = null)
    {
        var label = CreateGridLabel("LabelLVValue", row, column, columnSpan, horizontalOptions);
        label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
        return label;
    }

    private Label CreateGridLabel(string styleKey, int row, int column, int columnSpan, LayoutOptions? horizontalOptions)
    {
        var label = new Label();
        Grid.SetRow(label, row);
        Grid.SetColumn(label, column);
        Grid.SetColumnSpan(label, columnSpan);
        if (horizontalOptions.HasValue)
            label.HorizontalOptions = horizontalOptions.Value;
        label.Style = (Style)FindResource(styleKey);
        return label;
    }

    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current.Resources[key];
    }
}
