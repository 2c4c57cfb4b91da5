/*
 * Turns true into Collapsed and false into Visible for bindings, and maps back the same way.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace AutoInstallDriverWinUI.Converters;

public sealed class BooleanToInvertedVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // The unboxing cast needs a bool; any other value type throws InvalidCastException.
        return (bool)value ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        return (Visibility)value == Visibility.Collapsed;
    }
}
