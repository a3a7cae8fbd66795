using System.Globalization;
using ValnoFen.Converters;
using ValnoFen.MarkupExtention.TranslateDB;
using ValnoFen.Resources;
using Xunit;
using TranslateRes = ValnoFen.MarkupExtention.TranslateRes.TranslateExtension;

namespace Renvetro.Tests.Support;

public class TranslationTests : SupportTest
{
    [Fact]
    public void LabelsComeFromTheDatabaseAndTextsFromTheResources()
    {
        db.CreateTable<TextLabel>();
        db.Insert(new TextLabel { Control = "lbLogin", Text = "Aanmelden" });
        var label = new TranslateExtension { Text = "lbLogin" };
        Assert.Equal("Aanmelden", label.ProvideValue(null));
        Assert.Equal("Aanmelden", label.GetTranslation("lbLogin", "Login"));

        // A label that is missing.
        label.Text = "lbMissing";
        Assert.Equal("???", label.ProvideValue(null));
        Assert.Null(label.GetTranslation("lbMissing"));
        Assert.Equal("Login", label.GetTranslation("lbMissing", "Login"));

        // Resource texts in the language of the app; a missing text shows its key.
        ValnoFen.Support.resourceAssembly = typeof(SupportResources).Assembly;
        ValnoFen.Support.languageID = "nl";
        Assert.Equal("Logboek", new TranslateRes { Text = "LogViewerPageTitle" }.ProvideValue(null));
        ValnoFen.Support.languageID = "en";
        Assert.Equal("Logging", new TranslateRes { Text = "LogViewerPageTitle" }.ProvideValue(null));
        Assert.Equal("NoSuchText", new TranslateRes { Text = "NoSuchText" }.ProvideValue(null));
    }

    [Fact]
    public void DualColorConverterPicksFromAnIndexedSetOrAPair()
    {
        var converter = new DualColorConverter();
        Color Convert(object value, string parameter) => (Color)converter.Convert(value, typeof(Color), parameter, CultureInfo.InvariantCulture);

        Assert.Equal(Color.FromArgb("#50C878"), Convert(true, "1"));
        Assert.Equal(Color.FromArgb("#E4F1FF"), Convert(false, "1"));
        Assert.Equal(Color.FromArgb("#FFFF00"), Convert(true, "#FFFF00,#C0C0C0"));
        Assert.Equal(Color.FromArgb("#C0C0C0"), Convert(null, "#FFFF00,#C0C0C0"));
        Assert.Equal(Colors.Transparent, Convert(true, "7"));

        // Colour sets given by the server replace the defaults; one that does not parse falls back to its default.
        var saved = DualColorConverter.colorSet;
        DualColorConverter.colorSet = new List<string> { "#112233,#445566", "green" };
        try
        {
            Assert.Equal(Color.FromArgb("#445566"), Convert(false, "0"));
            Assert.Equal(Color.FromArgb("#50C878"), Convert(true, "1"));
        }
        finally
        {
            DualColorConverter.colorSet = saved;
        }
    }
}
