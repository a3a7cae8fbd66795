using System.Globalization;

namespace ValnoFen.Converters
{
    /// <summary>
    /// Turns a hex colour string (#RGB, #RRGGBB or #AARRGGBB) into a Color.
    /// </summary>
    public class SingleColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string hex && Color.TryParse(hex, out Color color) ? color : Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
