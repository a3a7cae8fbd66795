/*
 * Builds, in code, a ViewCell for showing one item: a padded vertical stack whose background
 * follows the item's IsTraining value, holding a four-row grid of translated captions beside bound
 * value labels, then a thin gray separator line. Styles and the colour converter come from the
 * page's resource dictionary. Caption texts come from a translation extension when the cell is
 * built. The value labels read Name, Counts, StartTime, SpeedFormatted and DistanceFormatted from
 * whatever binding context the cell later receives.
 */
namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// Each call creates a new, unshared tree of views, so every cell gets its own labels and
    /// bindings, and nothing resolves until the cell gets a BindingContext. The declared return
    /// type is object, but the value is always the ViewCell built here.
    /// </summary>
    private object LoadDataTemplate()
    {
        var viewCell = new ViewCell();

        var stackLayout = new StackLayout();
        stackLayout.Padding = new Thickness(2, 1, 2, 1);
        // The converter is looked up by key and cast right away, so a missing key or a resource
        // that is not an IValueConverter fails while the cell is being built, not later during
        // binding. The "0" parameter is passed to the converter together with each IsTraining
        // value.
        stackLayout.SetBinding(StackLayout.BackgroundColorProperty, new Binding("IsTraining", converterParameter: "0", converter: (IValueConverter)this.Resources["duoColorConverter"]));

        var grid = new Grid();
        grid.RowSpacing = -1;
        // The first column is fixed at 70 units for captions, and the remaining width is split
        // evenly among the three star columns. On a grid 370 units wide, for example, each star
        // column gets 100.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        // The caption is translated once here and stored as plain text, not bound, so it is not
        // refreshed afterwards. Every caption below follows the same pattern.
        var lblName = new Label
        {
            Style = (Style)Resources["LabelLVHeader"],
            Text = (string)new ValnoFen.MarkupExtention.TranslateDB.TranslateExtension { Text = "Name" }.ProvideValue(null)
        };
        lblName.SetValue(Grid.RowProperty, 0);
        lblName.SetValue(Grid.ColumnProperty, 0);
        lblName.SetValue(Grid.ColumnSpanProperty, 1);

        var lblNameValue = new Label
        {
            Style = (Style)Resources["LabelLVValue"],
        };
        lblNameValue.SetBinding(Label.TextProperty, new Binding("Name"));
        lblNameValue.SetValue(Grid.RowProperty, 0);
        lblNameValue.SetValue(Grid.ColumnProperty, 1);
        // Spanning three columns gives the name all of the width to the right of the caption
        // column.
        lblNameValue.SetValue(Grid.ColumnSpanProperty, 3);
        lblNameValue.HorizontalOptions = LayoutOptions.StartAndExpand;

        var lblAI = new Label
        {
            Style = (Style)Resources["LabelLVHeader"],
            Text = (string)new ValnoFen.MarkupExtention.TranslateDB.TranslateExtension { Text = "AI" }.ProvideValue(null)
        };
        lblAI.SetValue(Grid.RowProperty, 1);
        lblAI.SetValue(Grid.ColumnProperty, 0);
        lblAI.SetValue(Grid.ColumnSpanProperty, 1);
        lblAI.HorizontalOptions = LayoutOptions.StartAndExpand;

        var lblAIValue = new Label
        {
            Style = (Style)Resources["LabelLVValue"],
        };
        lblAIValue.SetBinding(Label.TextProperty, new Binding("Counts"));
        lblAIValue.SetValue(Grid.RowProperty, 1);
        lblAIValue.SetValue(Grid.ColumnProperty, 1);
        lblAIValue.SetValue(Grid.ColumnSpanProperty, 1);
        lblAIValue.HorizontalOptions = LayoutOptions.StartAndExpand;

        var lblTRLT = new Label
        {
            Style = (Style)Resources["LabelLVHeader"],
            Text = (string)new ValnoFen.MarkupExtention.TranslateDB.TranslateExtension { Text = "ReleaseTime" }.ProvideValue(null)
        };
        lblTRLT.SetValue(Grid.RowProperty, 2);
        lblTRLT.SetValue(Grid.ColumnProperty, 0);
        lblTRLT.SetValue(Grid.ColumnSpanProperty, 1);

        var lblTRLTValue = new Label
        {
            Style = (Style)Resources["LabelLVValue"],
        };
        // The format shows a two-digit day and month, a four-digit year, then 24-hour time with
        // seconds. It takes effect only when StartTime holds a value that understands these
        // specifiers, such as a DateTime.
        lblTRLTValue.SetBinding(Label.TextProperty, new Binding("StartTime", stringFormat: "{0:dd-MM-yyyy HH:mm:ss}"));
        lblTRLTValue.SetValue(Grid.RowProperty, 2);
        lblTRLTValue.SetValue(Grid.ColumnProperty, 1);
        lblTRLTValue.SetValue(Grid.ColumnSpanProperty, 2);

        var lblSF = new Label
        {
            Style = (Style)Resources["LabelLVHeader"],
            Text = (string)new ValnoFen.MarkupExtention.TranslateDB.TranslateExtension { Text = "Speed" }.ProvideValue(null)
        };
        lblSF.SetValue(Grid.RowProperty, 3);
        lblSF.SetValue(Grid.ColumnProperty, 0);
        lblSF.SetValue(Grid.ColumnSpanProperty, 1);

        var lblSFValue = new Label
        {
            Style = (Style)Resources["LabelLVValue"],
        };
        lblSFValue.SetBinding(Label.TextProperty, new Binding("SpeedFormatted"));
        lblSFValue.SetValue(Grid.RowProperty, 3);
        lblSFValue.SetValue(Grid.ColumnProperty, 1);
        lblSFValue.SetValue(Grid.ColumnSpanProperty, 1);
        
        var lblKM = new Label
        {
            Style = (Style)Resources["LabelLVHeader"],
            Text = (string)new ValnoFen.MarkupExtention.TranslateDB.TranslateExtension { Text = "Distance" }.ProvideValue(null)
        };
        // Distance shares row 3 with speed. Its caption sits in the third column and is pushed to
        // the end, so it sits close to its value on the right.
        lblKM.SetValue(Grid.RowProperty, 3);
        lblKM.SetValue(Grid.ColumnProperty, 2);
        lblKM.SetValue(Grid.ColumnSpanProperty, 1);
        lblKM.HorizontalOptions = LayoutOptions.EndAndExpand;

        // The left margin of 10 keeps the distance value from touching its end-aligned caption.
        var lblKMValue = new Label
        {
            Style = (Style)Resources["LabelLVValue"],
            Margin = new Thickness(10, 0, 0, 0),
        };
        lblKMValue.SetBinding(Label.TextProperty, new Binding("DistanceFormatted"));
        lblKMValue.SetValue(Grid.RowProperty, 3);
        lblKMValue.SetValue(Grid.ColumnProperty, 4);
        lblKMValue.SetValue(Grid.ColumnSpanProperty, 1);
        lblKMValue.HorizontalOptions = LayoutOptions.StartAndExpand;

        // Placement comes from the attached Grid row and column values set above, so the order in
        // which children are added matters only for drawing overlap.
        grid.Children.Add(lblName);
        grid.Children.Add(lblNameValue);
        grid.Children.Add(lblAI);
        grid.Children.Add(lblAIValue);
        grid.Children.Add(lblTRLT);
        grid.Children.Add(lblTRLTValue);
        grid.Children.Add(lblSF);
        grid.Children.Add(lblSFValue);
        grid.Children.Add(lblKM);
        grid.Children.Add(lblKMValue);

        stackLayout.Children.Add(grid);

        // This bar is added after the grid in the vertical stack, so it draws a one-unit gray
        // separator below each cell's content.
        var boxView = new BoxView();
        boxView.BackgroundColor = Colors.Gray;
        boxView.HeightRequest = 1;
        boxView.HorizontalOptions = LayoutOptions.FillAndExpand;


        stackLayout.Children.Add(boxView);

        viewCell.View = stackLayout;

        return viewCell;
    }
}
