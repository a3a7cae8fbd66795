/*
 * XAML markup extension that translates its Text key through a ResourceManager, using the culture
 * named by Support.languageID. When no entry exists, it falls back to the key itself.
 */
using System.Globalization;
using System.Resources;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace ValnoFen.MarkupExtention.TranslateRes
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        CultureInfo? ci = null;

        public string? Text { get; set; }

        public TranslateExtension()
        {
            // The culture is fixed when the extension is created, so a later change to
            // Support.languageID only affects extensions built after that change.
            ci = new CultureInfo(Support.languageID);
        }

        public object? ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            ResourceManager resmgr = new ResourceManager(Support.resourceBaseName, Support.resourceAssembly);

            string trans = resmgr.GetString(Text, ci);

            if (trans == null)
                trans = Text; // returns the untranslated text

            return trans;
        }

    }
}
