/*
 * Compares a bound value with the converter parameter as text and returns true on a match;
 * converting back yields the parameter text.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace AutoInstallDriverWinUI.Converters;

public class IntToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string culture)
    {
        if (value == null || parameter == null)
            return false;

        var valueString = value.ToString();
        var parameterString = parameter.ToString();

        // For example, value 2 and parameter "2" give true; the comparison ignores case.
        return valueString.Equals(parameterString, StringComparison.InvariantCultureIgnoreCase);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string culture)
    {
        if (value == null || parameter == null)
            return null;

        // True returns the parameter as a string, so the source receives "2" rather than 2; false
        // yields null.
        if ((bool)value)
        {
            return parameter.ToString();
        }

        return null;
    }
}
