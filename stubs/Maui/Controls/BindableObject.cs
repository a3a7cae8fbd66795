// Stand-in for Microsoft.Maui.Controls.BindableObject (MAUI cannot be had on this machine): property values in
// tiers (local or bound value over style value over inherited value over default), change notifications and callbacks,
// bindings, and the BindingContext that elements hand down to their children.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Controls
{
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (bindable, oldValue, newValue) => bindable.BindingContextChangedCore());

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        /// <summary>The UI thread's dispatcher.</summary>
        public IDispatcher Dispatcher => UiLoop.Current.Dispatcher;

        public object GetValue(BindableProperty property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            if (!slots.TryGetValue(property, out var slot))
            {
                if (property.DefaultValueCreator == null)
                    return property.DefaultValue;
                slot = GetSlot(property);
            }
            return slot.Effective;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            var slot = GetSlot(property);
            if (slot.Binding != null && !slot.ApplyingBinding)
            {
                var mode = slot.Binding.Mode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime)
                    RemoveBinding(property);
            }
            SetTier(property, Tier.Local, value, true);
            if (slot.Binding != null && !slot.ApplyingBinding && (slot.Binding.Mode == BindingMode.TwoWay || slot.Binding.Mode == BindingMode.OneWayToSource))
                slot.Binding.UpdateSource(slot.Effective);
        }

        public void ClearValue(BindableProperty property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            ClearTier(property, Tier.Local);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null)
                throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null)
                throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            GetSlot(targetProperty).Binding = expression;
            expression.Apply(BindingContext);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var slot) && slot.Binding != null)
            {
                slot.Binding.Unapply();
                slot.Binding = null;
            }
        }

        /// <summary>Gives the bindable the binding context of its parent, unless it has one of its own.</summary>
        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable?.SetTier(BindingContextProperty, Tier.Inherited, value, false);
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>Sets a value from a binding (keeps the binding in place).</summary>
        internal void SetValueFromBinding(BindableProperty property, object value)
        {
            var slot = GetSlot(property);
            slot.ApplyingBinding = true;
            try
            {
                SetTier(property, Tier.Local, value, false);
            }
            finally
            {
                slot.ApplyingBinding = false;
            }
        }

        internal void SetStyleValue(BindableProperty property, object value) => SetTier(property, Tier.Style, value, false);

        internal void ClearStyleValue(BindableProperty property) => ClearTier(property, Tier.Style);

        void BindingContextChangedCore()
        {
            var context = BindingContext;
            foreach (var slot in new List<Slot>(slots.Values))
                slot.Binding?.Apply(context);
            OnBindingContextChanged();
        }

        Slot GetSlot(BindableProperty property)
        {
            if (!slots.TryGetValue(property, out var slot))
            {
                slot = new Slot(property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue);
                slots[property] = slot;
            }
            return slot;
        }

        void SetTier(BindableProperty property, Tier tier, object value, bool validate)
        {
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
                value = property.ConvertToReturnType(value);
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);
            if (validate && property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            var slot = GetSlot(property);
            var oldValue = slot.Effective;
            bool changes = tier >= slot.Top && !Equals(oldValue, value);
            if (changes)
            {
                property.PropertyChanging?.Invoke(this, oldValue, value);
                OnPropertyChanging(property.PropertyName);
            }
            slot.Set(tier, value);
            if (changes)
                Changed(property, oldValue, slot.Effective);
        }

        void ClearTier(BindableProperty property, Tier tier)
        {
            if (!slots.TryGetValue(property, out var slot))
                return;
            var oldValue = slot.Effective;
            slot.Clear(tier);
            var newValue = slot.Effective;
            if (!Equals(oldValue, newValue))
                Changed(property, oldValue, newValue);
        }

        void Changed(BindableProperty property, object oldValue, object newValue)
        {
            property.PropertyChanged?.Invoke(this, oldValue, newValue);
            OnPropertyChanged(property.PropertyName);
        }

        enum Tier
        {
            Default,
            Inherited,
            Style,
            Local,
        }

        sealed class Slot
        {
            readonly object defaultValue;
            object local, style, inherited;

            public Slot(object defaultValue)
            {
                this.defaultValue = defaultValue;
            }

            public bool HasLocal { get; private set; }
            public bool HasStyle { get; private set; }
            bool HasInherited { get; set; }
            public BindingExpression Binding { get; set; }
            public bool ApplyingBinding { get; set; }

            public Tier Top => HasLocal ? Tier.Local : HasStyle ? Tier.Style : HasInherited ? Tier.Inherited : Tier.Default;

            public object Effective => HasLocal ? local : HasStyle ? style : HasInherited ? inherited : defaultValue;

            public void Set(Tier tier, object value)
            {
                switch (tier)
                {
                    case Tier.Local:
                        local = value;
                        HasLocal = true;
                        break;
                    case Tier.Style:
                        style = value;
                        HasStyle = true;
                        break;
                    case Tier.Inherited:
                        inherited = value;
                        HasInherited = true;
                        break;
                }
            }

            public void Clear(Tier tier)
            {
                switch (tier)
                {
                    case Tier.Local:
                        local = null;
                        HasLocal = false;
                        break;
                    case Tier.Style:
                        style = null;
                        HasStyle = false;
                        break;
                    case Tier.Inherited:
                        inherited = null;
                        HasInherited = false;
                        break;
                }
            }
        }
    }
}
