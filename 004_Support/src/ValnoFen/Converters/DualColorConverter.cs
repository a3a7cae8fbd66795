using System.Globalization;

namespace ValnoFen.Converters
{
    /// <summary>
    /// Picks one of two colours by a bool: true gives the first, false the second.
    /// The parameter is an index into colorSet or a "color,color" pair.
    /// </summary>
    public class DualColorConverter : IValueConverter
    {
        static readonly List<string> defaultSet = new List<string> { "#E5E4E2,#C0C0C0", "#50C878,#E4F1FF", "#0036CB,#0036CB" };

        public static List<string> colorSet = new List<string>(defaultSet);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string pair = parameter as string ?? string.Empty;
            if (int.TryParse(pair, out int index))
            {
                pair = index >= 0 && index < colorSet.Count ? colorSet[index] : string.Empty;
                if (!IsValidPair(pair) && index >= 0 && index < defaultSet.Count)
                {
                    pair = defaultSet[index];
                }
            }
            string[] colors = pair.Split(',');
            string color = value is bool isFirst && isFirst ? colors[0] : colors[colors.Length - 1];
            return Color.TryParse(color.Trim(), out Color result) ? result : Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        static bool IsValidPair(string pair)
        {
            string[] colors = pair.Split(',');
            return colors.Length == 2 && colors.All(c => Color.TryParse(c.Trim(), out _));
        }
    }
}
