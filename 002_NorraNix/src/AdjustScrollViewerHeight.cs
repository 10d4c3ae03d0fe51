/*
 * WPF value converter that subtracts 33 from a bound double height, so 400 becomes 367; the value
 * must be a boxed double, and converting back always throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace NorraNix
{
    public class AdjustScrollViewerHeight : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double height = (double)value - 33.0;       // arbitrary(ish) amount
            return height;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
