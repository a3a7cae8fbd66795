/*
 * Builds in code the list-view row template that shows one item's details as a labelled grid of
 * seven rows. LoadDetailDataTemplate returns a DataTemplate whose factory creates a new layout for
 * each row. It fills the grid through AddHeaderLabel for translated captions and AddValueLabel for
 * bound values, and both place their label through PlaceInGrid. Styles come from LookupResource,
 * which checks the page's resources before the application's. Every binding resolves against the
 * row's binding context, which must expose properties such as IsTraining, HasCategory, Pos and
 * ClockTime.
 */
namespace Renvetro.ActivityPages;

    using System.ComponentModel;
    using ValnoFen.MarkupExtention.TranslateDB;
    using ProAppsCore;
    using PushwooshSDK.DotNet;
    using Syncfusion.Maui.Core;
    using Syncfusion.Maui.ListView;

    public partial class MainPage : ContentPage
    {
        public DataTemplate LoadDetailDataTemplate()
        {
            // The factory runs for each row it realizes, so every row gets its own controls; a
            // view can have only one parent, so instances cannot be shared between rows.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Padding = new Thickness(2, 1, 2, 1) };
                // The converter and its "2" parameter turn IsTraining into the row background.
                layout.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsTraining", converter: (IValueConverter)LookupResource("duoColorConverter"), converterParameter: "2"));

                var grid = new Grid { RowSpacing = -1 };
                // The widths are 70, 0.5*, 70, 60, 60 and *, so the two star columns split the
                // leftover width 1:2. On a 400-wide row, 140 is left after the fixed 260, giving
                // about 47 and 93.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // All seven rows are star-sized, so they share the grid's height equally.
                for (int row = 0; row < 7; row++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                }

                AddHeaderLabel(grid, "Position", 0, 0, 1);
                var position = AddValueLabel(grid, "Pos", 0, 1, 1);
                position.HorizontalOptions = LayoutOptions.StartAndExpand;

                var qtyHeader = AddHeaderLabel(grid, "Qty", 0, 2, 1);
                qtyHeader.HorizontalOptions = LayoutOptions.EndAndExpand;
                var designated = AddValueLabel(grid, "Designated", 0, 3, 1);
                designated.Margin = new Thickness(4, 0, 0, 0);

                var categoryHeader = AddHeaderLabel(grid, "Category", 0, 4, 1);
                categoryHeader.HorizontalOptions = LayoutOptions.EndAndExpand;
                // Only the caption follows HasCategory; the Cat value label has no visibility
                // binding.
                categoryHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasCategory"));
                var category = AddValueLabel(grid, "Cat", 0, 5, 1);
                category.Margin = new Thickness(4, 0, 0, 0);
                category.HorizontalOptions = LayoutOptions.StartAndExpand;

                AddHeaderLabel(grid, "Name", 1, 0, 1);
                // A span of 5 from column 1 fills columns 1 through 5.
                var flightName = AddValueLabel(grid, "FlightName", 1, 1, 5);
                flightName.HorizontalOptions = LayoutOptions.StartAndExpand;

                AddHeaderLabel(grid, "ClockTime", 2, 0, 1);
                // Shows day-month-year with time down to milliseconds.
                AddValueLabel(grid, "ClockTime", 2, 1, 5, "{0:dd-MM-yyyy HH:mm:ss.fff}");

                AddHeaderLabel(grid, "Speed", 3, 0, 1);
                AddValueLabel(grid, "Speed", 3, 1, 2);

                var ringHeader = AddHeaderLabel(grid, "RingNumber", 3, 3, 1);
                ringHeader.HorizontalOptions = LayoutOptions.EndAndExpand;
                // TranslationX moves the caption and its value 35 units left after layout, without
                // changing their grid cells.
                ringHeader.TranslationX = -35;
                var ringNumber = AddValueLabel(grid, "RingNr", 3, 4, 2);
                ringNumber.Margin = new Thickness(4, 0, 0, 0);
                ringNumber.TranslationX = -35;

                AddHeaderLabel(grid, "Depot", 4, 0, 1);
                AddValueLabel(grid, "Depot", 4, 1, 3);

                var genderHeader = AddHeaderLabel(grid, "Gender", 4, 4, 1);
                genderHeader.HorizontalOptions = LayoutOptions.EndAndExpand;
                var gender = AddValueLabel(grid, "Gender", 4, 5, 1);
                gender.Margin = new Thickness(4, 0, 0, 0);

                AddHeaderLabel(grid, "Info", 5, 0, 1);
                AddValueLabel(grid, "Info", 5, 1, 5);

                // This row has no caption; it starts at column 0 and spans columns 0 through 4.
                AddValueLabel(grid, "Niv", 6, 0, 5);

                layout.Children.Add(grid);
                // The one-unit gray line under the grid separates rows in the list.
                layout.Children.Add(new BoxView
                {
                    BackgroundColor = Colors.Gray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// The text is translated once when the label is created and is not bound, so it does not
        /// follow later language changes.
        /// </summary>
        private Label AddHeaderLabel(Grid grid, string textKey, int row, int column, int columnSpan)
        {
            var label = new Label
            {
                Style = (Style)LookupResource("DarkLabelLVHeader"),
                Text = TranslateText(textKey)
            };
            PlaceInGrid(grid, label, row, column, columnSpan);
            return label;
        }

        /// <summary>
        /// A null stringFormat leaves the bound value unformatted.
        /// </summary>
        private Label AddValueLabel(Grid grid, string path, int row, int column, int columnSpan, string stringFormat = null)
        {
            var label = new Label { Style = (Style)LookupResource("DarkLabelLVValue") };
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            PlaceInGrid(grid, label, row, column, columnSpan);
            return label;
        }

        /// <summary>
        /// The row, column and span are set as attached properties, which the grid reads when it
        /// lays out the view.
        /// </summary>
        private static void PlaceInGrid(Grid grid, View view, int row, int column, int columnSpan)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }

        private object LookupResource(string key)
        {
            // A key found in the page's resources wins. Otherwise the application indexer is used,
            // which throws if the key is in neither.
            return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
        }

        private static string TranslateText(string key)
        {
            // ProvideValue gets a null service provider, and its result is cast to string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
