// Stand-in for Microsoft.Maui.Core's value types and enums (MAUI cannot be had on this machine):
// the members the parts and their XAML use, with MAUI's names and shapes.
using System;
using System.Globalization;

namespace Microsoft.Maui
{
    /// <summary>Marker of an application object (MAUI's IApplication).</summary>
    public interface IApplication
    {
    }

    /// <summary>Marker of a view (MAUI's IView); layouts hold IView children.</summary>
    public interface IView
    {
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static Thickness Zero => new Thickness(0);

        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        public bool Equals(Thickness other) => Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        public override bool Equals(object obj) => obj is Thickness other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness left, Thickness right) => left.Equals(right);
        public static bool operator !=(Thickness left, Thickness right) => !left.Equals(right);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom);
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto,
    }

    public readonly struct GridLength : IEquatable<GridLength>
    {
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value))
                throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value;
            GridUnitType = type;
        }

        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        public bool Equals(GridLength other) => Value == other.Value && GridUnitType == other.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public static bool operator ==(GridLength left, GridLength right) => left.Equals(right);
        public static bool operator !=(GridLength left, GridLength right) => !left.Equals(right);

        public override string ToString() => IsAuto ? "Auto" : IsStar ? string.Format(CultureInfo.InvariantCulture, "{0}*", Value) : Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>A font description (MAUI's Microsoft.Maui.Font).</summary>
    public readonly struct Font
    {
        public string Family { get; }
        public double Size { get; }

        public Font(string family, double size)
        {
            Family = family;
            Size = size;
        }
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End,
        Justify,
    }

    public enum LineBreakMode
    {
        NoWrap,
        WordWrap,
        CharacterWrap,
        HeadTruncation,
        TailTruncation,
        MiddleTruncation,
    }

    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Bold = 1,
        Italic = 2,
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill,
        Fill,
        Center,
    }

    public enum ClearButtonVisibility
    {
        Never,
        WhileEditing,
    }

    /// <summary>Easing functions of animations (MAUI's Microsoft.Maui.Easing).</summary>
    public class Easing
    {
        readonly Func<double, double> easingFunc;

        public static readonly Easing CubicInOut = new Easing(x => x < 0.5 ? Math.Pow(x * 2, 3) / 2 : (Math.Pow((x - 1) * 2, 3) + 2) / 2);
        public static readonly Easing SpringIn = new Easing(x => x * x * ((1.70158 + 1) * x - 1.70158));
        public static readonly Easing SpringOut = new Easing(x => (x - 1) * (x - 1) * ((1.70158 + 1) * (x - 1) + 1.70158) + 1);

        public Easing(Func<double, double> easingFunc)
        {
            this.easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc));
        }

        public double Ease(double v) => easingFunc(v);

        public static implicit operator Easing(Func<double, double> func) => new Easing(func);
    }
}

// Namespaces that the parts' files import without using anything in them.
namespace Microsoft.Maui.Layouts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    internal static class NamespaceMarker
    {
    }
}
