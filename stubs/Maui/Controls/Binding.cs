// Stand-in for Microsoft.Maui.Controls' data bindings (MAUI cannot be had on this machine): dotted paths followed
// through INotifyPropertyChanged, converter with parameter, StringFormat, Source, and the binding modes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Controls
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
        }
    }

    /// <summary>One binding applied to one target property: listens along the path and moves values both ways as its mode says.</summary>
    internal sealed class BindingExpression
    {
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> propertyCache = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly string[] parts;
        readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object context;
        bool applied;
        bool updatingSource;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
            var path = (binding.Path ?? string.Empty).Trim();
            parts = path.Length == 0 || path == "." ? Array.Empty<string>() : path.Split('.');
        }

        public BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        public void Apply(object bindingContext)
        {
            Unsubscribe();
            context = binding.Source ?? bindingContext;
            applied = true;
            if (Mode == BindingMode.OneWayToSource)
            {
                UpdateSource(target.GetValue(property));
                return;
            }
            Evaluate(Mode != BindingMode.OneTime);
        }

        public void Unapply()
        {
            applied = false;
            Unsubscribe();
        }

        /// <summary>Moves a value of the target property to the source (TwoWay and OneWayToSource).</summary>
        public void UpdateSource(object value)
        {
            if (!applied || updatingSource || parts.Length == 0)
                return;
            var owner = context;
            for (int i = 0; i < parts.Length - 1 && owner != null; i++)
                owner = GetProperty(owner.GetType(), parts[i])?.GetValue(owner);
            var info = owner == null ? null : GetProperty(owner.GetType(), parts[^1]);
            if (info == null || !info.CanWrite)
                return;
            try
            {
                updatingSource = true;
                if (binding.Converter != null)
                    value = binding.Converter.ConvertBack(value, info.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                info.SetValue(owner, ConvertTo(value, info.PropertyType));
            }
            catch (Exception)
            {
                // A value the source does not take is not moved (MAUI only logs a binding diagnostic).
            }
            finally
            {
                updatingSource = false;
            }
        }

        void Evaluate(bool subscribe)
        {
            Unsubscribe();
            object current = context;
            bool resolved = current != null || parts.Length == 0;
            for (int i = 0; i < parts.Length && resolved; i++)
            {
                if (subscribe && current is INotifyPropertyChanged notifier)
                    Subscribe(notifier, parts[i]);
                var info = GetProperty(current.GetType(), parts[i]);
                if (info == null)
                {
                    resolved = false;
                    break;
                }
                current = info.GetValue(current);
                if (current == null && i < parts.Length - 1)
                    resolved = false;
            }

            object value;
            if (!resolved)
            {
                value = property.DefaultValue;
            }
            else
            {
                value = current;
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == BindableProperty.UnsetValue)
                    value = property.DefaultValue;
                else if (binding.StringFormat != null)
                    value = string.Format(binding.StringFormat, value);
            }
            try
            {
                target.SetValueFromBinding(property, value);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException || ex is OverflowException)
            {
                // A source value the target cannot take is not applied (MAUI only logs a binding diagnostic).
            }
        }

        void Subscribe(INotifyPropertyChanged source, string name)
        {
            PropertyChangedEventHandler handler = (sender, e) =>
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != name)
                    return;
                var loop = UiLoop.Current;
                if (loop.IsUiThread)
                    Reevaluate();
                else
                    loop.Post(Reevaluate);
            };
            source.PropertyChanged += handler;
            subscriptions.Add((source, handler));
        }

        void Reevaluate()
        {
            if (applied && !updatingSource)
                Evaluate(true);
        }

        void Unsubscribe()
        {
            foreach (var (source, handler) in subscriptions)
                source.PropertyChanged -= handler;
            subscriptions.Clear();
        }

        static PropertyInfo GetProperty(Type type, string name)
        {
            return propertyCache.GetOrAdd((type, name), key =>
            {
                for (var t = key.Item1; t != null; t = t.BaseType)
                {
                    var info = t.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (info != null && info.GetIndexParameters().Length == 0)
                        return info;
                }
                return null;
            });
        }

        static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
                return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            if (target.IsEnum)
                return value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, value);
            return System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }
    }
}
