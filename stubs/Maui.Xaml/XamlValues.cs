// Stand-in for the XAML type converters of Microsoft.Maui.Controls (MAUI cannot be had on this machine):
// turns attribute text into the value a property takes (numbers, enums, Thickness, Color, GridLength,
// LayoutOptions, named font sizes, image sources, types).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls.Xaml
{
    internal static class XamlValues
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>Converts a value (attribute text or a built object) to the type a member takes.</summary>
        public static object ConvertTo(object value, Type type, string member, Func<string, Type> resolveType)
        {
            if (value == null || type == null || type.IsInstanceOfType(value))
                return value;
            if (value is string text)
                return FromString(text, type, member, resolveType);

            var target = Nullable.GetUnderlyingType(type) ?? type;
            var implicitOperator = FindImplicit(target, value.GetType(), target) ?? FindImplicit(value.GetType(), value.GetType(), target);
            if (implicitOperator != null)
                return implicitOperator.Invoke(null, new[] { value });
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !target.IsEnum)
                return System.Convert.ChangeType(value, target, Invariant);
            if (target.IsEnum && value.GetType().IsPrimitive)
                return Enum.ToObject(target, value);
            throw new FormatException($"cannot convert a {value.GetType().Name} to {type.Name}");
        }

        public static object FromString(string text, Type type, string member, Func<string, Type> resolveType)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            string s = text.Trim();

            if (t == typeof(string) || t == typeof(object))
                return text;
            if (t.IsEnum)
                return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool))
                return bool.Parse(s);
            if (t == typeof(double) && member == "FontSize" && !double.TryParse(s, NumberStyles.Float, Invariant, out _))
                return NamedFontSize(s);
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(s, t, Invariant);
            if (t == typeof(Type))
                return resolveType(s) ?? throw new FormatException($"unknown type '{s}'");
            if (t == typeof(TimeSpan))
                return TimeSpan.Parse(s, Invariant);
            if (t == typeof(DateTime))
                return DateTime.Parse(s, Invariant);
            if (t == typeof(Uri))
                return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t == typeof(Thickness))
                return ParseThickness(s);
            if (t == typeof(Color))
                return ParseColor(s);
            if (t == typeof(GridLength))
                return ParseGridLength(s);
            if (typeof(ImageSource).IsAssignableFrom(t))
                return ImageSource.FromFile(s);

            var converter = TypeDescriptor.GetConverter(t);
            if (converter != null && converter.GetType() != typeof(TypeConverter) && converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromInvariantString(s);

            var named = NamedStaticValue(t, s);
            if (named != null)
                return named;
            var implicitOperator = FindImplicit(t, typeof(string), t);
            if (implicitOperator != null)
                return implicitOperator.Invoke(null, new object[] { text });
            var parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null && t.IsAssignableFrom(parse.ReturnType))
                return parse.Invoke(null, new object[] { s });
            throw new FormatException($"cannot convert '{text}' to {t.Name}");
        }

        /// <summary>"5" (uniform), "5,10" (horizontal, vertical) or "0,20,0,20" (left, top, right, bottom).</summary>
        static Thickness ParseThickness(string s)
        {
            var parts = s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => double.Parse(p, NumberStyles.Float, Invariant)).ToArray();
            switch (parts.Length)
            {
                case 1: return new Thickness(parts[0]);
                case 2: return new Thickness(parts[0], parts[1]);
                case 4: return new Thickness(parts[0], parts[1], parts[2], parts[3]);
                default: throw new FormatException($"'{s}' is not a Thickness");
            }
        }

        /// <summary>A color name of <see cref="Colors"/>, or #RGB, #ARGB, #RRGGBB, #AARRGGBB.</summary>
        static Color ParseColor(string s)
        {
            if (s.StartsWith("#", StringComparison.Ordinal))
                return Color.FromArgb(s);
            var field = typeof(Colors).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => string.Equals(f.Name, s, StringComparison.OrdinalIgnoreCase) && f.FieldType == typeof(Color));
            if (field != null)
                return (Color)field.GetValue(null);
            return Color.Parse(s);
        }

        /// <summary>"Auto", "*", "0.5*" or an absolute number.</summary>
        static GridLength ParseGridLength(string s)
        {
            if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (s == "*")
                return GridLength.Star;
            if (s.EndsWith("*", StringComparison.Ordinal))
                return new GridLength(double.Parse(s.Substring(0, s.Length - 1), NumberStyles.Float, Invariant), GridUnitType.Star);
            return new GridLength(double.Parse(s, NumberStyles.Float, Invariant));
        }

        /// <summary>The named font sizes, as plain numbers (the Android sizes).</summary>
        static double NamedFontSize(string s)
        {
            switch (s.ToLowerInvariant())
            {
                case "default": return 14;
                case "micro": return 10;
                case "small": return 14;
                case "medium": return 18;
                case "large": return 22;
                case "body": return 16;
                case "header": return 14;
                case "title": return 24;
                case "subtitle": return 16;
                case "caption": return 12;
                default: throw new FormatException($"'{s}' is not a font size");
            }
        }

        /// <summary>A public static field or property of the type itself named so (LayoutOptions.Center, ...).</summary>
        static object NamedStaticValue(Type t, string s)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = t.GetField(s, flags);
            if (field != null && t.IsAssignableFrom(field.FieldType))
                return field.GetValue(null);
            var property = t.GetProperty(s, flags);
            if (property != null && t.IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0)
                return property.GetValue(null);
            return null;
        }

        static MethodInfo FindImplicit(Type declaring, Type from, Type to)
        {
            return declaring.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType)
                    && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }
    }
}
