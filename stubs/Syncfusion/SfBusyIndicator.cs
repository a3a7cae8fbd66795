// Stand-in for Syncfusion.Maui.Core.SfBusyIndicator (Syncfusion cannot be had on this machine): the busy
// indicator's state as StartPage.xaml sets it; the console screen has no animation to draw.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core
{
    public enum AnimationType
    {
        CircularMaterial,
        LinearMaterial,
        Cupertino,
        SingleCircle,
        DoubleCircle,
    }

    public class SfBusyIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(
            nameof(IsRunning), typeof(bool), typeof(SfBusyIndicator), false);

        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(
            nameof(AnimationType), typeof(AnimationType), typeof(SfBusyIndicator), AnimationType.CircularMaterial);

        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(
            nameof(IndicatorColor), typeof(Color), typeof(SfBusyIndicator), null);

        public static readonly BindableProperty SizeFactorProperty = BindableProperty.Create(
            nameof(SizeFactor), typeof(double), typeof(SfBusyIndicator), 0.5);

        public bool IsRunning
        {
            get => (bool)GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        public AnimationType AnimationType
        {
            get => (AnimationType)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        public Color IndicatorColor
        {
            get => (Color)GetValue(IndicatorColorProperty);
            set => SetValue(IndicatorColorProperty, value);
        }

        public double SizeFactor
        {
            get => (double)GetValue(SizeFactorProperty);
            set => SetValue(SizeFactorProperty, value);
        }
    }
}
