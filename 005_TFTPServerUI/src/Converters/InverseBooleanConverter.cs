/*
 * Negates a boolean in both binding directions, letting a control bind to the opposite of a flag.
 * Both directions throw InvalidOperationException unless the target type is bool or nullable bool.
 */
using System;
using System.Windows.Data;

namespace TFTPServer.UI.Converters
{
    [ValueConversion(typeof(System.Boolean), typeof(System.Boolean))]
    public class InverseBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(bool) && targetType != typeof(Nullable<bool>))
                throw new InvalidOperationException();

            // So null or a non-bool value gives true.
            return !true.Equals(value); // Any value other than true is considered false

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(bool) && targetType != typeof(Nullable<bool>))
                throw new InvalidOperationException();

            // Unlike Convert, this cast needs a boxed bool; null or another type throws here.
            return !(bool)value;
        }

        #endregion
    }
}
