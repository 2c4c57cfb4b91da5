/*
 * Picks one of two configurable Visibility values depending on whether the bound value is a
 * non-empty string; it converts one way only.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace AutoInstallDriverWinUI.Converters;

public class EmptyStringToVisibilityConverter : IValueConverter
{
    public Visibility EmptyValue { get; set; } = Visibility.Collapsed;
    /// <summary>
    /// If left unset, this is Visible, the zero value of the enum.
    /// </summary>
    public Visibility NonEmptyValue { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value == null)
        {
            return EmptyValue;
        }

        // Non-string values, such as an int, become null here and get EmptyValue; text made only
        // of spaces counts as non-empty.
        var str = value as string;

        if (str != null && str != string.Empty)
        {
            return NonEmptyValue;
        }

        return EmptyValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotSupportedException();
    }
}
