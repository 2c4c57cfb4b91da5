/*
 * Maps null to NullValue and any other value to NonNullValue; converting back is unsupported and
 * throws.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace AutoInstallDriverWinUI.Converters;

public class NullToVisibilityConverter : IValueConverter
{
    public Visibility NullValue { get; set; } = Visibility.Collapsed;
    /// <summary>
    /// If left unset, this is Visible, the zero value of the enum, so by default null hides and
    /// anything else shows.
    /// </summary>
    public Visibility NonNullValue { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return value == null ? NullValue : NonNullValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotSupportedException();
    }
}
