/*
 * XAML markup extension that looks up a key in the TextLabel table of the shared SQLite connection
 * and returns the stored text. ProvideValue serves XAML. The two GetTranslation overloads run the
 * same lookup from code and differ only in what a missing row returns.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace ValnoFen.MarkupExtention.TranslateDB
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string? Text { get; set; }

        public TranslateExtension()
        {
        }

        public object? ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            // The key is passed as a bound parameter, and FindWithQuery returns the first matching
            // row or null.
            TextLabel textLabel = Support.dbContext.FindWithQuery<TextLabel>($"select * from {TextLabel.TableName} where Control=?", Text);

            // An unknown key appears as "???" in the UI, while a null Text gives an empty string.
            if (textLabel == null)
                return "???";
            else
                return textLabel.Text;
        }

        public string? GetTranslation(string control)
        {
            TextLabel textLabel = Support.dbContext.FindWithQuery<TextLabel>($"select * from {TextLabel.TableName} where Control=?", control);

            if (textLabel == null)
                return null;
            else
                return textLabel.Text;
        }

        public string? GetTranslation(string control, string defaultValue)
        {
            TextLabel textLabel = Support.dbContext.FindWithQuery<TextLabel>($"select * from {TextLabel.TableName} where Control=?", control);

            if (textLabel == null)
                return defaultValue;
            else
                return textLabel.Text;
        }
    }
}
